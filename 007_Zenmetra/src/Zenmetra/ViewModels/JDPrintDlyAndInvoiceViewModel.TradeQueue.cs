/*
 * Builds shared static helpers for the view model and, once no trades are pending, clears the name
 * index and passes the printed trades to the callback with zero.
 */
using System;
using System.Reflection;
using log4net;
using Zenmetra.BLL;
using Zenmetra.Models;

namespace Zenmetra.ViewModels
{
    public partial class JDPrintDlyAndInvoiceViewModel:ZenmetraViewModel
    {
        /// <summary>
        /// Runs once before the type is first used, so all instances share these helpers.
        /// </summary>
        static JDPrintDlyAndInvoiceViewModel()
        {
            logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            dlyCorp = new DlyCorp();
            trade = new Trade();
            dzmdDlyBillNo = new DzmdDlyBillNo();
            userDlyForms = new UserDlyForms();
        }

        private void ProcessTradeQueue()
        {
            #region WebSocketClosePrintDlyAndInvoice

            try
            {
                bool exists = pendingTrades.Count != 0;

                if (!exists)
                {
                    indexedNames.Clear();
                    if (hander != null)
                    {
                        // A null callback is skipped.
                        hander(printedTrades, 0);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("印尼邮单号不存在!",ex);
                // Rethrows after logging so callers still see the failure.
                throw;
            }
            #endregion
        }

        private static string BuildTradeKey(string prefix, TradeInfo tradeInfo)
        {
            // Prefix "dly" with trade id 42 gives "dly_42".
            return string.Concat(prefix, "_", tradeInfo.TradeId);
        }
    }
}
