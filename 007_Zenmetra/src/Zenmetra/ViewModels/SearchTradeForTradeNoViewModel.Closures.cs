/*
 * Three small helper classes of SearchTradeForTradeNoViewModel, each holding state for a method
 * that works on the owning view model. One tests a trade number against a stored filter. One
 * rewrites the owner's message text box. The third walks the owner's fetched trade responses: it
 * decrypts and syncs qualifying trades, counts the rest, and reports progress through the owner's
 * BackgroundWorker1.
 */
using System;
using System.Threading;

namespace Zenmetra.ViewModels
{
    public partial class SearchTradeForTradeNoViewModel : ZenmetraViewModel
    {
        private sealed class OrderNoFilter
        {
            public string TradeNo;

            public bool MatchesTradeNo(string tradeNo)
            {
                // Only the stored TradeNo is trimmed, not the argument, and string.Equals is
                // ordinal and case-sensitive. So a filter of "123 " matches "123", but an argument
                // of "123 " does not.
                return tradeNo.Equals(TradeNo.Trim());
            }
        }

        private sealed class TradeNoMessageUpdater
        {
            public SearchTradeForTradeNoViewModel Owner;
            public string text;

            public void ApplyMessageText()
            {
                // Removes every occurrence of one resource string from the message first. It then
                // appends text, followed by one of two suffixes chosen by whether text equals a
                // second resource string.
                Owner.message.Text = Owner.message.Text.Replace(Resources2.ResourceLookup.GetString2(335486), "");
                if (Resources2.ResourceLookup.GetString2(335502).Equals(text))
                {
                    Owner.message.Text = Owner.message.Text + text + Resources2.ResourceLookup.GetString2(23328);
                }
                else
                {
                    Owner.message.Text = Owner.message.Text + text + Resources2.ResourceLookup.GetString2(335514);
                }
                // Moves focus to the message box and puts the caret six characters before the end
                // of the new text.
                Owner.message.Focus();
                Owner.message.SelectionStart = (Owner.message.Text.Length - 6);
            }
        }

        private sealed class BatchWorkState
        {
            public string tradeErrNo;
            public SearchTradeForTradeNoViewModel Owner;

            public void ProcessTradeNos()
            {
                // Handles responses in list order, with a 200 ms pause before each one.
                for (int i = 0; i < Owner._tradeFullinfoGetResponses.Count; i++)
                {
                    Thread.Sleep(200);
                    Top.Api.Domain.Trade trade = Owner._tradeFullinfoGetResponses[i].Trade;
                    // Receiver data is decrypted with the selected shop's session key before the
                    // status is checked or the trade is synced.
                    trade = TradeDecryption.ReceiverDataDecryptor.DecryptTradeReceiver(trade, Owner.SelectShopItem.SessionKey);
                    // Holds the Tid of the trade being handled, and is still set to the last one
                    // reached after the loop ends or throws.
                    tradeErrNo = Convert.ToString(trade.Tid);

                    #region 查询需要剔除的交易状态
                    // Trades whose status matches neither resource string are synced and counted
                    // in currentPage; the others are counted in pageOffset. For example, three
                    // responses with one excluded raise currentPage by 2 and pageOffset by 1.
                    if (!trade.Status.Equals(Resources2.ResourceLookup.GetString2(82842))
                        && !trade.Status.Equals(Resources2.ResourceLookup.GetString2(135370)))
                    {
                        Owner.SyncTradeInfo(trade);
                        Owner.currentPage++;
                        Owner.BackgroundWorker1.ReportProgress(i,
                            string.Format(Resources2.ResourceLookup.GetString2(335580), tradeErrNo));
                    }
                    else
                    {
                        Owner.pageOffset++;
                        string progressText = string.Format(Resources2.ResourceLookup.GetString2(335534), tradeErrNo);
                        // Only excluded trades also have their progress text pushed to the UI
                        // before it is reported.
                        Owner.SetTextOnUi(progressText);
                        Owner.BackgroundWorker1.ReportProgress(i, progressText);
                    }
                    #endregion
                }
            }
        }
    }
}
