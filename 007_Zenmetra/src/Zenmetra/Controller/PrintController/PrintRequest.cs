/*
 * Plain data classes for print commands. Request carries the command, request ID and version
 * shared by its two subclasses. One subclass adds a list of document IDs and the other adds
 * printer settings with offsets, margin mode and a custom paper size. Address and Recipient
 * describe a recipient and their address.
 */
using System.Collections.Generic;

namespace Zenmetra.Controller.PrintController
{
    public class Request
    {
        public string cmd { get; set; }
        public string requestID { get; set; }
        public string version { get; set; }
    }

    public class DocumentStatusRequest : Request
    {
        public List<string> documentIDs { get; set; }// 操作的多个目标对象id
    }

    public class paperSize
    {
        public int width { get; set; } // 纸张宽度(mm)
        public int height { get; set; } // 纸张高度(mm)
    }

    public class PrinterSet
    {
        public string name { get; set; } //信道名称，目前不用
        public bool needTopLogo { get; set; } //物流单顶部是否打印菜鸟Logo
        public bool needBottomLogo { get; set; } //物流单底部是否打印菜鸟Logo
        public float horizontalOffset { get; set; } //水平偏移量（x+ 正值偏右，x- 负值偏左）
        public float verticalOffset { get; set; } // 垂直偏移量 （y+ 正值偏下，y- 负值偏上）
        public bool forceNoPageMargins { get; set; } //true为无边距模式，false为有边距
        public paperSize paperSize { get; set; } // 纸张自定义设置属性
    }
    /// <summary>
    /// Wraps one PrinterSet alongside the inherited command fields.
    /// </summary>
    public class PrinterRequest : Request
    {
        public PrinterSet printer { get; set; }
    }

    public class Address
    {
        public string city { get; set; }        //城市
        public string detail { get; set; }      //街道
        public string district { get; set; }    //地区
        public string province { get; set; }    //省
        public string town { get; set; }        //城镇
       

    }
    public class Recipient
    {
        private Address _address;
        /// <summary>
        /// Reading address never yields null. The first read of an unset value creates an empty
        /// Address and keeps it, so callers can assign address.city directly. Setting null makes
        /// the next read create a fresh empty one.
        /// </summary>
        public Address address //地址
        {
            get
            {
                if (_address == null)
                    _address = new Address();
                return _address;
            }
            set { _address = value; }
        }
        public string mobile { get; set; }//手机号码，手机和座机必须有其中一个
        public string name { get; set; } //收件人名称
        public string phone { get; set; }//座机，手机和座机必须有其中一个
       
    }
}
