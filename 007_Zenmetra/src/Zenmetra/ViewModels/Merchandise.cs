/*
 * Holds one merchandise entry as a title, a count and a list of MerchandiseAttribute records. Each
 * is exposed through a plain get/set property with no checks.
 */
using System.Collections.Generic;

namespace Zenmetra.ViewModels
{
    public class Merchandise
    {

        private string _title;

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        private int _count;

        /// <summary>
        /// 数量
        /// </summary>
        public int Count
        {
            get { return _count; }
            set { _count = value; }
        }

        private List<MerchandiseAttribute> _attributeList;

        public List<MerchandiseAttribute> AttributeList
        {
            get { return _attributeList; }
            set { _attributeList = value; }
        }

        public Merchandise()
        {
            this._title = string.Empty;
            this._count = 0;
            // The list starts null rather than empty, so it must be assigned before items are
            // added or it is enumerated.
            this._attributeList = null;
        }

    }
}
