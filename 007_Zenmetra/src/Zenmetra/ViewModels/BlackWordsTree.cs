using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// Character trie of banned words. The root's Key is never matched; searches only follow its
    /// NextNode.
    /// </summary>
    public class BlackWordsTree
    {
        private BlackWordsNode root;
        /// <summary>
        /// 加入敏感字,如: BlackWordsTree.AddBlackWord("fuck");
        /// </summary>
        /// <param name="word">message</param>
        public void AddBlackWord(string word)
        {
            AddNode(root, word, 0);
        }
        private void AddNode(BlackWordsNode node, string work, int index)
        {
            // An empty word returns here at once and adds nothing. A null word throws on Length.
            if (work.Length == index)
            {
                return;
            }
            char key = work[index];
            BlackWordsNode childnode;
            if (!node.NextNode.ContainsKey(key))
            {
                childnode = new BlackWordsNode(key);
            }
            else
            {
                childnode = node.NextNode[key];
            }
            // The last character's node stores the whole word. Re-adding the same word reuses the
            // existing nodes and rewrites the same value.
            if (work.Length - 1 == index)
            {
                childnode.Word = work;
            }
            if (!node.NextNode.ContainsKey(key))
            {
                node.NextNode.Add(key, childnode);
            }
            if (work.Length - 1 != index)
            {
                AddNode(node.NextNode[key], work, index + 1);
            }
        }

        /// <summary>
        /// 脏字检索搜索 , 如: BlackWordsTree.SearchBlackWords("fuckyou");
        /// </summary>
        /// <param name="content">message</param>
        /// <returns>回返一个 List</returns>
        public List<string> SearchBlackWords(string content)
        {
            List<string> result = new List<string>();
            char[] charlist = content.ToCharArray();
            BlackWordsNode tempnode = root;
            // Matching starts again from the root at every position of the text, so overlapping
            // words are all found. Example: with words "ab" and "abc", the text "xabc" reports "ab"
            // and then "abc".
            for (int i = 0; i < charlist.Length; i++)
            {
                tempnode = root;
                for (int j = i; j < charlist.Length && tempnode.NextNode.ContainsKey(charlist[j]); j++)
                {
                    tempnode = tempnode.NextNode[charlist[j]];

                    if (tempnode.IsWord)
                    {
                        // Each word is reported once, in the order it is first found.
                        if (!result.Contains(tempnode.Word))
                        {
                            result.Add(tempnode.Word);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public BlackWordsTree()
        {
            root = new BlackWordsNode(' ');
        }


    }
}
