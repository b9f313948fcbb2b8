/*
 * Holds a response that has code and status strings, where data is a nested object with goods,
 * product and service end time fields.
 */
using System;
using System.Web;

namespace Zenmetra.ViewModels.Models
{
   public  class MatrixBeOverdueModel
    {
        public string code { get; set; }
        public MatrixBeOverdueData data { get; set; }
        public string status { get; set; }
    }

    /// <summary>
    /// Has the same code and status fields, but data is a plain string instead of an object.
    /// </summary>
    public class MatrixBeOverdueErrorModel
    {
        public string code { get; set; }
        public string data { get; set; }
        public string status { get; set; }
    }
    public class MatrixBeOverdueData
    {
        public string goods_code { get; set; }
        public string product_code { get; set; }
        public string service_end_time { get; set; }
        /// <summary>
        /// A DateTime that sits beside the string service_end_time.
        /// </summary>
        public DateTime beOverdueDate { get; set; }
    }
}
