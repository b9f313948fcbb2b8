/*
 * Carries a reply's title, body and integer level alongside the inherited header and payload, with
 * Code and Time held as auto-properties; every setter stores its value as given, with no checks.
 */
namespace Envelopes.Replies
{
    internal class ReplyEnvelope : EnvelopeBase
    {
        private string title;
        private string body;
        /// <summary>
        /// No range is enforced on the level; any int is accepted.
        /// </summary>
        private int level;

        public string GetTitle()
        {
            return title;
        }

        public void SetTitle(string value)
        {
            title = value;
        }

        public string GetBody()
        {
            return body;
        }

        public void SetBody(string value)
        {
            body = value;
        }

        public string Code
        {
            get;
            set;
        }
        public string Time
        {
            get;
            set;
        }

        public int GetLevel()
        {
            return level;
        }

        public void SetLevel(int value)
        {
            level = value;
        }
    }
}
