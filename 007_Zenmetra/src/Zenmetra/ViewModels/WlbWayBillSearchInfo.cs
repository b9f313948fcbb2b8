/*
 * Data holder with one settable cp_code string property and no logic.
 */
namespace Zenmetra.ViewModels
{
    public class WlbWayBillSearchInfo
	{
		public string cp_code { get; set; }
	}
}
