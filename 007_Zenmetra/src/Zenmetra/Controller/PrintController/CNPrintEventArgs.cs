/*
 * Event data that pairs a PrintResponse with the TradeInfo it belongs to. Both are plain get/set
 * properties with no checks, so either may be null when a handler reads it.
 */
using System;
using Zenmetra.Models;
using Zenmetra.Controller;

namespace Zenmetra.Controller.PrintController
{
    public class CNPrintEventArgs : EventArgs
    {
        private PrintResponse mPrintResponse;
        private TradeInfo CurPrinTradeInfo;

        public PrintResponse PrintResponse
        {
            get { return mPrintResponse; }
            set { mPrintResponse = value; }
        }

        public TradeInfo CurrentPrinTradeInfo
        {
            get { return CurPrinTradeInfo; }
            set { CurPrinTradeInfo = value; }
        }
    }
}
