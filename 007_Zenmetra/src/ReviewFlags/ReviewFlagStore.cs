/*
 * Keeps a static boolean behind a property marked Obsolete with error set, so referencing it fails
 * compilation.
 */
using System;

namespace ReviewFlags
{
    internal class ReviewFlagStore
    {
        #region 审核调用，已删除，无视即可

        private static bool reviewDeleted;

        [Obsolete("审核已删除", true)]
        internal static bool ReviewDeleted
        {
            get { return reviewDeleted; }
            set { reviewDeleted = value; }
        }

        #endregion
    }
}
