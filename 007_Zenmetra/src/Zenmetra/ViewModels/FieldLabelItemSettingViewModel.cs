/*
 * Backs a dialog that edits the font, size, alignment and text of one or more print items. The
 * constructor only stores the item list and the isDz flag. Init must then run with the hosting
 * window: it fills the font lists and, for a single item, copies that item's values into the
 * bindable properties. With any other count it hides the content box instead. SaveCommandExecute
 * writes the edited values back to every item and closes the window, and IDataErrorInfo validation
 * gates saving through CanSaveCommandExecute.
 */
#pragma warning disable IDE1006 // 命名样式

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Collections.ObjectModel;
using DevExpress.Mvvm;
using Zenmetra.Controls;
using System.Windows.Controls;

namespace Zenmetra.ViewModels
{
    public class FieldLabelItemSettingViewModel : ZenmetraViewModel, IDataErrorInfo
    {
        #region 变量定义
        /// <summary>
        /// Copied into Title by the constructor.
        /// </summary>
        private string _title = "文本编辑";
        private List<PrintItem> _items;
        /// <summary>
        /// Set true only when Init finds exactly one item and it is a LabelItem; it gates both the
        /// Content validation and writing Content back to that LabelItem.
        /// </summary>
        private bool _showBarcodeSet = false;
        /// <summary>
        /// Set true only when Init finds exactly one item that is not a LabelItem; together with
        /// _isDz it decides whether Content is saved into FieldItem.Label.
        /// </summary>
        private bool _showUpBarcodeSet = false;
        private bool _isDz = false;

        private ObservableCollection<string> _fontSizeList;
        private ObservableCollection<string> _fontSpaceList;
        #endregion

        #region 属性定义

        /// <summary>
        /// Plain auto-property that raises no change notification; Init loads it from the item, and
        /// SaveCommandExecute may overwrite it from the three alignment flags.
        /// </summary>
        public TextAlign Align
        {
            get;
            set;
        }

        /// <summary>
        /// Replaced with a fresh collection on every Init call by InitFontLists.
        /// </summary>
        public ObservableCollection<string> FontSizeList
        {
            get
            {
                return _fontSizeList;
            }

            set
            {
                if (_fontSizeList != value)
                {
                    this._fontSizeList = value;
                    this.RaisePropertyChanged("FontSizeList");
                }
            }
        }

        public ObservableCollection<string> FontSpaceList
        {
            get { return _fontSpaceList; }
            set
            {
                if (this._fontSpaceList != value)
                {
                    this._fontSpaceList = value;
                    this.RaisePropertyChanged("FontSpaceList");
                }
            }
        }

        private string _content;
        public string Content
        {
            get { return _content; }
            set
            {
                if (this._content != value)
                {
                    this._content = value;
                    this.RaisePropertyChanged("Content");
                }
            }
        }

        private string _contentLabelText = "文本内容：";

        public string ContentLabelText
        {
            get { return _contentLabelText; }
            set
            {
                if (this._contentLabelText != value)
                {
                    this._contentLabelText = value;
                    this.RaisePropertyChanged("ContentLabelText");
                }
            }
        }

        /// <summary>
        /// 左选
        /// </summary>
        private bool _leftChecked;
        /// <summary>
        /// DrawTextAlign sets only one of the three alignment flags to true, and nothing in this
        /// class sets them back to false. SaveCommandExecute reads them in the order Left, Right,
        /// Center, so if several are true, Left wins.
        /// </summary>
        public bool LeftChecked
        {
            get { return _leftChecked; }
            set
            {
                if (this._leftChecked != value)
                {
                    this._leftChecked = value;
                    this.RaisePropertyChanged("LeftChecked");
                }
            }
        }

        /// <summary>
        /// 居中
        /// </summary>
        private bool _centerChecked;
        public bool CenterChecked
        {
            get { return _centerChecked; }
            set
            {
                if (this._centerChecked != value)
                {
                    this._centerChecked = value;
                    this.RaisePropertyChanged("CenterChecked");
                }
            }
        }

        /// <summary>
        /// 右选
        /// </summary>
        private bool _rightChecked;
        public bool RightChecked
        {
            get { return _rightChecked; }
            set
            {
                if (this._rightChecked != value)
                {
                    this._rightChecked = value;
                    this.RaisePropertyChanged("RightChecked");
                }
            }
        }

        /// <summary>
        /// 字体大小
        /// </summary>
        private string _fontSize;
        /// <summary>
        /// Kept as text so it can bind to the string entries in FontSizeList; on save,
        /// Convert.ToInt32 parses it, so text such as "10.5" throws a FormatException.
        /// </summary>
        public string FontSize
        {
            get { return _fontSize; }
            set
            {
                if (this._fontSize != value)
                {
                    this._fontSize = value;
                    this.RaisePropertyChanged("FontSize");
                }
            }
        }

        /// <summary>
        /// 字体粗细
        /// </summary>
        private bool _isBold;
        public bool IsBold
        {
            get
            {
                return _isBold;
            }

            set
            {
                if (this._isBold != value)
                {
                    this._isBold = value;
                    this.RaisePropertyChanged("IsBold");
                }
            }
        }

        /// <summary>
        /// 字体下划线
        /// </summary>
        private bool _isUnderLine;
        public bool IsUnderLine
        {
            get { return _isUnderLine; }
            set
            {
                if (this._isUnderLine != value)
                {
                    this._isUnderLine = value;
                    this.RaisePropertyChanged("IsUnderLine");
                }
            }
        }

        /// <summary>
        /// 字体倾斜
        /// </summary>
        private bool _isItalic;
        public bool IsItalic
        {
            get { return _isItalic; }
            set
            {
                if (this._isItalic != value)
                {
                    this._isItalic = value;
                    this.RaisePropertyChanged("IsItalic");
                }
            }
        }


        /// 字间距
        private string _fontSpace;
        /// <summary>
        /// Parsed with Convert.ToSingle on save, which uses the current culture, so a value like
        /// "1.5" depends on the decimal separator in effect.
        /// </summary>
        public string FontSpace
        {
            get { return _fontSpace; }
            set
            {
                if (this._fontSpace != value)
                {
                    this._fontSpace = value;
                    this.RaisePropertyChanged("FontSpace");
                }
            }
        }


        private object _fontFamily;
        /// <summary>
        /// Typed as object; on save only its ToString() result is stored on each item.
        /// </summary>
        public object FontFamily
        {
            get { return _fontFamily; }
            set
            {
                if (this._fontFamily != value)
                {
                    this._fontFamily = value;
                    this.RaisePropertyChanged("FontFamily");
                }
            }
        }

        private int _width;
        /// <summary>
        /// On save it is applied only when greater than 0, so a width of 0 leaves each item's width
        /// unchanged.
        /// </summary>
        public int Width
        {
            get { return _width; }
            set
            {
                if (this._width != value)
                {
                    this._width = value;
                    this.RaisePropertyChanged("Width");
                }
            }
        }

        private int _height;
        public int Height
        {
            get { return _height; }
            set
            {
                if (this._height != value)
                {
                    this._height = value;
                    this.RaisePropertyChanged("Height");
                }
            }
        }

        /// <summary>
        /// 内容框是否可用
        /// </summary>
        private Visibility _contentVisibility = Visibility.Visible;
        /// <summary>
        /// Collapsed when the dialog has nothing to edit as text content: several items, or a
        /// single non-label item when isDz is false.
        /// </summary>
        public Visibility ContentVisibility {
            get { return _contentVisibility; }
            set {
                if (this._contentVisibility != value) {
                    this._contentVisibility = value;
                    this.RaisePropertyChanged("ContentVisibility");
                }
            }
        }
        #endregion

        /// <summary>
        /// 基窗口初始化
        /// </summary>
        /// <param name="labelItems"></param>
        /// <param name="isDz"></param>
        public FieldLabelItemSettingViewModel(List<PrintItem> labelItems, bool isDz)
        {
            this.Title = _title;
            this._items = labelItems;
            this._isDz = isDz;
        }
        
        /// <summary>
        /// Must be called after construction and before the dialog is shown. Every item is cast to
        /// FieldLabelItemBase, so any other PrintItem type throws an InvalidCastException here or
        /// in save.
        /// </summary>
        public void Init(Window win)
        {
            this.InitFontLists();

            if (_items.Count == 1)
            {
                PrintItem item = _items[0];

                this.FontFamily = ((FieldLabelItemBase)item).FontFamily;
                this.FontSize = ((FieldLabelItemBase)item).FontSize.ToString();
                this.IsBold = ((FieldLabelItemBase)item).IsBold;
                this.IsUnderLine = ((FieldLabelItemBase)item).IsUnderLine;
                this.FontSpace = ((FieldLabelItemBase)item).FontSpace.ToString();
                this.Align = ((FieldLabelItemBase)item).Align;
                this.Width = item.Width;
                this.IsItalic = ((FieldLabelItemBase)item).IsItalic;
                this.Height = item.Height;

                // LabelItem text goes to Content, which turns on the non-blank validation through
                // _showBarcodeSet.
                if (item is LabelItem)
                {
                    this._showBarcodeSet = true;
                    this.Content = (item as LabelItem).Content;
                }
                else
                {
                    if (this._isDz)
                    {
                        // Any item that is not a LabelItem is treated as a FieldItem here; its
                        // Label is exposed as the editable content.
                        this.Content = (item as FieldItem).Label;
                        this.ContentLabelText = "文本内容：";
                    }
                    else
                    {
                        this.ContentVisibility = Visibility.Collapsed;
                        // Shrinks the window by 30 units so the collapsed content row leaves no
                        // blank space.
                        win.Height = win.Height - 30;
                    }
                    this._showUpBarcodeSet = true;
                }
                // Runs after Align has been loaded, so the matching alignment flag starts checked.
                this.DrawTextAlign(this.Align);
            }
            else
            {
                // Reached for several items and also for an empty list. _showBarcodeSet stays
                // false, so validation always passes and Content is never written back.
                this.ContentVisibility = Visibility.Collapsed;
                win.Height = win.Height - 30;
            }
        }

        #region Methods

        private void InitFontLists()
        {
            // Fixed choices offered in the UI; the properties are strings, so the bindings can
            // still hold values outside these lists.
            FontSizeList = new ObservableCollection<string>(new string[] { "8", "9", "10", "11", "12", "13", "14", "15", "16", "17", "18", "19", "20", "22", "24", "26", "28", "36", "48", "72" });
            FontSpaceList = new ObservableCollection<string>(new string[] { "0.0", "0.5", "1.0", "1.5", "2.0", "2.5", "3.0", "3.5", "4.0", "4.5", "5.0", "5.5", "6.0", "6.5", "7.0", "7.5", "8.0", "8.5", "9.0", "9.5", "10.0" });
        }

        /// <summary>
        /// Assigns Align its own value again and sets the one matching flag. Any TextAlign value
        /// other than Left, Center or Right leaves all three flags untouched.
        /// </summary>
        private void DrawTextAlign(TextAlign align)
        {
            TextAlign result = align;
            switch (result)
            {
                case TextAlign.Left:
                    this.Align = TextAlign.Left;
                    this.LeftChecked = true;
                    
                    break;
                case TextAlign.Center:
                    this.Align = TextAlign.Center;
                    this.CenterChecked = true;
                    break;
                case TextAlign.Right:
                    this.Align = TextAlign.Right;
                    this.RightChecked = true;
                    break;
                default:
                    break;

            }
        }
        
        /// <summary>
        /// Saving is allowed only while the Content rule in GetValidationError passes.
        /// </summary>
        protected override bool CanSaveCommandExecute(Window win)
        {
            return IsValid();
        }

        /// <summary>
        /// Applies the same settings to every item. Empty FontSize or FontSpace text and
        /// non-positive Width or Height keep each item's own value. For example, with two items and
        /// FontSize "", both keep their font sizes, while bold, italic and underline are always
        /// overwritten.
        /// </summary>
        protected override void SaveCommandExecute(Window win)
        {
            foreach (PrintItem item in _items)
            {
                if (FontFamily != null)
                    ((FieldLabelItemBase)item).FontFamily = FontFamily.ToString();
                if (!string.IsNullOrEmpty(FontSize))
                    ((FieldLabelItemBase)item).FontSize = Convert.ToInt32(FontSize);//字体大小
                if (!string.IsNullOrEmpty(FontSpace))
                    ((FieldLabelItemBase)item).FontSpace = Convert.ToSingle(FontSpace);//字体间距
                if (Width > 0)
                    ((FieldLabelItemBase)item).Width = Width;
                if (Height > 0)
                    ((FieldLabelItemBase)item).Height = Height;
                ((FieldLabelItemBase)item).IsBold = this.IsBold;
                ((FieldLabelItemBase)item).IsItalic = this.IsItalic;
                ((FieldLabelItemBase)item).IsUnderLine = this.IsUnderLine;
                // If none of the flags is set, Align keeps the value Init loaded from the single
                // item. With several items, nothing sets Align or the flags, so its default value
                // is written to every item.
                if (this.LeftChecked)
                {
                    this.Align = TextAlign.Left;
                }
                else if (this.RightChecked)
                {
                    this.Align = TextAlign.Right;
                }
                else if (this.CenterChecked)
                {
                    this.Align = TextAlign.Center;
                }
                ((FieldLabelItemBase)item).Align = this.Align;
                // Both flags are set only in the single-item case, so with several items no
                // content or label text changes.
                if (item is LabelItem && this._showBarcodeSet)
                {
                    (item as LabelItem).Content = Content;
                }
                else if (this._isDz && this._showUpBarcodeSet)
                {
                    (item as FieldItem).Label = this.Content;
                }
            }
            // DialogResult is set to true before Close so the caller can tell that the dialog was
            // saved rather than cancelled.
            win.DialogResult = true;
            win.Close();
        }

        #endregion


        #region Validate
        /// <summary>
        /// Always null; there is no object-level error, only the per-property check in the indexer.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// WPF binding calls this indexer for each bound property name; only "Content" can produce
        /// a message.
        /// </summary>
        public string this[string propertyName]
        {
            get { return this.GetValidationError(propertyName); }
        }

        /// <summary>
        /// Uses the same check as the binding indexer, so the save button and the field's error
        /// display agree.
        /// </summary>
        public bool IsValid()
        {
            return string.IsNullOrEmpty(this.GetValidationError("Content"));
        }

        /// <summary>
        /// Returns null unless a single LabelItem is being edited. In that case, a Content of null,
        /// "" or "   " yields the non-empty error "e", and any other property name yields null.
        /// </summary>
        private string GetValidationError(string propertyName)
        {
            string error = null;
            if (!this._showBarcodeSet)
                return error;

            switch (propertyName)
            {
                case "Content":
                    if (string.IsNullOrWhiteSpace(Content))
                    {
                        error = "e";
                    }
                    break;
            }

            return error;
        }
        #endregion

    }
}
