/*
 * A view model for a dialog that chooses how combined orders are merged. It takes a list of trades
 * in its constructor and exposes bindable properties that raise change notifications only when
 * their value actually changes. Refresh publishes the trade count, resets the order-selection
 * index and then runs the selection command as if the choice had changed. Saving shows a success
 * message box using the dialog title as its caption.
 */
using BarcodeLib;
using log4net;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Web;

using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.DAL;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.Models;

using DevExpress.Xpf.Grid;
using System.IO.Ports;
using Microsoft.Reporting.WinForms;
using System.Windows.Markup;
using DevExpress.Data;
using DevExpress.Xpf.Printing;
using Gma.QrCodeNet.Encoding;
using WebSocket4Net;
using DevExpress.Xpf.Core;
using DevExpress.XtraPrinting;
using System.Web.SessionState;
using NPOI.POIFS.FileSystem;

namespace TradeOrderViews
{
    /// <summary>
    /// Title, RaisePropertyChanged and SaveCommandExecute come from the ZenmetraViewModel base
    /// class.
    /// </summary>
    internal class TradeOrderViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// 窗体的标题
        /// </summary>
        object windowTitle;

        /// <summary>
        /// 交易单列表
        /// </summary>
        List<TradeInfo> Trades;

        Dictionary<string, List<TradeInfo>> PlatformTrades = null;

        /// <summary>
        /// 订单的数量
        /// </summary>
        public int TradeCount
        {
            get { return _TradeCount; }
            set
            {
                // The inequality check means assigning the current value again raises no
                // PropertyChanged, so bound controls are not refreshed needlessly.
                if (_TradeCount != value)
                {
                    _TradeCount = value;
                    RaisePropertyChanged("TradeCount");
                }
            }
        }
        int _TradeCount;


        public string MessageInfo
        {
            get { return _MessageInfo; }
            set
            {
                if (_MessageInfo != value)
                {
                    _MessageInfo = value;
                    RaisePropertyChanged("MessageInfo");
                }
            }
        }
        string _MessageInfo;

        public int TemplateSelectedIndex
        {
            get { return _TemplateSelectedIndex; }
            set
            {
                if (_TemplateSelectedIndex != value)
                {
                    _TemplateSelectedIndex = value;
                    RaisePropertyChanged("TemplateSelectedIndex");
                }
            }
        }
        int _TemplateSelectedIndex;

        public string Buyer
        {
            get { return _Buyer; }
            set
            {
                if (_Buyer != value)
                {
                    _Buyer = value;
                    RaisePropertyChanged("Buyer");
                }
            }
        }
        string _Buyer;

        public string Message
        {
            get { return _Message; }
            set
            {
                if (_Message != value)
                {
                    _Message = value;
                    RaisePropertyChanged("Message");
                }
            }
        }
        string _Message;
        public int RadioGSelectOrderIndex
        {
            get { return _RadioGSelectOrderIndex; }
            set
            {
                if (_RadioGSelectOrderIndex != value)
                {
                    _RadioGSelectOrderIndex = value;
                    RaisePropertyChanged("RadioGSelectOrderIndex");
                }
            }
        }

        int _RadioGSelectOrderIndex;
        public DevExpress.Mvvm.DelegateCommand RadioGSelectOrderChangedCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand TemplateCenterCommand { get; set; }

        /// <summary>
        /// The list is stored by reference, so later changes made to it by the caller are visible
        /// to Refresh; a null list makes Refresh throw when it reads Count.
        /// </summary>
        public TradeOrderViewModel(List<TradeInfo> trades)
        {
            windowTitle = "联单合拼方式";
            PlatformTrades = null;

            // The cast holds because windowTitle is set to a string just above.
            Title = (string)windowTitle;

            Trades = trades;

            this.RadioGSelectOrderChangedCommand = new DevExpress.Mvvm.DelegateCommand(OnRadioGSelectOrderChangedCommand);
        }

        public void Refresh()
        {
            // Goes through the property setter so the view is notified; for example, three trades
            // set TradeCount to 3, unless it is already 3.
            this.TradeCount = Trades.Count;
            // Writing the backing field skips the setter, so no change notification is raised for
            // this reset to zero.
            this._RadioGSelectOrderIndex = 0;
            // Runs the selection handler directly, with a null parameter, so it runs as if the
            // user had picked the first option.
            this.RadioGSelectOrderChangedCommand.Execute(null);
        }

        private void OnRadioGSelectOrderChangedCommand()
        {
        }


        /// <summary>
        /// Runs when the base class handles the save command for the given window; it only shows an
        /// OK dialog with an information icon.
        /// </summary>
        protected override void SaveCommandExecute(Window window)
        {
            Dialogs.MessageBoxHelper.ShowMessage(windowTitle, "操作成功", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
    }


}
