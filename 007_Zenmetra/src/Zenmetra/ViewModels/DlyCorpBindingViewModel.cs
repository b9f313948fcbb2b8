/*
 * Backs a screen for choosing a logistics company. The constructor fills DlyCorp with the records
 * returned by the business layer, the view binds its selection to DlyCorpSelectedItem, and
 * InputDlyCorpId holds id text. Validation runs through IDataErrorInfo and is gated by the
 * IsVerification field, so an empty selection is reported as an error only after a caller sets
 * that flag.
 */
using System.Windows;
using DevExpress.Mvvm;
using Zenmetra.BLL;
using Zenmetra.Common;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using System.Collections.ObjectModel;

namespace Zenmetra.ViewModels
{
    public class DlyCorpBindingViewModel : ZenmetraViewModel, System.ComponentModel.IDataErrorInfo
    {
        public DlyCorpBindingViewModel()
        {
            // The list is loaded once, at construction, and holds the items returned at that
            // moment; replacing DlyCorp raises its own change notification so the view rebinds.
            DlyCorp = new ObservableCollection<Zenmetra.Models.DlyCorpInfo>(new Zenmetra.BLL.DlyCorp().GetAll());
        }

        /// <summary>
        /// 選中的項目
        /// </summary>
        private DlyCorpInfo _dlyCorpSelectedItem = null;
        /// <summary>
        /// Plain public field that gates the selection check in the indexer; setting it raises no
        /// change notification by itself, so a bound control is not told to re-validate when it
        /// flips.
        /// </summary>
        public bool IsVerification = false;


        /// <summary>
        /// 物流ID條碼編輯
        /// </summary>
        private string _inputDlyCorpId = "";
        public string InputDlyCorpId
        {
            get { return _inputDlyCorpId; }
            // Unlike the other setters, this one raises a notification on every assignment, even
            // when the value is unchanged.
            set { _inputDlyCorpId = value; this.RaisePropertyChanged("InputDlyCorpId"); }
        }

        /// <summary>
        /// 物流公司列表
        /// </summary>
        private ObservableCollection<Zenmetra.Models.DlyCorpInfo> _dlyCorp = new ObservableCollection<Zenmetra.Models.DlyCorpInfo>();
        public ObservableCollection<Zenmetra.Models.DlyCorpInfo> DlyCorp
        {
            set
            {
                // Reference comparison: assigning the same collection instance again raises
                // nothing.
                if (_dlyCorp != value)
                {
                    _dlyCorp = value;
                    this.RaisePropertyChanged("DlyCorp");
                }
            }
            get
            {
                return _dlyCorp;
            }
        }

        /// <summary>
        /// 選中的物流公司
        /// </summary>
        public Zenmetra.Models.DlyCorpInfo DlyCorpSelectedItem
        {
            set
            {
                //判断值是否不相等,不相等则更新
                if (_dlyCorpSelectedItem != value)
                {
                    _dlyCorpSelectedItem = value;
                    this.RaisePropertyChanged("DlyCorpSelectedItem");
                }
            }
            get
            {
                return _dlyCorpSelectedItem;
            }
        }

        #region IDataErrorInfo

        /// <summary>
        /// IDataErrorInfo 錯誤訊息
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// IDataErrorInfo 驗證
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                string strResult = null;

                switch (propertyName)
                {
                    case "DlyCorpSelectedItem":
                        // With IsVerification false this property never reports an error; e.g.
                        // flag true and selection null gives the message, while flag true and any
                        // item gives null.
                        if (IsVerification && DlyCorpSelectedItem == null)
                            strResult = "請選擇物流公司";
                        else
                            strResult = null;

                        break;
                    // Every other property name yields null, so the selection is the only property
                    // ever validated.
                    default:
                        break;
                }

                return strResult;
            }
        }

        #endregion
    }
}
