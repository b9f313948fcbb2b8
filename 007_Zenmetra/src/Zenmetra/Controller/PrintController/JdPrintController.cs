/*
 * Defines three EventArgs types that carry printing results to event handlers: a document status
 * response paired with the trade being printed, a set-printer response, and an error message. Each
 * is a mutable holder with no constructor arguments, so whoever raises the event assigns the
 * properties afterwards. Unassigned properties stay null, and no value is checked.
 */
using System;
using Zenmetra.Models;

namespace Zenmetra.Controller.PrintController
{
    /// <summary>
    /// 文档状态变更事件的参数类
    /// </summary>
    public class DocumentStatusEventArgs : EventArgs
    {
        private DocumentStatusResponse _documentStatusResponse;

        /// <summary>
        /// 文档状态结果
        /// </summary>
        public DocumentStatusResponse DocumentStatusResponse
        {
            get { return _documentStatusResponse; }
            set { _documentStatusResponse = value; }
        }

        /// <summary>
        /// Set independently of the status response, so a handler may receive one without the
        /// other.
        /// </summary>
        private TradeInfo _currentPrinTradeInfo;

        /// <summary>
        /// 当前打印的交易信息
        /// </summary>
        public TradeInfo CurrentPrinTradeInfo
        {
            get { return _currentPrinTradeInfo; }
            set { _currentPrinTradeInfo = value; }
        }
    }

    /// <summary>
    /// 获取打印机信息结果的参数类
    /// </summary>
    public class SetPrinterEventArgs : EventArgs
    {
        private SetPrinterResponse _setPrinterResponse;

        /// <summary>
        /// 设置打印机的结果
        /// </summary>
        public SetPrinterResponse SetPrinterResponse
        {
            get { return _setPrinterResponse; }
            set { _setPrinterResponse = value; }
        }
    }

    /// <summary>
    /// 打印错误处理的参数类
    /// </summary>
    public class ErrorEventArgs : EventArgs
    {
        /// <summary>
        /// 错误历史msg
        /// </summary>
        private string _errorMsg;

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMsg
        {
            // Returns null when the raiser never assigned a message.
            get { return _errorMsg; }
            set { _errorMsg = value; }
        }
    }
}
