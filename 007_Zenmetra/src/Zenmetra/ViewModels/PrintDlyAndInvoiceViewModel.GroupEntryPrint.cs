/*
 * Opens a print preview of delivery bills for one group entry, whose key holds a shop id and whose
 * value holds that shop's entries. RunPrint stores the key, the entries and the loaded shop on
 * Batch, builds the delivery data set, and fills a BillReportView's view model before showing it
 * modally. The static helpers each cast their object arguments to the real types and make one
 * call. Any failure is logged and rethrown to the caller.
 */
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Views;
using System.Windows.Threading;
using System;
namespace Zenmetra.ViewModels
{
    public partial class PrintDlyAndInvoiceViewModel : ZenmetraViewModel
    {
        private sealed partial class GroupEntryClosure
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void RunPrint()
            {
                int shopId = default;
                DeliveryDataSet deliveryDataSet = default;
                BillReportView view = default;
                DeliveryBillSettingInfo bill = default;

                try
                {
                    // The key must be a numeric string, for example "12" gives shop 12, and
                    // non-numeric text throws inside the try, so it is logged and rethrown.
                    Batch.key = templist.Key;
                    shopId = ParseShopId(Batch.key);
                    Batch.tmp = templist.Value;
                    // The shop collection is loaded again on every print, so the shop info
                    // reflects the current stored data.
                    Batch.shopInfo = (ShopInfo)GetShopInfo(GetLoginInfoCollection(), shopId);
                    deliveryDataSet = DeliveryBills.DeliveryBillBuilder.BuildDeliveryDataSet(Batch.tmp, Batch.shopInfo);
                    view = new BillReportView(false, Owner.AppConfigs, Batch.shopInfo);
                    bill = (DeliveryBillSettingInfo)GetBillSettingModel(new Zenmetra.BLL.DeliveryBillSetting(), shopId);
                    // A shop with no saved bill setting falls back to a fresh default instance, so
                    // the PrintStub read below never runs on null.
                    if (bill == null)
                    {
                        bill = new DeliveryBillSettingInfo();
                    }
                    // A print number is always requested here. The stub flag is true only when the
                    // setting's PrintStub text exactly matches resource 23066, compared
                    // case-sensitively.
                    SetReportData(GetReportViewModel(view), deliveryDataSet, true, AreStringsEqual(GetPrintStub(bill), GetResourceString(23066)));
                    // ShowDialog blocks until the report window is closed.
                    view.ShowDialog();
                }
                catch (Exception exception)
                {
                    // The bare throw keeps the original stack trace after the error is logged.
                    LogError(Logger, GetResourceString(340960), exception);
                    throw;
                }
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int ParseShopId(object c)
            {
                // A key that is not a string throws InvalidCastException, and a null string
                // converts to 0.
                return System.Convert.ToInt32((string)c);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetLoginInfoCollection()
            {
                return LoginSupport.ShopLoader.LoadShopCollection();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetShopInfo(object c, int shopId)
            {
                return ((LoginInfoCollection)c).Get(shopId);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetBillSettingModel(object c, int d)
            {
                return ((Zenmetra.BLL.DeliveryBillSetting)c).GetModel(d);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetReportViewModel(object c)
            {
                return ((BillReportView)c).ViewModel;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetPrintStub(object c)
            {
                return ((DeliveryBillSettingInfo)c).PrintStub;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetResourceString(int c)
            {
                return Resources2.ResourceLookup.GetString2(c);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool AreStringsEqual(object c, object d)
            {
                // Both values are cast to string, so the == is the value comparison, not a
                // reference check. Two nulls count as equal.
                return (string)c == (string)d;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetReportData(object c, object d, bool genPrintNo, bool printStub)
            {
                ((BillReportViewModel)c).SetUIData((DeliveryDataSet)d, genPrintNo, printStub);
            }

            /// <summary>
            /// The second argument is passed to log4net as the message object, with the exception
            /// attached.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void LogError(object c, object d, object e)
            {
                ((log4net.ILog)c).Error(d, (System.Exception)e);
            }
        }
    }
}
