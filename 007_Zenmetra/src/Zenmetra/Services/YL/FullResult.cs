/*
 * Holds a status string and a TradesItem value in one mutable object. Each accessor only reads or
 * writes its backing field.
 */
using System.Runtime.CompilerServices;

namespace Zenmetra.Services.YL;

public class FullResult
{
    private string statusValue;
    /// <summary>
    /// Stays null until the data setter runs; nothing here checks it.
    /// </summary>
    private TradesItem dataValue;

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

    public TradesItem data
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
}
