namespace DalvaVio
{
    /// <summary>
    /// TOP-style API client: sends a request and returns its parsed response.
    /// </summary>
    public interface ITopClient
    {
        T Execute<T>(ITopRequest<T> request) where T : TopResponse;

        T Execute<T>(ITopRequest<T> request, string session) where T : TopResponse;
    }
}
