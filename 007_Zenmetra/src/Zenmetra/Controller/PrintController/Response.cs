/*
 * Holds the cmd, requestID and msg fields that the other reply classes here derive from.
 */
using Newtonsoft.Json;
using Zenmetra.Controller;

namespace Zenmetra.Controller.PrintController
{
    public class Response
    {
        public string cmd { get; set; }
        public string requestID { get; set; }
        public string msg { get; set; }
	}
}
