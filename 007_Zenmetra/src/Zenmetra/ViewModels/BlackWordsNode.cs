/*
 * Node of a character trie: each node holds its own character, a dictionary of children keyed by
 * the next character, and the complete word when a stored word ends here.
 */
using System.Collections.Generic;

namespace Zenmetra.ViewModels
{
    public class BlackWordsNode
    {
        private Dictionary<char, BlackWordsNode> _nextNode;
        private char _key;
        private string _word;
        public BlackWordsNode(char key)
        {
            _nextNode = new Dictionary<char, BlackWordsNode>();
            Key = key;
        }

        public char Key
        {
            get { return _key; }
            set { _key = value; }
        }

        public Dictionary<char, BlackWordsNode> NextNode
        {
            get { return _nextNode; }
            set { _nextNode = value; }
        }

        public string Word
        {
            get { return _word; }
            set { _word = value; }
        }
   
        /// <summary>
        /// A node ends a stored word only when Word is set; nodes partway along a longer word keep
        /// it null.
        /// </summary>
        public bool IsWord
        {
            get { return Word != null; }
        }


    }
}
