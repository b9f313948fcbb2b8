/*
 * Holds a list of MatrixOrder items behind one property, order, so the whole set can be passed
 * around as a single object.
 */
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json;
namespace Zenmetra.ViewModels.Models
{
    public class MatrixOrders
    {
        /// <summary>
        /// Stays null until order is assigned, so readers get null rather than an empty list.
        /// </summary>
        private System.Collections.Generic.List<MatrixOrder> _order;

        public System.Collections.Generic.List<MatrixOrder> order
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return this._order;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _order = value;
            }
        }
    }
}
