using log4net;
using MySql.Data.MySqlClient;

namespace Packages
{
    /// <summary>
    /// Shares one service instance of each kind, created when the class is first used.
    /// </summary>
    internal class PackageCatalog
    {
        static readonly ILog LOG = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        static Zenmetra.BLL.Package packageService = new Zenmetra.BLL.Package();
        static Zenmetra.BLL.PackageItem packageItemService = new Zenmetra.BLL.PackageItem();
        static Zenmetra.BLL.Order orderService = new Zenmetra.BLL.Order();

        public static void SaveOrder(long id, long ownerId, object data, object extra)
        {
        }

        public static void SavePackageItem(long id, long ownerId, object data, string note = "")
        {
        }

        public static void DeleteOrder(long id, long ownerId, object data)
        {
        }

        public static void SavePackageItems(long id, long ownerId, object data, long count, object first, object second, object third, MySqlTransaction transaction = null)
        {
        }
    }
}
