/*
 * View model for an order details window built over a list of TradeInfo records. The constructor
 * stores the list and creates the order-selection command. Init must run afterwards: it publishes
 * the record count and resets the selection. The string and index properties follow one pattern,
 * storing a new value and raising a change notification only when it differs from the old one.
 */
using DevExpress.Mvvm;
using System.Collections.Generic;
using Zenmetra.BLL;
using Zenmetra.Models;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;
using System.Windows;
using Zenmetra.Properties;
using Zenmetra.Common;
using Zenmetra.Common.Models;
using Zenmetra.Utility;
using Top.Api.Domain;
using Zenmetra.ViewModels;
using Dialogs;

namespace Zenmetra.ViewModels.Orders
{
    class OrderListViewModel : ZenmetraViewModel
    {
        private string _buyer;
        public string Buyer
        {
            get { return _buyer; }
            set
            {
                if (_buyer == value)
                    return;
                _buyer = value;
                RaisePropertyChanged(() => Buyer);
            }
        }

        private string _message;
        public string Message
        {
            get { return _message; }
            set
            {
                if (_message == value)
                    return;
                _message = value;
                RaisePropertyChanged(() => Message);
            }
        }
        private List<TradeInfo> _list;

        /// <summary>
        /// The same list instance is kept; a null list makes the later Init call fail when it reads
        /// Count.
        /// </summary>
        public OrderListViewModel(List<TradeInfo> list)
        {
            Title = "订单详情";
            _list = list;
            RadioGSelectOrderChangedCommand = new DelegateCommand(OnRadioGSelectOrderChanged);
        }
        public void Init()
        {
            // For a list of three trades this sets 3; calling Init again with an unchanged list
            // raises no notification, because the setter ignores equal values.
            TradeCount = _list.Count;
            // Writes the field directly and bypasses the setter, so no change notification is
            // raised for RadioGSelectOrderIndex when it returns to the first option.
            _radioGSelectOrderIndex = 0;
            // Runs the selection handler as if the first option had just been picked.
            this.RadioGSelectOrderChangedCommand.Execute(null);
        }

        private int _tradeCount;
        public int TradeCount
        {
            get { return _tradeCount; }
            set
            {
                if (_tradeCount == value)
                    return;
                _tradeCount = value;
                RaisePropertyChanged(() => TradeCount);
            }
        }

        private string _messageInfo;
        public string MessageInfo
        {
            get { return _messageInfo; }
            set
            {
                if (_messageInfo == value)
                    return;
                _messageInfo = value;
                RaisePropertyChanged(() => MessageInfo);
            }
        }

        private int _templateSelectedIndex;
        public int TemplateSelectedIndex
        {
            get { return _templateSelectedIndex; }
            set
            {
                if (_templateSelectedIndex == value)
                    return;
                _templateSelectedIndex = value;
                RaisePropertyChanged(() => TemplateSelectedIndex);
            }
        }

        public DelegateCommand RadioGSelectOrderChangedCommand{set;get;}
        private void OnRadioGSelectOrderChanged()
        {
        }

        private int _radioGSelectOrderIndex;
        public int RadioGSelectOrderIndex
        {
            get { return _radioGSelectOrderIndex; }
            set
            {
                if (_radioGSelectOrderIndex == value)
                    return;
                _radioGSelectOrderIndex = value;
                RaisePropertyChanged(() => RadioGSelectOrderIndex);
            }
        }

        /// <summary>
        /// Overrides the base save so that it only shows a message box with an OK button and an
        /// asterisk icon.
        /// </summary>
        protected override void SaveCommandExecute(Window window)
        {
            MessageBoxHelper.ShowMessage("保存", "保存", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
    }
}
