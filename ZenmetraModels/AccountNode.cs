namespace Zenmetra.Models
{
    /// <summary>
    /// The signed-in account's node, kept as JSON in the program's settings (SyncSession reads it).
    /// </summary>
    public class AccountNode
    {
        public long Eid { set; get; }
        public long FromNodeId { set; get; }
        public long LicenseId { set; get; }
    }
}
