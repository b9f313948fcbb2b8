/*
 * Holds one template's id, name, file size, download count and creation, update, download and pay
 * times. Subscribers to PropertyChanged are kept in a single untyped delegate field: the event
 * accessors combine handlers into it and remove them from it, and OnPropertyChanged casts it back
 * and invokes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security;

namespace TemplateModels
{
    /// <summary>
    /// Record of one template's id, times, file size and download count. Only DownloadTime and
    /// DownloadTimes raise PropertyChanged; the other setters store their value silently.
    /// </summary>
    internal class TemplateRecord : INotifyPropertyChanged
    {
        public long GetId()
        {
            return id;
        }

        public void SetId(long value)
        {
            id = value;
        }

        public long GetFileSize()
        {
            return fileSize;
        }

        public void SetFileSize(long value)
        {
            fileSize = value;
        }

        private int downloadTimes;

        /// <summary>
        /// Holds the combined PropertyChanged delegate as an object. Null means there are no
        /// subscribers, because Delegate.Remove returns null once the last handler is removed.
        /// </summary>
        private object propertyChangedHandler;

        private long id;

        private long fileSize;

        private string templateName;

        private DateTime createTime;

        private DateTime updateTime;

        private DateTime? downloadTime;

        private DateTime? payTime;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Delegate.Combine returns the other argument when one is null, so the first
                // subscriber becomes the field's value directly.
                propertyChangedHandler = Delegate.Combine((Delegate)propertyChangedHandler, value);
            }

            remove
            {
                propertyChangedHandler = Delegate.Remove((Delegate)propertyChangedHandler, value);
            }
        }

        public string TemplateName
        {

            get
            {

                return templateName;
            }

            set
            {

                templateName = value;
            }
        }

        public DateTime CreateTime
        {

            get
            {

                return createTime;
            }

            set
            {

                createTime = value;
            }
        }

        public DateTime UpdateTime
        {

            get
            {

                return updateTime;
            }

            set
            {

                updateTime = value;
            }
        }

        public DateTime? DownloadTime
        {

            get
            {

                DateTime? result = downloadTime;

                return result;
            }

            set
            {

                // Unlike DownloadTimes, this setter does not compare values, so assigning the same
                // time again still raises a notification.
                downloadTime = value;
                OnPropertyChanged("DownloadTime");
            }
        }

        public int DownloadTimes
        {

            get
            {

                return downloadTimes;
            }

            set
            {

                // Equal values return early: assigning 5 over 5 neither stores nor notifies, so
                // only a real change raises DownloadTimes.
                bool result = (downloadTimes == value);

                if (result)
                    return;

                downloadTimes = value;

                OnPropertyChanged("DownloadTimes");
            }
        }

        public DateTime? PayTime
        {

            get
            {

                DateTime? result = payTime;

                return result;
            }

            set
            {

                payTime = value;
            }
        }

        /// <summary>
        /// Public, so callers can raise a notification for any property name. Handlers run
        /// synchronously on the calling thread, with this record as the sender.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {

            // With no subscribers the field is null and invoking it would throw, so the call is
            // skipped.
            bool noHandler = propertyChangedHandler == null;

            if (!noHandler)
            {

                (propertyChangedHandler as PropertyChangedEventHandler)(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public TemplateRecord()
        {
        }
    }
}
