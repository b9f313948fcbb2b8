/*
 * Plain data holder for one row. It has three strings, DlyCorpName, BranchName and ShippAddress,
 * and four long counts: Quantity, AllocatedQuantity, PrintQuantity and CancelQuantity. The class
 * has no base class, so its setters raise no change notification, and a UI bound to an instance
 * won't refresh if a value changes after binding. The strings start as null and the counts as 0
 * until set.
 */
namespace Zenmetra.ViewModels.Models
{
    public class DzmdUseInfo
    {
        private string dlyCorpName;
        private string branchName;
        private string shippAddress;
        /// <summary>
        /// The counts accept any long, including negatives. No setter compares one count with
        /// another, so an AllocatedQuantity larger than Quantity is stored as is.
        /// </summary>
        private long quantity;
        private long allocatedQuantity;
        private long printQuantity;
        private long cancelQuantity;

        /// <summary>
        /// Setters assign directly with no trimming or validation, so null or empty names pass
        /// through unchanged.
        /// </summary>
        public string DlyCorpName
        {
            get
            {
                return dlyCorpName;
            }

            set
            {
                dlyCorpName = value;
            }

        }
        public string BranchName
        {
            get
            {
                return branchName;
            }

            set
            {
                branchName = value;
            }
        }
        public string ShippAddress
        {
            get
            {
                return shippAddress;
            }

            set
            {
                shippAddress = value;
            }
        }

        public long Quantity
        {
            get
            {
                return quantity;
            }

            set
            {
                quantity = value;
            }
        }

        public long AllocatedQuantity
        {
            get
            {
                return allocatedQuantity;
            }

            set
            {
                allocatedQuantity = value;
            }
        }

        public long PrintQuantity
        {
            get
            {
                return printQuantity;
            }

            set
            {
                printQuantity = value;
            }
        }

        public long CancelQuantity
        {
            get
            {
                return cancelQuantity;
            }

            set
            {
                cancelQuantity = value;
            }
        }
    }
}
