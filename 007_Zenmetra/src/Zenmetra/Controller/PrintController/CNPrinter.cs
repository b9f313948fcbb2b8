/*
 * Plain data holder for one printer entry, with unchecked name, status and type strings.
 */
using Newtonsoft.Json;
using Zenmetra.Controller;
namespace Zenmetra.Controller.PrintController
{
    public class CNPrinter
    {
        public string name { get; set; }
        public string status { get; set; }
        public string type { get; set; }
    }
}
