// The string table of the obfuscated build is not in the repository: the column and table names
// read here come from Resources2.ResourceLookup and are empty.
namespace Zenmetra
{
    public partial class DeliveryDataSet
    {
        internal static string GetResourceString(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }

        public partial class DeliveryBillDataTable
        {
            internal static string GetResourceString(int id)
            {
                return Resources2.ResourceLookup.GetString2(id);
            }
        }
    }
}
