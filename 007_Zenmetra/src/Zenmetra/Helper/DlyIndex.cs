/*
 * Pairs a name string with an integer index through two read-write properties, with no validation
 * or derived state.
 */
using System;

namespace Zenmetra.Helper
{
    public class DlyIndex
    {
        #region member
        private string dlyName;
        private int index;
        #endregion

        #region construct
        /// <summary>
        /// Leaves dlyName null and index zero until the properties are assigned.
        /// </summary>
        public DlyIndex()
        {
        }
        #endregion

        #region property
        public string DlyName
        {
            get { return dlyName; }
            set { dlyName = value; }
        }
        public int Index
        {
            get { return index; }
            set { index = value; }
        }
        #endregion


    }
}
