using System.Runtime.CompilerServices;

namespace Zenmetra.Services.YL;

/// <summary>
/// Generic reply wrapper. status, code and msg are kept as strings exactly as given, with no check
/// or conversion here, and each stays null until set.
/// </summary>
public class Result<T>
{
    private string statusValue2;
    private T dataValue2;
    private string msgValue2;
    private string codeValue;

    public string status
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            string text = statusValue2;
            return text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            statusValue2 = value;
        }
    }

    /// <summary>
    /// Holds default(T) until assigned: null for a reference T, zero for a numeric T.
    /// </summary>
    public T data
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return dataValue2;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            dataValue2 = value;
        }
    }

    public string msg
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            string text = msgValue2;
            return text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            msgValue2 = value;
        }
    }

    public string code
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return codeValue;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            codeValue = value;
        }
    }
}
