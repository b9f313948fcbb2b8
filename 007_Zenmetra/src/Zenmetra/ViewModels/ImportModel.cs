/*
 * Backs one import entry in the view with three bindable values: a goods name, a count and an add
 * flag. Each setter stores the value and notifies listeners only when it differs from the current
 * one. The property name sent with each notification is fetched from a resource table by a numeric
 * key and cast to string. Construction only runs the shared startup warm-up.
 */
using DevExpress.Mvvm;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.ViewModels
{
    public class ImportModel : ZenmetraViewModel
    {
        private string goodsName;
        private int count;
        private bool isAdd;

        public string GoodsName
        {
            get { return this.goodsName; }
            set
            {
                // String != compares contents, so assigning equal text again, or null over null,
                // raises no notification.
                if (this.goodsName != value)
                {
                    this.goodsName = value;
                    this.RaisePropertyChanged((string)GetResourceString(230104));
                }
            }
        }
        public int Count
        {
            get { return this.count; }
            set
            {
                if (this.count != value)
                {
                    this.count = value;
                    this.RaisePropertyChanged((string)GetResourceString(38250));
                }
            }
        }
        public bool IsAdd
        {
            get { return this.isAdd; }
            set
            {
                if (this.isAdd != value)
                {
                    this.isAdd = value;
                    this.RaisePropertyChanged((string)GetResourceString(230126));
                }
            }
        }
        public ImportModel()
        {
            InitializeDependencies();
        }
        internal static object GetResourceString(int c)
        {
            return Resources2.ResourceLookup.GetString2(c);
        }
        internal static void InitializeDependencies()
        {
            Startup.Initializer.Warmup();
        }
    }
}
