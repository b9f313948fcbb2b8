/*
 * Printer-list reply that adds a printers list to the inherited cmd, requestID and msg fields. The
 * list stays null until it is assigned.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Zenmetra.Controller;
namespace Zenmetra.Controller.PrintController
{
    public class CNPrinterResponse : Response
    {
        private List<CNPrinter> mCNPrinters;
        public List<CNPrinter> printers
        {
            get { return mCNPrinters; }
            set { mCNPrinters = value; }
        }
    }
}
