/*
 * Backs one labelled ComboBox row on an edit screen, tied to a data column by name. Each property
 * setter stores the new value and raises PropertyChanged only when it differs from the current
 * one, so bound controls refresh without redundant notifications. The constructor assigns through
 * these setters, so label, column, choices, initial selection and colour are set in one step.
 */
using System.Collections.ObjectModel;
using DevExpress.Mvvm;

namespace Zenmetra.ViewModels.Models
{
    /// <summary>
    /// 编辑界面整体-ComboBox
    /// </summary>
    public class ComBoxEditData : ViewModelBase
    {
        /// <summary>
        /// Lable文字
        /// </summary>
        public string Lable { get { return lable; }
            set
            {
                // Strings compare by value, so assigning "Name" over "Name" raises no change
                // notification.
                if (lable != value)
                {
                    lable = value;
                    // The literal must match the property name; if the property is renamed and
                    // this string is not, bindings will not see the change.
                    RaisePropertyChanged("Lable");
                }
            }
        }
        private string lable;

        /// <summary>
        /// 对应的列名
        /// </summary>
        public string ColName {
            get { return colName; }
            set {
                if (colName != value)
                {
                    colName = value;
                    RaisePropertyChanged("ColName");
                }
            }
        }
        private string colName;

        /// <summary>
        /// 选择的数据数组
        /// </summary>
        public ObservableCollection<string> ComBoxData
        {

            get { return comBoxData; }
            set
            {
                // Compares references, not contents: a new collection with the same items still
                // notifies, while adding or removing items in the current collection raises
                // nothing here and relies on the ObservableCollection's own events.
                if (comBoxData != value)
                {
                    comBoxData = value;
                    RaisePropertyChanged("ComBoxData");
                }
            }
        }
        private ObservableCollection<string> comBoxData;

        /// <summary>
        /// 选择的对象
        /// </summary>
        public string ComBoxSelectItem
        {

            get { return comBoxSelectItem; }
            set
            {
                if (comBoxSelectItem != value)
                {
                    comBoxSelectItem = value;
                    RaisePropertyChanged("ComBoxSelectItem");
                }
            }
        }
        private string comBoxSelectItem;

        /// <summary>
        /// 文字的颜色
        /// </summary>
        public string Color {
            get { return color; }
            set {
                if (color != value)
                {
                    color = value;
                    RaisePropertyChanged("Color");
                }
            }
        }
        private string color;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="lable">Lable文字</param>
        /// <param name="colName">对应的列名</param>
        /// <param name="comBoxData">选择的数据数组</param>
        /// <param name="comBoxSelectItem">初期选择项目</param>
        /// <param name="color">文字颜色/默认黑色</param>
        public ComBoxEditData(string lable, string colName, ObservableCollection<string> comBoxData,
            string comBoxSelectItem, string color = "Black")
        {
            Lable = lable;
            ColName = colName;
            ComBoxData = comBoxData;
            ComBoxSelectItem = comBoxSelectItem;
            // Colour is free text; when the caller omits it, the parameter default "Black" is
            // stored.
            Color = color;
        }
    }
}
