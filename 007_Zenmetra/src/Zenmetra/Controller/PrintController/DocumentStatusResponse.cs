/*
 * Status reply for printed documents. Each PrintStatu carries one document's ID, status, message
 * and printer. DocumentStatusResponse adds a taskStatus string and a list of these entries to the
 * base Response fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Web;
using Zenmetra.Controller;

namespace Zenmetra.Controller.PrintController
{
    public class PrintStatu
    {
        public string documentID { get; set; }
        public string status { get; set; }
        public string msg { get; set; }
        public string printer { get; set; }
    }
    public class DocumentStatusResponse : Response
    {
        //添加taskStatus字段

        private List<PrintStatu> mPrintStatus;

        public string taskStatus { get; set; }

        /// <summary>
        /// Unlike the lists in Tasks, this getter has no lazy creation, so it returns null until a
        /// list is assigned.
        /// </summary>
        public List<PrintStatu> printStatus
        {
            get { return mPrintStatus; }
            set { mPrintStatus = value; }
        }
    }
}
