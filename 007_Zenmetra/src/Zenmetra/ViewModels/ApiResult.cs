/*
 * Carries an error flag and a message as the common result shape. The parameterless constructor
 * means no error and an empty message.
 */
using System.Reflection.Emit;
using Zenmetra.Utility;

namespace Zenmetra.ViewModels
{
    public class ApiResult
    {
        /// <summary>
        /// Chains to the two-argument constructor so a default result has IsError false and ErrMsg
        /// empty rather than null.
        /// </summary>
        public ApiResult() : this(false, string.Empty)
        {

        }
        public ApiResult(bool isError, string errMsg)
        {
            this.IsError = isError;
            this.ErrMsg = errMsg;
        }

        private bool isErrorValue;
        /// <summary>
        /// 是否错误
        /// </summary>
        public bool IsError
        {
            get
            {
                    return isErrorValue;
            }
            set
            {
                    isErrorValue = value;
            }                
        }

        private string errMsgValue;
        /// <summary>
        /// 描述信息
        /// </summary>
        public string ErrMsg
        {
            get
            {
                    return errMsgValue;
            }
            set
            {
                    errMsgValue = value;
            }                
        }
    }
}
