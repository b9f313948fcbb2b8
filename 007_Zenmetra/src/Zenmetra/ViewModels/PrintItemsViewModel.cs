/*
 * Builds the choices for a print-field picker dialog and turns the user's ticks into a list of
 * positioned FieldItem objects. Four collections of CheckBoxData hold the items, grouped by
 * section, and Init fills them from resource lookups. Each group has a "check all" flag and a
 * command that copies that flag onto every item in the group. When the dialog is saved, the ticked
 * items from all groups become FieldItems in LabelItems, and the window closes with a true
 * DialogResult. Construct the view model, then call Init before any command runs or the dialog is
 * saved, because the collections stay null until Init fills them.
 */
namespace Zenmetra.ViewModels
{
    using DevExpress.Mvvm;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using Zenmetra.Controls;
    using Zenmetra.ViewModels.Models;
    using Units;
    using Strings = Resources2.ResourceLookup;

    /// <summary>
    /// The view model keeps the state of the field-picker window. Nothing is printed here: the only
    /// output is LabelItems, which the save command sets just before it closes the window.
    /// </summary>
    public class PrintItemsViewModel : ZenmetraViewModel
    {
        private string _text;
        private bool _showLabel;
        private DelegateCommand _sendInfoCheckAllCommand;
        private ObservableCollection<CheckBoxData> _sendInfoData;
        private DelegateCommand _recInfoCheckAllCommand;
        private ObservableCollection<CheckBoxData> _recInfoData;
        private DelegateCommand _tradeInfoCheckAllCommand;
        private ObservableCollection<CheckBoxData> _tradeInfoData;
        private DelegateCommand _otherInfoCheckAllCommand;
        private ObservableCollection<CheckBoxData> _otherInfoData;
        private DelegateCommand _customTextCheckCommand;
        private string _customText;
        private bool _sendInfoCheckAll;
        private bool _recInfoCheckAll;
        private bool _tradeInfoCheckAll;
        private bool _otherInfoCheckAll;
        private bool _isCustomText;
        private List<FieldItem> _labelItems;

        /// <summary>
        /// The constructor assigns this command and the four below it. The setter is public, so a
        /// caller that replaces one also replaces what the bound button or check box runs.
        /// </summary>
        public DelegateCommand SendInfoCheckAllCommand
        {
            get;
            set;
        }

        public DelegateCommand RecInfoCheckAllCommand
        {
            get;
            set;
        }

        public DelegateCommand TradeInfoCheckAllCommand
        {
            get;
            set;
        }

        public DelegateCommand OtherInfoCheckAllCommand
        {
            get;
            set;
        }

        public DelegateCommand CustomTextCheckCommand
        {
            get;
            set;
        }

        /// <summary>
        /// This stays null until SaveCommandExecute runs. After that it holds a new list that is
        /// not linked to the check boxes, so later ticks do not change it.
        /// </summary>
        public List<FieldItem> LabelItems
        {
            get;
            private set;
        }

        /// <summary>
        /// The setter compares references. Assigning the same collection again raises no
        /// notification, while a new collection instance always does, even if its contents are
        /// equal.
        /// </summary>
        public ObservableCollection<CheckBoxData> SendInfo
        {
            get
            {
                return _sendInfoData;
            }

            set
            {
                if (_sendInfoData != value)
                {
                    _sendInfoData = value;
                    RaisePropertyChanged("SendInfo");
                }
            }
        }

        public ObservableCollection<CheckBoxData> RecInfo
        {
            get
            {
                return _recInfoData;
            }

            set
            {
                if (_recInfoData != value)
                {
                    _recInfoData = value;
                    RaisePropertyChanged("RecInfo");
                }
            }
        }

        public ObservableCollection<CheckBoxData> TradeInfo
        {
            get
            {
                return _tradeInfoData;
            }

            set
            {
                if (_tradeInfoData != value)
                {
                    _tradeInfoData = value;
                    RaisePropertyChanged("TradeInfo");
                }
            }
        }

        public ObservableCollection<CheckBoxData> OtherInfo
        {
            get
            {
                return _otherInfoData;
            }

            set
            {
                if (_otherInfoData != value)
                {
                    _otherInfoData = value;
                    RaisePropertyChanged("OtherInfo");
                }
            }
        }

        /// <summary>
        /// This is cleared by CustomTextCheckCommand when IsCustomText is true. No other member in
        /// this class reads it, and SaveCommandExecute does not copy it into LabelItems.
        /// </summary>
        public string CustomText
        {
            get
            {
                return _customText;
            }

            set
            {
                if (_customText != value)
                {
                    _customText = value;
                    RaisePropertyChanged("CustomText");
                }
            }
        }

        /// <summary>
        /// This and the three flags below it hold the state of each group's "check all" box. The
        /// matching command reads the flag when it runs, so the flag must already hold the new
        /// value before the command executes. Otherwise every item gets the old value.
        /// </summary>
        public bool SendInfoCheckAll
        {
            get
            {
                return _sendInfoCheckAll;
            }

            set
            {
                if (_sendInfoCheckAll != value)
                {
                    _sendInfoCheckAll = value;
                    RaisePropertyChanged("SendInfoCheckAll");
                }
            }
        }

        public bool RecInfoCheckAll
        {
            get
            {
                return _recInfoCheckAll;
            }

            set
            {
                if (_recInfoCheckAll != value)
                {
                    _recInfoCheckAll = value;
                    RaisePropertyChanged("RecInfoCheckAll");
                }
            }
        }

        public bool TradeInfoCheckAll
        {
            get
            {
                return _tradeInfoCheckAll;
            }

            set
            {
                if (_tradeInfoCheckAll != value)
                {
                    _tradeInfoCheckAll = value;
                    RaisePropertyChanged("TradeInfoCheckAll");
                }
            }
        }

        public bool OtherInfoCheckAll
        {
            get
            {
                return _otherInfoCheckAll;
            }

            set
            {
                if (_otherInfoCheckAll != value)
                {
                    _otherInfoCheckAll = value;
                    RaisePropertyChanged("OtherInfoCheckAll");
                }
            }
        }

        public bool IsCustomText
        {
            get
            {
                return _isCustomText;
            }

            set
            {
                if (_isCustomText != value)
                {
                    _isCustomText = value;
                    RaisePropertyChanged("IsCustomText");
                }
            }
        }

        /// <summary>
        /// This wires each command to its private handler. It does not fill the collections, so
        /// Init must be called before the dialog is used.
        /// </summary>
        public PrintItemsViewModel(bool showLabel)
        {
            // The flag decides only whether SaveCommandExecute copies each item's Label onto the
            // FieldItem it builds.
            this._showLabel = showLabel;
            this.SendInfoCheckAllCommand = new DelegateCommand(this.SendInfoCheckItems);
            this.RecInfoCheckAllCommand = new DelegateCommand(this.RecInfoCheckItems);
            this.TradeInfoCheckAllCommand = new DelegateCommand(this.TradeInfoCheckItems);
            this.OtherInfoCheckAllCommand = new DelegateCommand(this.OtherInfoCheckItems);
            this.CustomTextCheckCommand = new DelegateCommand(this.CustomTextCheckItems);
        }

        /// <summary>
        /// Each Init method replaces its collection with a new one. Calling Init again therefore
        /// drops every tick and raises a change notification for all four groups.
        /// </summary>
        public void Init()
        {
            this.InitSendInfo();
            this.InitRecInfo();
            this.InitTradeInfo();
            this.InitOtherInfo();
        }

        //全选
        private void SendInfoCheckItems()
        {
            // This sets every item in the group to the current SendInfoCheckAll value, both when
            // checking and when unchecking. If Init has not run, SendInfo is null and the loop
            // throws NullReferenceException.
            foreach (var item in SendInfo)
            {
                item.IsChecked = SendInfoCheckAll;
            }
        }

        private void RecInfoCheckItems()
        {
            // This works the same way as the send group, but it copies RecInfoCheckAll onto every
            // RecInfo item.
            foreach (var item in RecInfo)
            {
                item.IsChecked = RecInfoCheckAll;
            }
        }

        private void TradeInfoCheckItems()
        {
             // This works the same way as the other groups, using TradeInfoCheckAll and the
             // TradeInfo items.
             foreach (var item in TradeInfo)
            {
                item.IsChecked = TradeInfoCheckAll;
            }
        }

        private void OtherInfoCheckItems()
        {
            // This works the same way as the other groups, using OtherInfoCheckAll and the
            // OtherInfo items.
            foreach (var item in OtherInfo)
            {
                item.IsChecked = OtherInfoCheckAll;
            }
        }

        private void CustomTextCheckItems()
        {
            // CustomText is blanked only when IsCustomText is already true at the moment the
            // command runs. When the flag is false, the text is left as it is.
            if (this.IsCustomText)
            {
                CustomText = string.Empty;
            }
        }

        /// <summary>
        /// This collects every ticked item and turns it into a FieldItem with a position, name and
        /// caption. It then publishes the list and closes the window. If Init has not run, AddRange
        /// throws ArgumentNullException on the first null collection.
        /// </summary>
        protected override void SaveCommandExecute(Window win)
        {
            List<FieldItem> list = new List<FieldItem>();
            List<CheckBoxData> alllist = new List<CheckBoxData>();

            // The concatenation order sets the X order. Other items come first, then trade, then
            // receiving, then sending, no matter how the groups are arranged on screen. Moving
            // these lines changes where each field lands.
            alllist.AddRange(OtherInfo);
            alllist.AddRange(TradeInfo);
            alllist.AddRange(RecInfo);
            alllist.AddRange(SendInfo);
            // This instance is never added to the list. Each ticked item gets its own new
            // FieldItem inside the loop, so no two entries share an object.
            FieldItem screen = new FieldItem();
            foreach (var item in alllist)
            {
                if (item.IsChecked)
                {
                    screen = new FieldItem();
                    // X steps by 10 per item already added, so only ticked items count. With three
                    // ticked items, the first gets 10 + 10·0 = 10, the second 20 and the third 30.
                    // Unticked items leave no gaps.
                    screen.X = 10 + 10 * list.Count;
                    // Every field gets the same Y. It comes from the screen DPI reported by
                    // MetricsHost together with the constant 140, so items differ only in X.
                    screen.Y = UnitConverter.ScaleToInt(MetricsHost.DeviceCapsReader.GetScreenDpi(), 140);
                    screen.Name = item.Tag;
                    // String.Replace removes every occurrence of the looked-up substring from the
                    // check box text, not only the first one. If Content is null, this line throws
                    // NullReferenceException.
                    screen.Caption = item.Content.Replace(Strings.GetString2(231712), "");
                    // The name compared here uses the same lookup id as the third argument of the
                    // first OtherInfo entry. That field gets a fixed 25×20 size, and all other
                    // fields keep the FieldItem defaults.
                    if (screen.Name == Strings.GetString2(17530))
                    {
                        screen.Width = 25;
                        screen.Height = 20;
                    }
                    // The name compared here uses the same lookup id as the third argument of one
                    // TradeInfo entry. That field is sized 200×100 and drawn bold at 32 points.
                    // This check is separate from the one above, so both run in turn.
                    if (Strings.GetString2(18304).Equals(screen.Name))
                    {
                        screen.Width = 200;
                        screen.Height = 100;
                        screen.FontSize = 32f;
                        screen.IsBold = true;
                    }
                    // When _showLabel is false, Label keeps whatever default FieldItem gives it.
                    // The item's label text is not carried over.
                    if (_showLabel)
                    {
                        screen.Label = item.Label;
                    }
                    list.Add(screen);
                }
            }

            // LabelItems is set before the window closes, so its value is ready once the close
            // completes.
            LabelItems = list;
            // In WPF, setting DialogResult on a window opened with ShowDialog makes that call
            // return true. Setting it on a window that was not shown as a dialog throws
            // InvalidOperationException.
            win.DialogResult = true;
            win.Close();
        }

        /// <summary>
        /// Every item starts unticked. Every item is built with five lookup values, except the
        /// three entries whose fourth argument is an empty string.
        /// </summary>
        private void InitSendInfo()
        {
            SendInfo = new ObservableCollection<CheckBoxData>();
            // Some third-argument lookup ids appear twice in this group, for example 17868, 17678
            // and 17724. Ticking both entries in such a pair adds two FieldItems built from the
            // same id.
            SendInfo.Add(new CheckBoxData(Strings.GetString2(292034), false, Strings.GetString2(17678), Strings.GetString2(292050), Strings.GetString2(114832)));
            SendInfo.Add(new CheckBoxData(Strings.GetString2(292062), false, Strings.GetString2(17272), Strings.GetString2(292072), Strings.GetString2(114832)));
            SendInfo.Add(new CheckBoxData(Strings.GetString2(292084), false, Strings.GetString2(17868), Strings.GetString2(292100), Strings.GetString2(114832)));
            SendInfo.Add(new CheckBoxData(Strings.GetString2(292116), false, Strings.GetString2(17850), Strings.GetString2(292132), Strings.GetString2(114832)));
            SendInfo.Add(new CheckBoxData(Strings.GetString2(292148), false, Strings.GetString2(17892), Strings.GetString2(292164), Strings.GetString2(114832)));
            SendInfo.Add(new CheckBoxData(Strings.GetString2(292180), false, Strings.GetString2(17724), Strings.GetString2(292196), Strings.GetString2(114832)));
            SendInfo.Add(new CheckBoxData(Strings.GetString2(292214), false, Strings.GetString2(17752), Strings.GetString2(292234), Strings.GetString2(114832)));
            SendInfo.Add(new CheckBoxData(Strings.GetString2(292254), false, Strings.GetString2(17776), Strings.GetString2(292274), Strings.GetString2(114832)));
            SendInfo.Add(new CheckBoxData(Strings.GetString2(292294), false, Strings.GetString2(17800), Strings.GetString2(292314), Strings.GetString2(114832)));
            SendInfo.Add(new CheckBoxData(Strings.GetString2(292334), false, Strings.GetString2(17824), Strings.GetString2(292350), Strings.GetString2(114832)));
            // This entry and similar ones in the other groups pass a different fifth lookup id
            // from their neighbours.
            SendInfo.Add(new CheckBoxData(Strings.GetString2(292366), false, Strings.GetString2(17636), Strings.GetString2(292378), Strings.GetString2(29408)));
            SendInfo.Add(new CheckBoxData(Strings.GetString2(292392), false, Strings.GetString2(17658), Strings.GetString2(292404), Strings.GetString2(114832)));
            SendInfo.Add(new CheckBoxData(Strings.GetString2(292418), false, Strings.GetString2(18556), Strings.GetString2(292438), Strings.GetString2(114832)));
            // Starting here, the entries pass an empty string as the fourth argument instead of a
            // lookup.
            SendInfo.Add(new CheckBoxData(Strings.GetString2(292450), false, Strings.GetString2(18602), "", Strings.GetString2(114832)));
            SendInfo.Add(new CheckBoxData(Strings.GetString2(292470), false, Strings.GetString2(18684), "", Strings.GetString2(114832)));
            SendInfo.Add(new CheckBoxData(Strings.GetString2(292488), false, Strings.GetString2(18704), "", Strings.GetString2(114832)));
            SendInfo.Add(new CheckBoxData(Strings.GetString2(292506), false, Strings.GetString2(17868), "", Strings.GetString2(114832)));
            SendInfo.Add(new CheckBoxData(Strings.GetString2(292530), false, Strings.GetString2(17678), "", Strings.GetString2(114832)));
            SendInfo.Add(new CheckBoxData(Strings.GetString2(292554), false, Strings.GetString2(17724), "", Strings.GetString2(114832)));
        }

        /// <summary>
        /// This has the same shape as the send group: every item starts unticked and uses five
        /// values. The third-argument ids 17446, 17250 and 17296 each appear twice. The
        /// first-argument id 292418 is also used in the send group.
        /// </summary>
        private void InitRecInfo()
        {
            RecInfo = new ObservableCollection<CheckBoxData>();
            RecInfo.Add(new CheckBoxData(Strings.GetString2(292578), false, Strings.GetString2(17250), Strings.GetString2(210598), Strings.GetString2(114832)));
            RecInfo.Add(new CheckBoxData(Strings.GetString2(292594), false, Strings.GetString2(17698), Strings.GetString2(292604), Strings.GetString2(114832)));
            RecInfo.Add(new CheckBoxData(Strings.GetString2(292616), false, Strings.GetString2(17446), Strings.GetString2(292632), Strings.GetString2(114832)));
            RecInfo.Add(new CheckBoxData(Strings.GetString2(292648), false, Strings.GetString2(17426), Strings.GetString2(292664), Strings.GetString2(114832)));
            RecInfo.Add(new CheckBoxData(Strings.GetString2(292680), false, Strings.GetString2(17472), Strings.GetString2(292696), Strings.GetString2(114832)));
            RecInfo.Add(new CheckBoxData(Strings.GetString2(292712), false, Strings.GetString2(17296), Strings.GetString2(292728), Strings.GetString2(114832)));
            RecInfo.Add(new CheckBoxData(Strings.GetString2(292746), false, Strings.GetString2(17326), Strings.GetString2(292766), Strings.GetString2(114832)));
            RecInfo.Add(new CheckBoxData(Strings.GetString2(292786), false, Strings.GetString2(17352), Strings.GetString2(292806), Strings.GetString2(114832)));
            RecInfo.Add(new CheckBoxData(Strings.GetString2(292826), false, Strings.GetString2(17378), Strings.GetString2(292846), Strings.GetString2(114832)));
            RecInfo.Add(new CheckBoxData(Strings.GetString2(292866), false, Strings.GetString2(17404), Strings.GetString2(210582), Strings.GetString2(114832)));
            RecInfo.Add(new CheckBoxData(Strings.GetString2(292882), false, Strings.GetString2(18422), Strings.GetString2(292900), Strings.GetString2(114832)));
            RecInfo.Add(new CheckBoxData(Strings.GetString2(64078), false, Strings.GetString2(17492), Strings.GetString2(210566), Strings.GetString2(29408)));
            RecInfo.Add(new CheckBoxData(Strings.GetString2(74298), false, Strings.GetString2(18226), Strings.GetString2(292918), Strings.GetString2(114832)));
            RecInfo.Add(new CheckBoxData(Strings.GetString2(64338), false, Strings.GetString2(18252), Strings.GetString2(210700), Strings.GetString2(114832)));
            RecInfo.Add(new CheckBoxData(Strings.GetString2(69092), false, Strings.GetString2(20936), Strings.GetString2(292932), Strings.GetString2(114832)));
            RecInfo.Add(new CheckBoxData(Strings.GetString2(292418), false, Strings.GetString2(18512), Strings.GetString2(292946), Strings.GetString2(114832)));
            // Like the send group, the last entries here pass an empty string as the fourth
            // argument.
            RecInfo.Add(new CheckBoxData(Strings.GetString2(292958), false, Strings.GetString2(18640), "", Strings.GetString2(114832)));
            RecInfo.Add(new CheckBoxData(Strings.GetString2(292978), false, Strings.GetString2(17446), "", Strings.GetString2(114832)));
            RecInfo.Add(new CheckBoxData(Strings.GetString2(293002), false, Strings.GetString2(17250), "", Strings.GetString2(114832)));
            RecInfo.Add(new CheckBoxData(Strings.GetString2(293026), false, Strings.GetString2(17296), "", Strings.GetString2(114832)));
        }

        /// <summary>
        /// This has the same layout as the other five-value groups. One entry here uses the lookup
        /// id that SaveCommandExecute checks to give a field its large bold style.
        /// </summary>
        private void InitTradeInfo()
        {
            TradeInfo = new ObservableCollection<CheckBoxData>();
            TradeInfo.Add(new CheckBoxData(Strings.GetString2(64132), false, Strings.GetString2(17510), Strings.GetString2(74644), Strings.GetString2(114832)));
            TradeInfo.Add(new CheckBoxData(Strings.GetString2(63712), false, Strings.GetString2(17080), Strings.GetString2(293050), Strings.GetString2(114832)));
            TradeInfo.Add(new CheckBoxData(Strings.GetString2(110758), false, Strings.GetString2(17910), Strings.GetString2(293068), Strings.GetString2(114832)));
            TradeInfo.Add(new CheckBoxData(Strings.GetString2(293080), false, Strings.GetString2(17948), Strings.GetString2(293092), Strings.GetString2(29408)));
            TradeInfo.Add(new CheckBoxData(Strings.GetString2(293106), false, Strings.GetString2(17972), Strings.GetString2(293122), Strings.GetString2(114832)));
            TradeInfo.Add(new CheckBoxData(Strings.GetString2(293138), false, Strings.GetString2(17998), Strings.GetString2(293154), Strings.GetString2(114832)));
            TradeInfo.Add(new CheckBoxData(Strings.GetString2(293170), false, Strings.GetString2(18058), Strings.GetString2(293186), Strings.GetString2(114832)));
            TradeInfo.Add(new CheckBoxData(Strings.GetString2(293202), false, Strings.GetString2(18084), Strings.GetString2(293218), Strings.GetString2(114832)));
            TradeInfo.Add(new CheckBoxData(Strings.GetString2(293234), false, Strings.GetString2(18200), Strings.GetString2(293246), Strings.GetString2(114832)));
            TradeInfo.Add(new CheckBoxData(Strings.GetString2(74310), false, Strings.GetString2(18034), Strings.GetString2(293260), Strings.GetString2(114832)));
            TradeInfo.Add(new CheckBoxData(Strings.GetString2(293274), false, Strings.GetString2(18112), Strings.GetString2(293290), Strings.GetString2(29408)));
            TradeInfo.Add(new CheckBoxData(Strings.GetString2(293308), false, Strings.GetString2(18186), Strings.GetString2(293326), Strings.GetString2(114832)));
            TradeInfo.Add(new CheckBoxData(Strings.GetString2(238540), false, Strings.GetString2(18282), Strings.GetString2(293346), Strings.GetString2(114832)));
            TradeInfo.Add(new CheckBoxData(Strings.GetString2(139108), false, Strings.GetString2(18304), Strings.GetString2(293358), Strings.GetString2(114832)));
            TradeInfo.Add(new CheckBoxData(Strings.GetString2(293374), false, Strings.GetString2(18338), Strings.GetString2(293388), Strings.GetString2(114832)));
            TradeInfo.Add(new CheckBoxData(Strings.GetString2(293404), false, Strings.GetString2(18380), Strings.GetString2(293418), Strings.GetString2(114832)));
            // This is the only trade entry with an empty fourth argument. The entry after it goes
            // back to a looked-up value.
            TradeInfo.Add(new CheckBoxData(Strings.GetString2(24052), false, Strings.GetString2(20846), "", Strings.GetString2(114832)));
            TradeInfo.Add(new CheckBoxData(Strings.GetString2(290046), false, Strings.GetString2(20828), Strings.GetString2(293434), Strings.GetString2(114832)));
        }

        /// <summary>
        /// Unlike the other groups, these items use the three-argument CheckBoxData constructor, so
        /// they set no fourth or fifth value. With _showLabel true, these entries pass on whatever
        /// Label that constructor leaves.
        /// </summary>
        private void InitOtherInfo()
        {
            OtherInfo = new ObservableCollection<CheckBoxData>();
            // The third-argument id here matches the one SaveCommandExecute checks to give a field
            // its fixed 25×20 size.
            OtherInfo.Add(new CheckBoxData(Strings.GetString2(293448), false, Strings.GetString2(17530)));
            OtherInfo.Add(new CheckBoxData(Strings.GetString2(293464), false, Strings.GetString2(17542)));
            OtherInfo.Add(new CheckBoxData(Strings.GetString2(293480), false, Strings.GetString2(17558)));
            OtherInfo.Add(new CheckBoxData(Strings.GetString2(293496), false, Strings.GetString2(17574)));
            OtherInfo.Add(new CheckBoxData(Strings.GetString2(293512), false, Strings.GetString2(17590)));
            OtherInfo.Add(new CheckBoxData(Strings.GetString2(293532), false, Strings.GetString2(18158)));
            OtherInfo.Add(new CheckBoxData(Strings.GetString2(293542), false, Strings.GetString2(18172)));
            OtherInfo.Add(new CheckBoxData(Strings.GetString2(293552), false, Strings.GetString2(17610)));
        }
    }
}
