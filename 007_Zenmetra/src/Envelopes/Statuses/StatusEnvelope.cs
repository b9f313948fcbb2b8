/*
 * Models a status envelope: an integer level behind GetLevel/SetLevel plus Code and Time strings,
 * all stored as given.
 */
namespace Envelopes.Statuses
{
    internal class StatusEnvelope : EnvelopeBase
    {
        private int level;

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
