/*
 * Holds one print job's details for data binding, where only PrintStatus and Status raise
 * PropertyChanged when set, so a bound view refreshes for those two but not for TradeNo, PrintInfo
 * or TradeNoInfo.
 */
using System;
using System.ComponentModel;

namespace Zenmetra.ViewModels
{
    public class PrintMessage:INotifyPropertyChanged
    {
        private String _printStatus;

        public String TradeNo { get; set; }

        public String PrintInfo { get; set; }

        public String TradeNoInfo { get; set; }

        public String PrintStatus
        {
            get { return _printStatus; }
            set
            {
                _printStatus = value;
                // The event fires on every set, even when the new value equals the old one, since
                // no comparison is made.
                OnPropertyChanged("PrintStatus");
            }
        }

        private String _Status;

        public String Status
        {
            get { return _Status; }
            set 
            {
                _Status = value;
                OnPropertyChanged("Status");
            }
        }
        
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(String prpeytyName) 
        {
            // The null check skips raising when nothing is subscribed; the name passed must match
            // the property name exactly for bindings to react.
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prpeytyName));
            }
        }
    }
}
