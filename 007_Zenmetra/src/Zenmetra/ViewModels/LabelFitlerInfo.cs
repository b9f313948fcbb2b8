/*
 * Plain settings holder for label filtering, with no behaviour beyond its auto-properties. It
 * groups a numeric value, region fields (State, City, District), several remark sources with their
 * flags and text, delivery and shipping codes, and status and message strings.
 */
namespace Zenmetra.ViewModels
{
    public partial class LabelFitlerInfo
    {
        /// <summary>
        /// No property has an initializer and the constructor assigns none, so strings start null,
        /// ints zero and bools false. Readers of the text fields must handle null.
        /// </summary>
        public double Value { set; get; }
        public int FilterCreate { set; get; }
        public bool IsPhone { set; get; }
        public string State { set; get; }
        public string City { set; get; }
        public string District { set; get; }
        public int Second { set; get; }
        public bool BuyerRemarkChecked { set; get; }
        /// <summary>
        /// Buyer remark, seller remark, Memo1 and Memo2 each use the same three properties: an
        /// enabling flag, a content flag and the content text.
        /// </summary>
        public bool BuyerRemarkContentChecked { set; get; }
        public string BuyerRemarkContent { set; get; }
        public bool SellerRemarkChecked { set; get; }
        public bool SellerRemarkContentChecked { set; get; }
        public string SellerRemarkContent { set; get; }
        public bool Memo2Checked { set; get; }
        public bool Memo2ContentChecked { set; get; }
        public string Memo2Content { set; get; }
        public bool Memo1Checked { set; get; }
        public bool Memo1ContentChecked { set; get; }
        public string Memo1Content { set; get; }
        public bool InvoiceTitleChecked { set; get; }
        public string DlyCorp { set; get; }
        public int FlagInfo { set; get; }
        public int DlyBill { set; get; }
        public int ShipBill { set; get; }
        public int ShipStatus { set; get; }
        public string Status { set; get; }
        public string Msg { set; get; }
        /// <summary>
        /// SetFilterLimit stands for the base-constructor call, moved into a helper by the
        /// obfuscation; C# makes it implicitly.
        /// </summary>
        public LabelFitlerInfo()
        {
            SetFilterLimit(this);
        }
        private static void SetFilterLimit(object instance) { }
    }
}
