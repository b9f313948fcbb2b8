/*
 * View model behind a barcode print item's settings dialog. Init reads the item's caption and flag
 * into Content and ContentIsEnabled, and for resizable barcode items it also fills a type selector
 * and selects the item's current symbology. SaveCommandExecute writes Content back to the item
 * only when the flag is set, writes the selected symbology for resizable items, then closes the
 * window with a true result. Saving is gated by the IDataErrorInfo validation, which requires
 * non-blank Content.
 */
using BarcodeLib; 
using System.ComponentModel;
using System.Windows;
using Zenmetra.Controls;
using Zenmetra.Helper;
using Designer.Printing;
using Barcodes;

namespace Zenmetra.ViewModels
{
   public class BarCodeSettingViewModel:ZenmetraViewModel,IDataErrorInfo
   {
        #region 属性
        private string _caption;

        private PrintItem _barCodePrintItem;

        /// <summary>
        /// The constructor only stores the item, so Init must run before the dialog binds to
        /// Content or the type selector.
        /// </summary>
        public BarCodeSettingViewModel(PrintItem item)
        {
            _barCodePrintItem = item;
        }

        private string content;

        public string Content
        {
            get { return content; }
            set 
            {
                // The equality guard skips the change notification when a binding writes back the
                // value it already holds; the other setters use the same guard.
                if (content!=value)
	            {
                content = value;
                RaisePropertyChanged("Content");
	            }
                
            }
        }
      
        private Visibility _visibility;

        public Visibility BarCodeTypeVisibility
        {
            get { return _visibility; }
            set 
            {
                if (_visibility!=value)
                {
                    _visibility = value;
                    RaisePropertyChanged("BarCodeTypeVisibility");
                }
               
            }
        }


        private System.Collections.ObjectModel.ObservableCollection<CodeNameListItem> _barCodeTypes;
        public System.Collections.ObjectModel.ObservableCollection<CodeNameListItem> BarCodeTypes
        {
            get { return _barCodeTypes; }
            set 
            {
                if (_barCodeTypes!=value)
	            {
                    _barCodeTypes = value;
                    RaisePropertyChanged("BarCodeTypes");
	            }
                
            }
        }

        /// <summary>
        /// Init seeds this from the item's symbology cast to int, and SaveCommandExecute converts
        /// it back through KDPrintTemplate.GetEnunBarCodeType.
        /// </summary>
        private int _selectBarCodeType;

        public int SelectBarCodeType
        {
            get { return _selectBarCodeType; }
            set 
            {
                if (_selectBarCodeType != value)
                {
                    _selectBarCodeType = value;
                    RaisePropertyChanged("SelectBarCodeType");
                } 
            }
        }


        private bool _contentIsEnabled;

        public bool ContentIsEnabled
        {
            get { return _contentIsEnabled; }
            set 
            {
                if (_contentIsEnabled!=value)
	            {
                _contentIsEnabled = value;
                RaisePropertyChanged("ContentIsEnabled");
	            }
            }
        }
        #endregion

        #region 方法

        public void Init()
        {
            // If the item is not a CaptionedPrintItem, the as cast gives null and the next call
            // throws NullReferenceException.
            var codeItem = _barCodePrintItem as CaptionedPrintItem;
            Content = codeItem.GetCaption();
            // A null or empty caption falls back to "BarCode", so validation passes as soon as the
            // dialog opens.
            if (string.IsNullOrEmpty(Content))
            {
                Content = "BarCode";
            }

            // When the flag is false, the content box is disabled and Content is forced to
            // "BarCode" whatever the caption held.
            if (!codeItem.GetFlag())
            {
                ContentIsEnabled = false;
                Content = "BarCode";
            }

            // For items that are not resizable, BarCodeTypes is never assigned and stays null.
            if (this._barCodePrintItem is ResizableBarcodeItem)
            {
                BarCodeTypeVisibility = Visibility.Visible;
                BarCodeTypes = new System.Collections.ObjectModel.ObservableCollection<CodeNameListItem>();
                // The two entries carry the codes "0" and "1".
                BarCodeTypes.Add(new CodeNameListItem("自定义", "0"));
                BarCodeTypes.Add(new CodeNameListItem("来自 Title", "1"));
                SelectBarCodeType = (int)(this._barCodePrintItem as ResizableBarcodeItem).GetSymbology();
            }
            
        }

        protected override void SaveCommandExecute(Window win)
        {
            CaptionedPrintItem codeItem = _barCodePrintItem as CaptionedPrintItem;
            // Caption and Title are written only when the flag is set, which matches Init locking
            // the content box when it is not.
            if (codeItem.GetFlag())
            {
                codeItem.SetCaption(Content);
                codeItem.Title = Content;
            }

            if (_barCodePrintItem is ResizableBarcodeItem)
            {
                (_barCodePrintItem as ResizableBarcodeItem).SetSymbology(KDPrintTemplate.GetEnunBarCodeType(SelectBarCodeType));
            }

            // Setting DialogResult to true tells the caller of ShowDialog that the settings were
            // saved.
            win.DialogResult = true;
            win.Close();
          
        }

        protected override bool CanSaveCommandExecute(Window win)
        {
            return IsValid();
        }

        //IDataErrorInfo
        public string Error
        {
            // There is no object-level error; errors are reported per property through the
            // indexer.
            get { return null; }
        }
        public string this[string propertyName]
        {
            get { return getValidationError(propertyName); }
        }

        /// <summary>
        /// Valid exactly when the Content check returns null or empty.
        /// </summary>
        public bool IsValid() 
        {
            if (string.IsNullOrEmpty(getValidationError("Content")))
                return true;
            return false;
        }

        string getValidationError(string c) 
        {
            string returnString=null;
            string variable = c;
            switch (variable)
            {
                case "Content":
                    // Whitespace-only text such as "  " counts as missing and yields the message;
                    // property names other than "Content" fall through and return null.
                    if (string.IsNullOrWhiteSpace(this.Content))
                    {
                        returnString = "请填写条码内容";
                    }
                      
                    break;
             
              
            }
            return returnString;
        } 
        #endregion

    }
}
