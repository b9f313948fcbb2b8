/*
 * Groups a status, code and message string with one Data payload.
 */
namespace Zenmetra.Services.YL
{
    public class Result
    {
        public string status { get; set; }
        public Data data { get; set; }
        public string msg { get; set; }
        public string code { get; set; }
    }
}
