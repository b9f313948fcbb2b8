/*
 * Plain data holder with settable string properties, except msg_id, which is typed as object so it
 * can hold any value.
 */
namespace Zenmetra.ViewModels
{
    /// <summary>
    /// Rootobject
    /// </summary>
    public class Rootobject
    {
        public Rootobject()
        {

        }
      
        public string res { get; set; }
        public object msg_id { get; set; }
        public string rsp { get; set; }
        public string err_msg { get; set; }
        public string data { get; set; }


    }
}
