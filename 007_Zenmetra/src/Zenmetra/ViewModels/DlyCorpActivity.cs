/*
 * Holds two text fields for an activity and validates them through IDataErrorInfo, so bound
 * controls can show a message beside each empty or rejected field. Each setter raises a change
 * notification only when the value differs, which prompts the binding to read the indexer again
 * for that property. AreRequiredFieldsFilled reuses the same indexer, so the form check and the
 * per-field messages always follow the same rules.
 */
using System;

namespace Zenmetra.ViewModels
{
    class DlyCorpActivity : DevExpress.Mvvm.ViewModelBase,System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// 特參設定名
        /// </summary>
        private string _tbCode;
        public string TBCode
        {
            get { return _tbCode; }
            set
            {
                if (_tbCode != value)
                {
                    _tbCode = value;
                    this.RaisePropertyChanged("TBCode");
                }
            }
        }

        /// <summary>
        /// 特參活動名
        /// </summary>
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// 必填欄位是否都已填寫
        /// </summary>
        public bool AreRequiredFieldsFilled()
        {
            // Returns true only when the indexer gives no message for either field, so
            // whitespace-only text or a Name containing the blocked phrase counts as not filled;
            // e.g. TBCode "A1" with Name " " gives false.
            return string.IsNullOrEmpty(this["TBCode"]) && string.IsNullOrEmpty(this["Name"]);
        }

        #region IDataErrorInfo
        /// <summary>
        /// IDataErrorInfo 錯誤訊息
        /// </summary>
        public string Error
        {
            // No object-level message is ever given; every error is reported per property through
            // the indexer.
            get { return null; }
        }
        public string this[string columnName]
        {
            get
            {
                string strResult = null;
                // Unknown column names return null at once, so only TBCode and Name can ever
                // report an error.
                switch (columnName)
                {

                    case "TBCode":
                        if (string.IsNullOrWhiteSpace(this.TBCode))
                        {
                            strResult = "請輸入特參設定名";
                        }
                        else
                        {
                            strResult = null;
                        }
                        break;
                    case "Name":
                        // The whitespace check runs first, so Name is known to be non-null when
                        // Contains is called; any name holding the blocked phrase is rejected,
                        // even with other text around it.
                        if (string.IsNullOrWhiteSpace(this.Name))
                        {
                            strResult = "請輸入特參活動名";
                        }
                        else if (Name.Contains("整單淘贈"))
                        {
                            strResult = "請輸入其他特參活動名";
                        }
                        else
                        {
                            strResult = null;
                        }
                        break;
                    default:
                        return null;
                }
                return strResult;
            }
        }
        #endregion
    }
}
