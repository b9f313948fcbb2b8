/*
 * Reply to a set-printer request that adds only a status string.
 */
using Newtonsoft.Json;
using System.Web;
using Zenmetra.Controller;

namespace Zenmetra.Controller.PrintController
{
    public class SetPrinterResponse : Response
    {
        public string status { get; set; }
    }
}
