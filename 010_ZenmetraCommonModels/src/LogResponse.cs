/*
 * A result/errMsg response whose IsError is true unless result equals "success", ignoring case. A
 * subclass adds a float risk.
 */
namespace Zenmetra.Common.Models
{
    public class AliLogResponse
    {
        public string result { get; set; }
        public string errMsg { get; set; }
        public bool IsError
        {
            // Equals is called on the literal, so a null result does not throw and counts as an
            // error: "SUCCESS" gives false, while null or "fail" gives true.
            get { return !"success".Equals(result, System.StringComparison.OrdinalIgnoreCase); }
        }
    }

    public class AliComputeRiskResponse : AliLogResponse
    {
        /// <summary>
        /// Reads 0 when unset, so check IsError before relying on this value.
        /// </summary>
        public float risk { get; set; }
    }
}
