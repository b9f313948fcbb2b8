namespace Zenmetra.ViewModels.Models
{
    /// <summary>
    /// Holds reminder settings as given, with no range checks, so a zero or negative TimeTick or
    /// Count is accepted.
    /// </summary>
    public class SetTradeRemindModel
    {
        private int currentValue;
        /// <summary>
        /// 监测频率
        /// </summary>
        public int TimeTick
        {
            get { return currentValue; }
            set { currentValue = value; }
        }

        private bool currentValue2;
        public bool IsOpen
        {
            get { return currentValue2; }
            set
            {
                currentValue2 = value;
            }
        }

        private int currentValue3;
        public int Count
        {
            get { return currentValue3; }
            set { currentValue3 = value; }
        }
    }

    /// <summary>
    /// Print-record settings with no validation. Defaults are zero and false.
    /// </summary>
    public class SetPrintRecordsModel
    {

        private int currentValue;

        public int Count
        {
            get { return currentValue;}
            set { currentValue=value;}
        }

        private bool currentValue2;
        public bool IsOpen
        {
            get { return currentValue2; }
            set
            {
                currentValue2 = value;
            }
        }
    }
}
