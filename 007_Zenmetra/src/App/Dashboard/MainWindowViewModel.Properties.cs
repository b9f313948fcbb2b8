/*
 * Holds bindable state for the main dashboard window: visibility flags for menu items, navigation
 * panes and panels, display texts, a wrap panel, an SMS count and four popup-open flags. Every
 * property follows one pattern. The getter returns a backing field. The setter returns early when
 * the new value matches the stored one; otherwise it stores the value and reports the change
 * through RaisePropertyChangedByName, using a name obtained from GetText. Because of that early
 * return, assigning a value that is already held raises no notification at all.
 */
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using BarcodeLib;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.DAL;
using Zenmetra.Models;
using Zenmetra.Properties;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using System.Runtime.CompilerServices;
namespace App.Dashboard
{
    internal partial class MainWindowViewModel:Zenmetra.ViewModels.ZenmetraViewModel
    {
    /// <summary>
    /// Backing field for GroupSMSSendVisibility; being a Visibility enum it starts at the enum's
    /// zero value, Visible, until the setter assigns something else.
    /// </summary>
    private System.Windows.Visibility groupSMSSendVisibility;
public System.Windows.Visibility ExportTradeMenuItemVisibility
{
    [MethodImpl(MethodImplOptions.NoInlining)]get
    {
        return exportTradeMenuItemVisibility;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]set
    {
        // Visibility is an enum, so this is a plain value comparison; for example, assigning
        // Collapsed while Collapsed is stored returns here and nothing is reported.
        if (exportTradeMenuItemVisibility == value)
        {
            return;
        }

        exportTradeMenuItemVisibility = value;
        // The field is written before the notification is raised, so any handler reading
        // ExportTradeMenuItemVisibility during the notification already sees the new value.
        RaisePropertyChangedByName(this, GetText(255040));
    }
}
public string DeleteHighlightText
{
    [MethodImpl(MethodImplOptions.NoInlining)]get
    {
        return (string)deleteHighlightText;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]set
    {
        // Text properties use IsDifferentText rather than ==, so that helper alone decides whether
        // two texts count as the same; when it reports no difference, both the field and the
        // window stay as they were.
        if (!IsDifferentText(deleteHighlightText, value))
        {
            return;
        }

        deleteHighlightText = value;
        RaisePropertyChangedByName(this, GetText(245614));
    }
}
public string DeleteCheckedText
{
    [MethodImpl(MethodImplOptions.NoInlining)]get
    {
        return (string)deleteCheckedText;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]set
    {
        if (!IsDifferentText(deleteCheckedText, value))
        {
            return;
        }

        deleteCheckedText = value;
        RaisePropertyChangedByName(this, GetText(245656));
    }
}
/// <summary>
/// IstvLeftNav and IstvMemberLeftNav have separate fields and setters, so switching from one pane
/// to the other takes two assignments, each raising its own notification.
/// </summary>
public System.Windows.Visibility IstvLeftNav
{
    [MethodImpl(MethodImplOptions.NoInlining)]get
    {
        return istvLeftNav;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]set
    {
        if (istvLeftNav == value)
        {
            return;
        }

        istvLeftNav = value;
        RaisePropertyChangedByName(this, GetText(255102));
    }
}
public System.Windows.Visibility IstvMemberLeftNav
{
    [MethodImpl(MethodImplOptions.NoInlining)]get
    {
        return istvMemberLeftNav;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]set
    {
        if (istvMemberLeftNav == value)
        {
            return;
        }

        istvMemberLeftNav = value;
        RaisePropertyChangedByName(this, GetText(255128));
    }
}
public System.Windows.Visibility AddChildrenVisibility
{
    [MethodImpl(MethodImplOptions.NoInlining)]get
    {
        return addChildrenVisibility;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]set
    {
        if (addChildrenVisibility == value)
        {
            return;
        }

        addChildrenVisibility = value;
        RaisePropertyChangedByName(this, GetText(255166));
    }
}
/// <summary>
/// DeleteItemVisibility is independent of the DeleteHighlightText and DeleteCheckedText texts;
/// changing the visibility leaves those texts untouched.
/// </summary>
public System.Windows.Visibility DeleteItemVisibility
{
    [MethodImpl(MethodImplOptions.NoInlining)]get
    {
        return deleteItemVisibility;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]set
    {
        if (deleteItemVisibility == value)
        {
            return;
        }

        deleteItemVisibility = value;
        RaisePropertyChangedByName(this, GetText(255212));
    }
}
public System.Windows.Visibility GroupSMSSendVisibility
{
    [MethodImpl(MethodImplOptions.NoInlining)]get
    {
        return groupSMSSendVisibility;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]set
    {
        if (groupSMSSendVisibility == value)
        {
            return;
        }

        groupSMSSendVisibility = value;
        RaisePropertyChangedByName(this, GetText(255256));
    }
}
public System.Windows.Visibility CheckTheConditionVisibility
{
    [MethodImpl(MethodImplOptions.NoInlining)]get
    {
        return checkTheConditionVisibility;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]set
    {
        if (checkTheConditionVisibility == value)
        {
            return;
        }

        checkTheConditionVisibility = value;
        RaisePropertyChangedByName(this, GetText(255304));
    }
}
public System.Windows.Visibility TotalTradeVisibility
{
    [MethodImpl(MethodImplOptions.NoInlining)]get
    {
        // TotalTradeVisibility is held in totalTradeVisibility; code that writes that field
        // directly skips both the change test and the notification.
        return totalTradeVisibility;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]set
    {
        if (totalTradeVisibility == value)
        {
            return;
        }

        totalTradeVisibility = value;
        RaisePropertyChangedByName(this, GetText(255362));
    }
}
/// <summary>
/// MainStyleWrap holds a WPF WrapPanel element itself rather than a plain value, so the view model
/// keeps a reference to that control.
/// </summary>
public System.Windows.Controls.WrapPanel MainStyleWrap
{
    [MethodImpl(MethodImplOptions.NoInlining)]get
    {
        return (System.Windows.Controls.WrapPanel)mainStyleWrap;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]set
    {
        // This compares references: reassigning the same panel instance does nothing, while any
        // other instance, or null when a panel is held, is stored and reported.
        if (mainStyleWrap == value)
        {
            return;
        }

        mainStyleWrap = value;
        RaisePropertyChangedByName(this, GetText(255406));
    }
}
/// <summary>
/// IsAdvance is a plain flag; only a real change, false to true or true to false, raises a
/// notification.
/// </summary>
public bool IsAdvance
{
    [MethodImpl(MethodImplOptions.NoInlining)]get
    {
        return isAdvance;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]set
    {
        if (isAdvance == value)
        {
            return;
        }

        isAdvance = value;
        RaisePropertyChangedByName(this, GetText(255436));
    }
}
public string Ver
{
    [MethodImpl(MethodImplOptions.NoInlining)]get
    {
        // Ver keeps its text in versionText, so direct writes to that field change what Ver
        // returns without updating the window.
        return (string)versionText;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]set
    {
        // Same IsDifferentText test as the other text properties, so reassigning equal version
        // text leaves versionText and the window unchanged.
        if (!IsDifferentText(versionText, value))
        {
            return;
        }

        versionText = value;
        RaisePropertyChangedByName(this, GetText(205548));
    }
}
public string WaitMsg
{
    [MethodImpl(MethodImplOptions.NoInlining)]get
    {
        // WaitMsg is held in waitMsg; set it through this property so the window shows the new
        // message.
        return (string)waitMsg;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]set
    {
        if (!IsDifferentText(waitMsg, value))
        {
            return;
        }

        waitMsg = value;
        RaisePropertyChangedByName(this, GetText(255458));
    }
}
public string UserProImage
{
    [MethodImpl(MethodImplOptions.NoInlining)]get
    {
        // UserProImage is held in userProImageValue; the same direct-write rule applies.
        return (string)userProImageValue;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]set
    {
        if (!IsDifferentText(userProImageValue, value))
        {
            return;
        }

        userProImageValue = value;
        RaisePropertyChangedByName(this, GetText(255476));
    }
}
/// <summary>
/// Hidden and Collapsed are distinct Visibility values, so switching AdVisibility between them
/// still stores and notifies even though the element is not shown in either case.
/// </summary>
public System.Windows.Visibility AdVisibility
{
    [MethodImpl(MethodImplOptions.NoInlining)]get
    {
        return adVisibility;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]set
    {
        if (adVisibility == value)
        {
            return;
        }

        adVisibility = value;
        RaisePropertyChangedByName(this, GetText(255504));
    }
}
public long SMSCount
{
    [MethodImpl(MethodImplOptions.NoInlining)]get
    {
        // SMSCount is held in smsCount; only writes through this setter reach the window.
        return smsCount;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]set
    {
        // SMSCount is a 64-bit value compared directly; for example, going from 5 to 6 stores and
        // notifies, while assigning 6 again returns here.
        if (smsCount == value)
        {
            return;
        }

        smsCount = value;
        RaisePropertyChangedByName(this, GetText(255532));
    }
}
/// <summary>
/// The four IsOpen flags each use their own field (unSendSMSIsOpen, smsCountIsOpen, smsCountSerIsOpen,
/// noSMSCountIsOpen), and none of these setters changes another flag, so several can be open at
/// once.
/// </summary>
public bool UnSendSMSIsOpen
{
    [MethodImpl(MethodImplOptions.NoInlining)]get
    {
        return unSendSMSIsOpen;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]set
    {
        // Assigning true to a flag that is already true returns here, so producing a fresh
        // notification for an open popup requires setting false and then true, which raises two
        // notifications.
        if (unSendSMSIsOpen == value)
        {
            return;
        }

        unSendSMSIsOpen = value;
        RaisePropertyChangedByName(this, GetText(255552));
    }
}
public bool SMSCountIsOpen
{
    [MethodImpl(MethodImplOptions.NoInlining)]get
    {
        return smsCountIsOpen;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]set
    {
        if (smsCountIsOpen == value)
        {
            return;
        }

        smsCountIsOpen = value;
        // Only the SMSCountIsOpen notification is raised here; the SMSCount value itself is not
        // re-reported when this popup opens or closes.
        RaisePropertyChangedByName(this, GetText(255586));
    }
}
public bool SMSCountSerIsOpen
{
    [MethodImpl(MethodImplOptions.NoInlining)]get
    {
        return smsCountSerIsOpen;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]set
    {
        if (smsCountSerIsOpen == value)
        {
            return;
        }

        smsCountSerIsOpen = value;
        RaisePropertyChangedByName(this, GetText(255618));
    }
}
public bool NoSMSCountIsOpen
{
    [MethodImpl(MethodImplOptions.NoInlining)]get
    {
        return noSMSCountIsOpen;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]set
    {
        if (noSMSCountIsOpen == value)
        {
            return;
        }

        noSMSCountIsOpen = value;
        // As with the other three flags, NoSMSCountIsOpen is reported only after its field is
        // stored, so readers during the notification see the new state.
        RaisePropertyChangedByName(this, GetText(255656));
    }
}
    }
}
