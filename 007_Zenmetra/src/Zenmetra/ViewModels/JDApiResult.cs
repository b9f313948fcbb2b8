/*
 * Extends ApiResult with a typed Data payload, so one object carries the result value, the error
 * flag and the message.
 */
namespace Zenmetra.ViewModels
{
    public class JDApiResult<T> : ApiResult
    {
        private T data;
        /// <summary>
        /// 数据
        /// </summary>
        public T Data
        {
            get
            {
                    return data;
            }
            set
            {
                    data = value;
            }                
        }
    }
}
