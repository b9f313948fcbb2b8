/*
 * Two mutable settings holders, one for trade reminders and one for print records, each pairing an
 * on/off flag with a count; the trade one adds TimeTick.
 */
namespace Zenmetra.ViewModels.Models
{
    public class SetTradeRemindModel
    {
        private int timeTick;
        /// <summary>
        /// 监测频率
        /// </summary>
        public int TimeTick
        {
            get { return timeTick; }
            // Setters store values as given with no range check, so zero or negative TimeTick and
            // Count values are kept unchanged.
            set { timeTick = value; }
        }

        private bool isOpen;
        public bool IsOpen
        {
            get { return isOpen; }
            set
            {
                isOpen = value;
            }
        }

        private int count;
        public int Count
        {
            get { return count; }
            set { count = value; }
        }
    }

    public class SetPrintRecordsModel
    {

        private int count;

        public int Count
        {
            get { return count;}
            set { count=value;}
        }

        private bool isOpen;
        public bool IsOpen
        {
            get { return isOpen; }
            set
            {
                isOpen = value;
            }
        }
    }
}
