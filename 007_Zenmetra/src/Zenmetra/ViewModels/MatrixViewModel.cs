/*
 * Property-only classes that hold the fields of service responses: a status flag, a message, a
 * message id, a payload string and, for binding, a nested info object. They have no logic of their
 * own. The status fields are strings rather than numbers or booleans, so they are compared as
 * text.
 */
namespace Zenmetra.ViewModels
{
    public class MatrixShipResult
    {
        public string Response { get; set; }   //响应状态，0：成功/失败，1：表示成功  
        public string msg_id { get; set; }   //请求的消息id； 出错时对应的消息ID，成功调用时不返回  
        public string err_msg { get; set; }   //请求出错时的消息描述；成功调用时不返回 
        public string Data { get; set; }   //出参数据对象，JSON格式  
        public string Reply { get; set; }   //当前业务服务返回状态  
    }
    /// <summary>
    /// Info is null unless it is set, so check it before reading Node_id, Cert_id or Token.
    /// </summary>
    public class FXBindResult
    {
        public string Result { get; set; }  //0：成功/失败，1：表示成功  
        public string Msg { get; set; }    //状态信息 
        public int Shopex_time { get; set; }    //时间
        public FXBindInfo Info { get; set; }  //绑定信息（分销分仓模式下返回，其他情况不返回）  
    }
    public class FXBindInfo
    {
        public long Node_id { get; set; }
        public long Cert_id { get; set; }
        /// <summary>
        /// 绑定验证码
        /// </summary>
        public string Token { get; set; }
    }
    /// <summary>
    /// Here the status flag is named Res. The other classes call it Response or Result.
    /// </summary>
    public class MatrixAPIBindRoot
    {
        /// <summary>
        /// 响应状态，0：成功/失败，1：表示成功  
        /// </summary>
        public string Res { get; set; }
        /// <summary>
        /// 状态信息
        /// </summary>
        public string Msg { get; set; }
        /// <summary>
        /// 请求的消息id(出错时对应的消息ID，成功调用时不返回)
        /// </summary>
        public string Msg_id { get; set; }
    }
}
