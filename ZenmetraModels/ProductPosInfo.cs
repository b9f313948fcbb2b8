using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table ProductPos.
    /// </summary>
    public class ProductPosInfo : Selectable
    {
        public string BN { set; get; } = "";
        public string Pos { set; get; } = "";
        public int Pos_ID { set; get; }
        public int Index { set; get; }
    }
}
