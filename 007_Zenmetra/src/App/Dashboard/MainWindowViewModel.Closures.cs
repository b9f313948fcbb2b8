/*
 * Holds predicate objects that filter items by comparing a field set on the object against each
 * candidate, plus a static slot for a dynamic call site that takes a list of objects and a value.
 */
using System.Collections.Generic;
using Zenmetra.Models;
using Zenmetra.ViewModels;

namespace App.Dashboard
{
    internal partial class MainWindowViewModel
    {

        private sealed partial class SkinFilter
        {
            public bool Matches(SkinItemViewModel s) {
                // True only for checked items whose Key differs from skinKey, so the item keyed by
                // skinKey is excluded even when checked.
                return s.Key != skinKey && s.IsChecked;
            }
        }

        private sealed class MemberRankFilter
        {
            public HisMemberSystemRankInfo model;

            public bool Matches(PropertyNodeItem o) {
                // The model must be set before calling. A Tag that is not HisMemberSystemRankInfo
                // yields null from the cast, and reading RankId then throws.
                return (o.Tag as HisMemberSystemRankInfo).RankId.Equals(model.RankId);
            }
        }

        private static class DynamicCallSites
        {
            /// <summary>
            /// Starts null; holds a cached site invoked with a List&lt;object&gt; and an object.
            /// </summary>
            public static System.Runtime.CompilerServices.CallSite<System.Action<System.Runtime.CompilerServices.CallSite, System.Collections.Generic.List<object>, object>> ItemsCallSite;
        }
    }
}
