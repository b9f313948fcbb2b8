/*
 * Holds the sender's contact details: an address object, a mobile number, a name and a landline
 * number. Each property only stores and returns its backing field, so nothing here enforces that
 * mobile and landline are not both empty.
 */
namespace Zenmetra.ViewModels.Models
{
    public class Sender
    {
        /// <summary>
        /// 发件地址
        /// </summary>
        public Address address
        {
            get
            {
                return _address;
            }
            set
            {
                _address = value;
            }
        } private Address _address;
        /// <summary>
        /// 发件人手机号码
        /// </summary>
        public string mobile
        {
            get
            {
                return _mobile;
            }
            set
            {
                _mobile = value;
            }
        } private string _mobile;
        /// <summary>
        /// 发件人姓名
        /// </summary>
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        } private string _name;
        /// <summary>
        /// 发件人固定电话
        ///备注：发件人手机与固定电话不能都为空
        /// </summary>
        public string phone
        {
            get
            {
                return _phone;
            }
            set
            {
                // The landline is stored as given, so check it together with mobile before
                // sending, because either one alone may be empty.
                _phone = value;
            }
        } private string _phone;
    }
}
