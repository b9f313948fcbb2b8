/// <summary>
/// 报文基类
/// </summary>
internal class EnvelopeBase
{
    private string header;
    private string payload;

    public EnvelopeBase()
    {
        // Each instance, derived envelopes included, gets its payload here from the resource
        // lookup; SetPayload is private, so nothing outside this class can change it.
        SetPayload(Resources2.ResourceLookup.GetString2(240702));
    }

    public string GetHeader()
    {
        return header;
    }

    protected void SetHeader(string value)
    {
        header = value;
    }

    public string GetPayload()
    {
        return payload;
    }

    private void SetPayload(string value)
    {
        payload = value;
    }
}
