/*
 * Defines a serializable user row with contact, login, network, message-template and status
 * fields, and a four-member enum. Every property only reads or writes its private field. Nothing
 * checks Status against the values listed in its comment, so any Int32 is stored. ReceivingUser is
 * the only field with a start value other than its type default.
 */
using System;

namespace Zenmetra.Common.Models
{
    /// <summary>
    /// 用户表
    /// </summary>
    [Serializable]
    public class HQUsers
    {
        /// <summary>
        /// Because the class is [Serializable], these private field names and types make up its
        /// binary serialized shape; renaming or retyping one breaks reading data written earlier.
        /// </summary>
        private Int32 _userid;
        private String _shopnick;
        private String _mobile;
        private Int64 _passportid;
        private String _passportpwd;
        private Int64 _lic;
        private String _ipaddress;
        private String _hostname;
        private String _servicecontent;
        private String _smstemplate;
        private Int32 _status;
        /// <summary>
        /// Reads as DateTime.MinValue until set.
        /// </summary>
        private DateTime _updatetime;
        /// <summary>
        /// Starts as "seller", so a new instance that never sets ReceivingUser still reports that
        /// value rather than null.
        /// </summary>
        private String _receivinguser = "seller";

        /// <summary>
        /// An empty constructor. Every field except _receivinguser keeps its type default, so
        /// UserId and PassportId start at 0 and the strings start as null.
        /// </summary>
        public HQUsers()
        {
        }

        /// <summary>
        /// 用户Id
        /// </summary>
        public Int32 UserId
        {
            set { _userid = value; }
            get { return _userid; }
        }
        /// <summary>
        /// 店铺名称
        /// </summary>
        public String ShopNick
        {
            set { _shopnick = value; }
            get { return _shopnick; }
        }
        /// <summary>
        /// 手机
        /// </summary>
        public String Mobile
        {
            set { _mobile = value; }
            get { return _mobile; }
        }
        /// <summary>
        /// 会员Id
        /// </summary>
        public Int64 PassportId
        {
            set { _passportid = value; }
            get { return _passportid; }
        }
        /// <summary>
        /// 会员密码
        /// </summary>
        public String PassportPwd
        {
            set { _passportpwd = value; }
            get { return _passportpwd; }
        }
        /// <summary>
        /// LIC
        /// </summary>
        public Int64 Lic
        {
            set { _lic = value; }
            get { return _lic; }
        }
        /// <summary>
        /// IP地址
        /// </summary>
        public String IPAddress
        {
            set { _ipaddress = value; }
            get { return _ipaddress; }
        }
        /// <summary>
        /// 服务器主机名
        /// </summary>
        public String HostName
        {
            set { _hostname = value; }
            get { return _hostname; }
        }
        /// <summary>
        /// 服务内容
        /// </summary>
        public String ServiceContent
        {
            set { _servicecontent = value; }
            get { return _servicecontent; }
        }
        /// <summary>
        /// 短消息模板
        /// </summary>
        public String SMSTemplate
        {
            set { _smstemplate = value; }
            get { return _smstemplate; }
        }
        /// <summary>
        /// 发送状态 0隐藏 1启用 2停用
        /// </summary>
        public Int32 Status
        {
            set { _status = value; }
            get { return _status; }
        }
        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime UpdateTime
        {
            set { _updatetime = value; }
            get { return _updatetime; }
        }

        public string ReceivingUser
        {
            set { _receivinguser = value; }
            get { return _receivinguser; }
        }
    }
    /// <summary>
    /// Members are numbered explicitly from 0 to 3, so stored integers map by number. Renaming a
    /// member is harmless, but changing a number remaps existing values, and a cast from 4 yields a
    /// value with no name.
    /// </summary>
    public enum HQSMSType
    {
        WeiZhi = 0,
        WenTi = 1,
        QianShou = 2,
        LanShou = 3,
    }
}
