/*
 * Wraps a list of order records in one property, which stays null until it is assigned.
 */
namespace Zenmetra.ViewModels.Models
{
    using System.Collections.Generic;

    public class FXWOrders
    {
        private List<FXWOrder> orders;

        public List<FXWOrder> order {
            get {
                return orders;
            }
            set {
                orders = value;
            }
        }
    }
}
