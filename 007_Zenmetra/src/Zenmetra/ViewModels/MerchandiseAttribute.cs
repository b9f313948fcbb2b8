/*
 * Holds the details of one merchandise attribute line: the attribute text and its count, plus box,
 * buyer, message, seller memo, bill and position strings. Every property is a bare get/set over
 * its own field, with no validation, and the constructor sets each string to empty and the count
 * to zero.
 */
namespace Zenmetra.ViewModels
{
    public class MerchandiseAttribute
    {

        private string _attr;

        public string MerchandiseAtt
        {
            get { return _attr; }
            set { _attr = value; }
        }

        private int _attrCount;

        public int AttCount
        {
            get { return _attrCount; }
            set { _attrCount = value; }
        }

        private string _boxNumber;

        public string BoxNum
        {
            get { return _boxNumber; }
            set { _boxNumber = value; }
        }

        private string _buyerID;

        public string BuyerID
        {
            get { return _buyerID; }
            set { _buyerID = value; }
        }

        private string _message;

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        private string _sellerMemo;

        public string SellerMemo
        {
            get { return _sellerMemo; }
            set { _sellerMemo = value; }
        }

        private string _bn;

        public string BillNumber
        {
            get { return _bn; }
            set { _bn = value; }
        }

        private string _position;

        public string Position
        {
            get { return _position; }
            set { _position = value; }
        }

        /// <summary>
        /// Giving every string an empty default means a newly built instance has no null text
        /// fields, though any setter can still store null.
        /// </summary>
        public MerchandiseAttribute()
        {
            this._attr = string.Empty;
            this._bn = string.Empty;
            this._attrCount = 0;
            this._boxNumber = string.Empty;
            this._buyerID = string.Empty;
            this._message = string.Empty;
            this._position = string.Empty; ;
            this._sellerMemo = string.Empty;
        }



    }
}
