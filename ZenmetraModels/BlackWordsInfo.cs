using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table BlackWords.
    /// </summary>
    public class BlackWordsInfo
    {
        public string BlackWord { set; get; } = "";
        public int ID { set; get; }
    }
}
