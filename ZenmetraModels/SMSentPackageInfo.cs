using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table SMSentPackage.
    /// </summary>
    public class SMSentPackageInfo
    {
        public long PackageId { set; get; }
        public int SendId { set; get; }
        public int ShopID { set; get; }
    }
}
