/*
 * Holds a name-to-value map of API session parameters and exposes typed accessors whose key names
 * come from resource lookups. Values go in through AddParameter or AddParameters and come out
 * through the indexer, which returns null for names that are absent. The two numeric IDs parse
 * their text and fall back to 0.
 */
using System;
using System.Collections.Generic;
namespace Zenmetra.ViewModels
{
    using Models;
    [Serializable]
    public class TBApiContext
    {

        /// <summary>
        /// Uses the default case-sensitive comparer, and each name may be stored only once.
        /// </summary>
        private IDictionary<string, string> parameters = new Dictionary<string, string>();
        public string AppKey { get { string value = this[Resources2.ResourceLookup.GetString2(320780)]; return value; } }
        public string SessionKey { get { string value = this[Resources2.ResourceLookup.GetString2(320804)]; return value; } }
        public string Signature { get { string value = this[Resources2.ResourceLookup.GetString2(320830)]; return value; } }
        public string RefreshToken { get { string value = this[Resources2.ResourceLookup.GetString2(320850)]; return value; } }
        public Int64 UserId
        {
            get
            {
                Int64 userId = 0L;
                string text = this[Resources2.ResourceLookup.GetString2(320880)];
                // Missing or empty text skips parsing. Non-numeric text also gives 0, because
                // TryParse writes 0 on failure: "42" gives 42, but "12x" gives 0.
                if (!string.IsNullOrEmpty(text))
                {
                    Int64.TryParse(text, out userId);
                }
                return userId;
            }
        }
        public string UserNick { get { string value = this[Resources2.ResourceLookup.GetString2(320904)]; return value; } }
        public Int64 SubUserId
        {
            get
            {
                Int64 subUserId = 0L;
                // Follows the same rule as UserId, so missing, empty or unparsable text yields 0.
                string text = this[Resources2.ResourceLookup.GetString2(320932)];
                if (!string.IsNullOrEmpty(text))
                {
                    Int64.TryParse(text, out subUserId);
                }
                return subUserId;
            }
        }
        public string SubUserNick { get { string value = this[Resources2.ResourceLookup.GetString2(320972)]; return value; } }

        /// <summary>
        /// Read-only; an absent name returns null instead of throwing KeyNotFoundException.
        /// </summary>
        public string this[string name]
        {
            get
            {
                string value;
                parameters.TryGetValue(name, out value);
                return value;
            }
        }
        internal void AddParameter(string name, string value)
        {
            // Dictionary.Add throws ArgumentException for a name already present, so adding the
            // same name a second time fails rather than overwriting the value.
            parameters.Add(name, value);
        }
        internal void AddParameters(IDictionary<string, string> values)
        {
            // Null or empty input does nothing. A duplicate key partway through throws after the
            // earlier pairs have already been added.
            if (values != null && values.Count > 0)
            {
                foreach (KeyValuePair<string, string> pair in values)
                {
                    AddParameter(pair.Key, pair.Value);
                }
            }
        }
    }
}
