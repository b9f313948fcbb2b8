using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table SmsSignature.
    /// </summary>
    public class SmsSignatureInfo
    {
        public string Content { set; get; } = "";
        public string ExtendNo { set; get; } = "";
        public bool Review { set; get; }
        public int SignatureId { set; get; }
    }
}
