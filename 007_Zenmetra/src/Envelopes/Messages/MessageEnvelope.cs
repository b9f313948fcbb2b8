/*
 * Holds one message's routing data on top of the inherited header and payload. Sender, receiver,
 * subject, weight and priority sit behind get/set method pairs, while Code, Tid and Time are plain
 * auto-properties that callers fill in directly.
 */
namespace Envelopes.Messages
{
    internal class MessageEnvelope : EnvelopeBase
    {
        private string sender;
        private string receiver;
        private string subject;
        /// <summary>
        /// Single-precision float, so fractional weights are kept with limited precision.
        /// </summary>
        private float weight;
        private int priority;

        public string GetSender()
        {
            return sender;
        }

        public void SetSender(string value)
        {
            sender = value;
        }

        public string GetReceiver()
        {
            return receiver;
        }

        public void SetReceiver(string value)
        {
            receiver = value;
        }

        public string Code
        {
            get;
            set;
        }
        public string Tid
        {
            get;
            set;
        }

        /// <summary>
        /// Callers can read from_type, but only this class can assign it.
        /// </summary>
        public string from_type
        {
            get;
            private set;
        }

        public string GetSubject()
        {
            return subject;
        }

        /// <summary>
        /// Private, so outside code can only read the subject through GetSubject.
        /// </summary>
        private void SetSubject(string value)
        {
            subject = value;
        }

        public float GetWeight()
        {
            return weight;
        }

        public void SetWeight(float value)
        {
            weight = value;
        }

        public int GetPriority()
        {
            return priority;
        }

        /// <summary>
        /// Any int is accepted, and no range or ordering is enforced on priority.
        /// </summary>
        public void SetPriority(int value)
        {
            priority = value;
        }

        public string Time
        {
            get;
            set;
        }
    }
}
