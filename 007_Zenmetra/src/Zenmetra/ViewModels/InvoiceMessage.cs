/*
 * Holds one invoicing record's display data as a bindable object. Setting InvoiceType, BuyName,
 * Status or Memo raises PropertyChanged, so a bound view refreshes those values. SerialNo,
 * TradeNo, FontForeground and IsSuccess are plain storage and notify nothing.
 */
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Utility;
using DevExpress.Xpf.Core; 
using System.ComponentModel;
using Zenmetra.Models;
using DevExpress.Xpf.Grid;
using Zenmetra.Views;
namespace Zenmetra.ViewModels
{
    public class InvoiceMessage : INotifyPropertyChanged
    {
        #region Private Variable

        string _status;

        string _memo;

        string _fontForeground;

        string _invoiceType;

        string _buyName;



        #endregion

        /// <summary>
        /// Auto-properties raise no change event, so give these values before the object is bound.
        /// </summary>
        public string SerialNo { get; set; }
        public string TradeNo { get; set; }

        public string InvoiceType
        {
            get { return _invoiceType; }
            set { _invoiceType = value; OnPropertyChanged("InvoiceType"); }
        }


        public string BuyName
        {
            get { return _buyName; }
            set { _buyName = value; OnPropertyChanged("BuyName"); }
        }


        /// <summary>
        /// 开票状态（开票中|开票结果|开票失败）
        /// </summary>
        public string Status
        {
            get { return _status; }
            set { _status = value; OnPropertyChanged("Status"); }
        }
        /// <summary>
        /// 字体颜色
        /// </summary>
        public string FontForeground
        {
            get { return _fontForeground; }
            // This setter raises no PropertyChanged, so bindings are not told when the colour
            // changes after display.
            set { _fontForeground = value; }
        }
        /// <summary>
        /// 开票说明
        /// </summary>
        public string Memo
        {
            get { return _memo; }
            set { _memo = value; OnPropertyChanged("Memo"); }
        }



        bool isSuccess;
        /// <summary>
        /// 是否开票成功
        /// </summary>
        public bool IsSuccess { get { return isSuccess; } set { isSuccess = value; } }

        /// <summary>   
        /// 当值改变时引起的事件   
        /// </summary>   
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>   
        /// 按名称引发值改变事件   
        /// </summary>   
        /// <param name="prpeytyName">属性名称</param>   
        public void OnPropertyChanged(string prpeytyName)
        {
            // With no subscriber the event is null, and the call does nothing.
            if (PropertyChanged != null)
            {
                this.PropertyChanged(
                    this, new PropertyChangedEventArgs(prpeytyName));
            }
        }
    }

    

}
