/*
 * Wraps a payload of caller-chosen type T with three strings, status, msg and code, behind
 * accessors that only read or write their backing fields. Unlike FullResult, the payload type is
 * not fixed and a message and code travel alongside.
 */
using System.Runtime.CompilerServices;

namespace Zenmetra.Services.YL;

public class Result<T>
{
    private string statusValue;
    /// <summary>
    /// Starts as default(T): null for reference types, zero or the type's default for value types,
    /// until data is set.
    /// </summary>
    private T dataValue;
    private string msgValue;
    /// <summary>
    /// Stored as a string, so no numeric meaning or range is enforced here.
    /// </summary>
    private string codeValue;

    public string status
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return statusValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            statusValue = value;
        }
    }

    public T data
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return dataValue;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            dataValue = value;
        }
    }

    public string msg
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return msgValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            msgValue = value;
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
