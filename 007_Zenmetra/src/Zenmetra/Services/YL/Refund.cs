/*
 * Holds sixteen string values for a Refund, each behind a public property whose getter and setter
 * only read or write one private field. No property parses, validates or links to another, so any
 * value, null included, is stored exactly as given. The NoInlining attribute on every accessor and
 * on the constructor keeps each one a distinct method call.
 */
using System.Runtime.CompilerServices;

namespace Zenmetra.Services.YL;

public class Refund
{
    /// <summary>
    /// Backing fields use camelCase while the public properties use lowercase names with
    /// underscores; renaming a property changes the name outside code sees, renaming a field does
    /// not.
    /// </summary>
    private string applicationType;
    private string createdValue;
    private string modifiedValue;
    private string receiveStatus;
    /// <summary>
    /// Held as text rather than a number, so no numeric range or format is checked here; any
    /// arithmetic falls to the caller after parsing.
    /// </summary>
    private string refundFee;
    private string refundId;
    private string refundImgs;
    private string refundNote;
    private string refundReason;
    private string refundType;
    private string refusedNote;
    /// <summary>
    /// Separate from receiveStatus; this class never keeps the two in step.
    /// </summary>
    private string statusValue;
    private string supplierId;
    private string beginTime;
    private string sentTime;
    /// <summary>
    /// Read and written only through the tid property, so searching for a field named tid finds
    /// nothing.
    /// </summary>
    private string tradeId;

    /// <summary>
    /// The setter stores the value without trimming or null checks, so an empty string and null
    /// stay distinct when read back.
    /// </summary>
    public string application_type
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return applicationType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            applicationType = value;
        }
    }

    public string created
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return createdValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            createdValue = value;
        }
    }

    public string modified
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return modifiedValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            modifiedValue = value;
        }
    }

    public string receive_status
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return receiveStatus;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            receiveStatus = value;
        }
    }

    /// <summary>
    /// Returns the stored text unchanged; comparing or summing fees needs a parse first, and
    /// unparseable text is not rejected on the way in.
    /// </summary>
    public string refund_fee
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return refundFee;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            refundFee = value;
        }
    }

    public string refund_id
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return refundId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            refundId = value;
        }
    }

    public string refund_imgs
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return refundImgs;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            refundImgs = value;
        }
    }

    public string refund_note
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return refundNote;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            refundNote = value;
        }
    }

    public string refund_reason
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return refundReason;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            refundReason = value;
        }
    }

    public string refund_type
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return refundType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            refundType = value;
        }
    }

    public string refused_note
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return refusedNote;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            refusedNote = value;
        }
    }

    /// <summary>
    /// Independent of receive_status; setting one leaves the other as it was.
    /// </summary>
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

    public string supplier_id
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return supplierId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            supplierId = value;
        }
    }

    /// <summary>
    /// Backed by beginTime, not by a field named after the property.
    /// </summary>
    public string t_begin
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return beginTime;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            beginTime = value;
        }
    }

    /// <summary>
    /// Backed by sentTime; like t_begin, the text is returned exactly as stored.
    /// </summary>
    public string t_sent
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return sentTime;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            sentTime = value;
        }
    }

    /// <summary>
    /// Backed by tradeId.
    /// </summary>
    public string tid
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return tradeId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            tradeId = value;
        }
    }

    /// <summary>
    /// Does no setup, so a Refund created and never filled returns null from all sixteen getters;
    /// readers must allow for null on any property.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Refund()
	{
	}
}
