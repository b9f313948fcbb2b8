/*
 * Static helpers that read a check box item's tag and compare two tags as strings.
 */
using System.Runtime.CompilerServices;
using Zenmetra.ViewModels.Models;
using Zenmetra.ViewModels;

namespace App.Selection
{
    internal partial class BillSettingsViewModel : ZenmetraViewModel
    {
        private sealed partial class CheckBoxNameFilter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetTag(object c)
            {
                // Throws InvalidCastException when c is not a CheckBoxData.
                return ((CheckBoxData)c).Tag;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool TagEquals(object c, object d)
            {
                // Ordinal, case-sensitive comparison; a null d gives false, while a null c throws
                // NullReferenceException.
                return ((string)c).Equals((string)d);
            }
        }
    }
}
