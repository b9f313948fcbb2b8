namespace Updater.Services
{
    using System;
    using System.Collections.Generic;

    /// <summary>Orders the version steps by FromVersion, then ToVersion.</summary>
    public class ComparerUpdateFile : IComparer<UpdateFileInfo>
    {
        public int Compare(UpdateFileInfo x, UpdateFileInfo y)
        {
            int result = new Version(x.FromVersion).CompareTo(new Version(y.FromVersion));
            return result != 0 ? result : new Version(x.ToVersion).CompareTo(new Version(y.ToVersion));
        }
    }
}
