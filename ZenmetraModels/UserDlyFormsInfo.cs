using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table UserDlyForms.
    /// </summary>
    public class UserDlyFormsInfo : Selectable
    {
        public string BranchCode { set; get; } = "";
        public int DeleteStatus { set; get; }
        public int DlyCorpId { set; get; }
        public string DlyCorpName { set; get; } = "";
        public string DlyCorpPPCode { set; get; } = "";
        public string DlyCorpTBCode { set; get; } = "";
        public string FormName { set; get; } = "";
        public int IndexID { set; get; }
        public bool IsShowBottomLogo { set; get; }
        public bool IsShowTopLogo { set; get; }
        public string MatchKeyword { set; get; } = "";
        public int MdType { set; get; }
        public string PrinterName { set; get; } = "";
        public int UserFormId { set; get; }

        /// <summary>The form's name, as the rule editor matches a rule's FormName against it.</summary>
        public override string ToString()
        {
            return FormName;
        }
    }
}
