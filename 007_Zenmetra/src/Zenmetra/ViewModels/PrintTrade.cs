/*
 * Holds one row of trade data for printing: a row index, a bill number, the merchandise position,
 * name and attribute, two counts, a box and a message. Each property simply reads or writes its
 * backing field with no checks or derived values. Any relation between Count and AllCount, or
 * between these values and the MerchandiseAttribute fields with matching names, is left to the
 * code that fills the row.
 */
using System;

namespace Zenmetra.ViewModels
{
    public class PrintTrade
    {
        private int _index;

        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        private string _bn;

        public string BillNumber
        {
            get { return _bn; }
            set { _bn = value; }
        }

        private string _merchandisePos;

        public string MerchandisePos
        {
            get { return _merchandisePos; }
            set { _merchandisePos = value; }
        }

        private string _merchandiseName;

        public string MerchandiseName
        {
            get { return _merchandiseName; }
            set { _merchandiseName = value; }
        }

        private int _allCount;

        public int AllCount
        {
            get { return _allCount; }
            set { _allCount = value; }
        }

        private string _merchandiseAtt;

        public string MerchandiseAtt
        {
            get { return _merchandiseAtt; }
            set { _merchandiseAtt = value; }
        }

        private int _count;

        public int Count
        {
            get { return _count; }
            set { _count = value; }
        }

        private string _box;

        public string Box
        {
            get { return _box; }
            set { _box = value; }
        }

        private string _message;

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        /// <summary>
        /// Defaults give zero for the index and both counts and empty strings for all text, so an
        /// unfilled row has no null text.
        /// </summary>
        public PrintTrade()
        {
            _index=0;
            _bn = string.Empty;
            _merchandisePos=string.Empty;
            _merchandiseName=string.Empty;
            _allCount=0;
            _merchandiseAtt=string.Empty;
            _count=0;
            _box=string.Empty;
            _message=string.Empty;
        }


    }
}
