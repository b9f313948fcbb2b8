/*
 * Reply to a print request that adds task ID, status and preview URL strings to the base Response
 * fields.
 */
using Newtonsoft.Json;
using System.Web;
using System.Drawing.Printing;
using System.Printing;
using Zenmetra.Controller;

namespace Zenmetra.Controller.PrintController
{
    public class PrintResponse : Response
    {
        public string TaskID { get; set; }
        public string Status { get; set; }
        public string PreviewURL { get; set; }
	}
}
