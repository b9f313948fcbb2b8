/*
 * Dialog view model that turns the chosen option index into an export scope and closes the window
 * passed to OK with a true result. ExportType is set only when OK runs.
 */
using System.Windows;

namespace Zenmetra.ViewModels
{
    public class GoodsExportViewModel : ZenmetraViewModel
    {
        public GoodsExportViewModel()
        {
            OKCommand = new DevExpress.Mvvm.DelegateCommand<Window>(ExportBack);
        }

        public DevExpress.Mvvm.DelegateCommand<Window> OKCommand { 
            get; set; }

        private int selectIndex;
        public int SelectIndex
        {
            get { return selectIndex; }
            set
            {
                // Skips the change notification when the value is unchanged.
                if(selectIndex!=value)
                {
                    selectIndex = value;
                    RaisePropertyChanged("SelectIndex");
                }
            }
        }

        public ExportShopType ExportType
        {
            get;set;
        }

        private void ExportBack(Window w)
        {
            // Index 0 selects Current, and any other index, including -1 or 1, selects All.
            if(SelectIndex==0)
            {
               ExportType= ExportShopType.Current;
                
            }
            else
            {
                ExportType = ExportShopType.All;
            }
            // Makes ShowDialog return true to the caller.
            w.DialogResult =true;
           w.Close();
        }
    }
}
