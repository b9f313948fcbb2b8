// Stand-in for DevExpress's data and utility types (DevExpress.Data.Filtering, DevExpress.Utils,
// DevExpress.XtraEditors.DXErrorProvider): the enums and the filter criteria the project passes around.

namespace DevExpress.XtraEditors.DXErrorProvider
{
    public enum ErrorType { Default, Information, Warning, Critical }
}

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }
}

namespace DevExpress.Data.Filtering
{
    // A filter criterion kept as its text (the project passes no parameters).
    public class CriteriaOperator
    {
        readonly string text;
        CriteriaOperator(string text) { this.text = text; }

        public static CriteriaOperator Parse(string criteria, params object[] parameters)
        {
            return string.IsNullOrEmpty(criteria) ? null : new CriteriaOperator(criteria);
        }

        public override string ToString() { return text; }
    }
}
