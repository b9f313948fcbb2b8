/*
 * Event data that wraps one CNPrinterResponse so a printer-list reply can be passed to event
 * handlers. The property is a plain field wrapper and may be null.
 */
using System;
using Zenmetra.Controller;
using Zenmetra.Controller.PrintController;

namespace Zenmetra.Controller.PrintController
{
    public class CNPrintersEventArgs:EventArgs
    {
        private CNPrinterResponse mCNPrinterResponse;
        public CNPrinterResponse CNPrinterResponse
        {
            get { return mCNPrinterResponse; }
            set { mCNPrinterResponse = value; }
        }
    }
}
