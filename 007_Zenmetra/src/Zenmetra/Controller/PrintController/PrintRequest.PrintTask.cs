/*
 * Top-level print request made of cmd, requestID and version strings plus one nested Tasks object.
 */
using Newtonsoft.Json;
using System.Web;
using Zenmetra.Controller;
namespace Zenmetra.Controller.PrintController
{
    public class PrintRequest //打印请求类
    {
        private Tasks mTask;
        public string cmd { get; set; }
        public string requestID { get; set; }
        public string version { get; set; }


        public Tasks task
        {
            // Creates an empty Tasks on first read, so callers can fill task fields without a null
            // check. Setting null only defers a fresh instance to the next read.
            get
            {
                if (mTask == null)
                {
                    mTask = new Tasks();
                }
                return mTask;
            }
            set
            {
                mTask = value;
            }
        }
    }
}
