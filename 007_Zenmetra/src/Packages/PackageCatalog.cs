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

        // Rebuilt from its name and callers (an order of a packaged trade turns to refund): the merged trade's packages are marked as having an issue.
        public static void SaveOrder(long id, long ownerId, object data, object extra)
        {
            MarkIssue(id, null, string.Format("订单{0}的子订单{1}退款", data, extra));
        }

        // Rebuilt from its name and callers (a packaged trade, note "", or one of its orders, note its number, is closed): its items leave the packages, which are marked as having an issue.
        public static void SavePackageItem(long id, long ownerId, object data, string note = "")
        {
            Zenmetra.Models.OrderInfo order = note == "" ? null : orderService.GetBy(ownerId, note);
            RemoveItems(id, ownerId, note == "" ? 0 : order == null ? -1 : order.OrderId);
            MarkIssue(id, null, string.Format("订单{0}关闭{1}", data, note));
        }

        // Rebuilt from its name and callers (a packaged trade's receiver changed): its items leave the packages, which are marked as having an issue.
        public static void DeleteOrder(long id, long ownerId, object data)
        {
            RemoveItems(id, ownerId, 0);
            MarkIssue(id, null, string.Format("订单{0}收货地址改变", data));
        }

        // Rebuilt from its name and callers (the SKU of an order of a packaged trade changed, old and new text given): the packages are marked as having an issue.
        public static void SavePackageItems(long id, long ownerId, object data, long count, object first, object second, object third, MySqlTransaction transaction = null)
        {
            MarkIssue(id, transaction, string.Format("订单{0}的子订单{1}属性由{2}改为{3}", data, first, second, third));
        }

        // Items of the trade (orderId 0) or of one of its orders leave the merged trade's packages.
        static void RemoveItems(long mergedId, long tradeId, long orderId)
        {
            foreach (long packageId in packageService.GetPackageIdsByMergedId(mergedId))
                foreach (Zenmetra.Models.PackageItemInfo item in packageItemService.GetByPackageId(packageId))
                    if (item.TradeId == tradeId && (orderId == 0 || item.OrderId == orderId))
                        packageItemService.Delete(item.ItemId);
        }

        static void MarkIssue(long mergedId, MySqlTransaction transaction, string desc)
        {
            foreach (long packageId in packageService.GetPackageIdsByMergedId(mergedId, transaction))
            {
                packageService.UpdateIssueStatus(packageId, Zenmetra.Models.IssueStatus.Issue, transaction);
                OpLogging.OpLogFacade.LogSecondaryOp(packageId, desc);
            }
        }
    }
}
