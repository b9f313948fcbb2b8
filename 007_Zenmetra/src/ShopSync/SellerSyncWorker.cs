namespace ShopSync
{
    /// <summary>
    /// Starts, at the end of the start, the two background queues that the order and delivery jobs
    /// fill and that nothing else starts.
    /// </summary>
    internal static class SellerSyncWorker
    {
        internal static void StartWorker()
        {
            TradeTraceQueue.TradeSyncWorker.StartWorker();
            CallForwarder.DeliverySyncWorker.StartWorker();
        }
    }
}
