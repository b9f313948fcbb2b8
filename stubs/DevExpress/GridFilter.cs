// Stand-in for DevExpress's WPF grid (DevExpress.Xpf.Grid): the filter-popup item that the code fills.
namespace DevExpress.Xpf.Grid
{
    public class CustomComboBoxItem
    {
        public object DisplayValue { get; set; }
        public object EditValue { get; set; }
    }
}
