/*
 * Wraps a single TraceId string, null until set, with no format check.
 */
namespace Zenmetra.Common.Models
{
    public class TraceInfo
    {
        private string _traceid;

        public string TraceId
        {
            get { return _traceid; }
            set { _traceid = value; }
        }

    }
}
