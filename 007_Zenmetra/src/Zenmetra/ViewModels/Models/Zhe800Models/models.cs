/*
 * Plain string holders: PageLinks keeps the first, last and next page links, and Invoice keeps an
 * invoice's type, content and receiver. Each lowercase property reads and writes its own private
 * backing field with no validation, so any of them may be null.
 */
namespace Zenmetra.ViewModels.Models.Zhe800Models
{
    public class PageLinks
    {
        private string currentValue;
        public string first
        {
            get { return currentValue; }
            set { currentValue = value; }
        }

        private string currentValue2;
        public string last
        {
            get { return currentValue2; }
            set { currentValue2 = value; }
        }
        
        private string currentValue3;
        public string next
        {
            get { return currentValue3; }
            set { currentValue3 = value; }
        }      
    }

    /// <summary>
    ///发票类
    /// </summary>
    public class Invoice
    {
        /// <summary>
        /// The numbered backing fields map in order to type, content and receiver; a rename must
        /// keep each getter and setter pointing at the same field.
        /// </summary>
        private string currentValue;

        /// <summary>
        /// 发票类型
        /// </summary>
        public string type
        {
            get { return currentValue; }
            set { currentValue = value; }
        }

        private string currentValue2;

        /// <summary>
        /// 发票信息
        /// </summary>
        public string content
        {
            get { return currentValue2; }
            set { currentValue2 = value; }
        }
     
        private string currentValue3;

        /// <summary>
        /// 发票抬头
        /// </summary>
        public string receiver
        {
            get { return currentValue3; }
            set { currentValue3 = value; }
        }
    }

}
