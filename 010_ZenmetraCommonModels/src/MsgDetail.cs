/*
 * Holds one message row: an id, title, picture link, body text, link, two Int64 times and an Int32
 * enable value. Each property reads or writes its own field with no checks, so titles and links
 * may be null and the two times are not ordered against each other. The times are longs here,
 * while the notice classes use DateTime, so moving data between them would need a conversion.
 */
using System;

namespace Zenmetra.Common.Models
{
    /// <summary>
    /// T_Msg 消息表
    /// </summary>
    public class MsgDetail
    {
        private Int64 _msgid;
        private String _msgtitle;
        private String _msgpicurl;
        private String _msgcontent;
        private String _msglinkurl;
        private Int64 _inserttime;
        private Int64 _updatetime;
        /// <summary>
        /// An Int32 rather than a bool, so values other than 0 and 1 can be stored; nothing here
        /// limits them.
        /// </summary>
        private Int32 _isenable;

        public Int64 MsgId
        {
            set { _msgid = value; }
            get { return _msgid; }
        }
        /// <summary>
        /// 消息标题
        /// </summary>
        public String MsgTitle
        {
            get { return _msgtitle; }
            set { _msgtitle = value; }
        }
        /// <summary>
        /// 消息图片链接
        /// </summary>
        public String MsgPicUrl
        {
            get { return _msgpicurl; }
            set { _msgpicurl = value; }
        }
        /// <summary>
        /// 消息内容
        /// </summary>
        public String MsgContent
        {
            get { return _msgcontent; }
            set { _msgcontent = value; }
        }
        /// <summary>
        /// 消息链接Url
        /// </summary>
        public String MsgLinkUrl
        {
            get { return _msglinkurl; }
            set { _msglinkurl = value; }
        }
        /// <summary>
        /// 插入时间
        /// </summary>
        public Int64 InsertTime
        {
            set { _inserttime = value; }
            get { return _inserttime; }
        }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        public Int64 UpdateTime
        {
            set { _updatetime = value; }
            get { return _updatetime; }
        }
        /// <summary>
        /// 是否可用
        /// </summary>
        public Int32 IsEnable
        {
            set { _isenable = value; }
            get { return _isenable; }
        }
    }
}
