/*
 * Wraps four e-invoice calls from the Top.Api client library: looking up an invoice by order
 * number, generating a serial number, submitting an invoice-creation request and reading the
 * creation result. Each static method builds its request and runs it through ExecuteWithSession on
 * ShopSyncService.AppSettingsCache with the caller's session key. The response is returned inside
 * an ApiResult. Any exception is logged and turned into a failed ApiResult carrying the exception
 * message, so callers never receive a thrown exception. The create request sends
 * invoiceInfo.SerialNo, and GetResult looks up a result by serial number, platform code, order id
 * and payee register number, which are fields the create request also sends.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using AppState;
using Clock;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;
using Top.Api.Response;
using Top.Api.Request;

namespace Zenmetra.Services.TaoBao
{
    public class TBInvoiceServices
    {
        /// <summary>
        /// Single static logger shared by all four methods; it is used only inside their catch
        /// blocks.
        /// </summary>
        private static readonly log4net.ILog _LogIO = LogManager.GetLogger(typeof(TBInvoiceServices));

        /// <summary>
        /// 根据订单号查询发票信息
        /// </summary>
        /// <param name="tradeNo"></param>
        /// <returns></returns>
        public static ApiResult<AlibabaEinvoiceApplyGetResponse> GetInvoiceInfo(string tradeNo, string sessionKey)
        {
            ApiResult<AlibabaEinvoiceApplyGetResponse> result = new ApiResult<AlibabaEinvoiceApplyGetResponse>();

            try
            {
     
                // Null, empty and whitespace-only order numbers are rejected before any remote
                // call; for example, "  " returns result false with the message set.
                if (string.IsNullOrWhiteSpace(tradeNo))
                {
                    result.result = false;
                    result.msg   = "订单号不能为空";
                    return result;
                }
                // The client is fetched fresh on every call, so a failure while getting it is also
                // caught below.
                var client = ShopSyncService.AppSettingsCache;

                var request = new AlibabaEinvoiceApplyGetRequest();
                request.PlatformTid = tradeNo;
                var response = client.ExecuteWithSession<AlibabaEinvoiceApplyGetResponse>(request, sessionKey, null);
                // The result is true whenever ExecuteWithSession returns without throwing. Platform-side
                // errors stay inside data for the caller to check.
                result.result = true;
                result.data = response;
                return result;
            }
            catch (Exception ex)
            {
                _LogIO.ErrorFormat("GetSerialno=", ex);
                // Any exception, whether from the client lookup or the remote call, ends here as
                // result false with ex.Message, and data stays unset.
                result.result = false;
                result.msg    = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// 生成流水号
        /// </summary>
        /// <param name="sessionKey"></param>
        /// <returns></returns>
        public static ApiResult<AlibabaEinvoiceSerialnoGenerateResponse> GetSerialno(string sessionKey)
        {
            ApiResult<AlibabaEinvoiceSerialnoGenerateResponse> result = new ApiResult<AlibabaEinvoiceSerialnoGenerateResponse>();

            try
            {
               
                var client = ShopSyncService.AppSettingsCache;

                // The request sets no fields here, so the session key is the only caller input
                // sent.
                var request = new AlibabaEinvoiceSerialnoGenerateRequest();
                var response = client.ExecuteWithSession<AlibabaEinvoiceSerialnoGenerateResponse>(request, sessionKey, null);
                result.result = true;
                result.data = response;
                return result;
            }
            catch (Exception ex)
            {
                _LogIO.ErrorFormat("GetSerialno=", ex);
                result.result = false;
                result.msg    = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// Builds one creation request from the stored invoice record and the payee settings, then
        /// submits it; the invoice items come from the record's compressed JSON rather than from
        /// separate arguments.
        /// </summary>
        public static ApiResult<AlibabaEinvoiceCreatereqResponse> GetCreatereq(InvoiceInfo invoiceInfo, InvoiceSettingInfo invoiceSettingInfo, string sessionKey)
        {
            ApiResult<AlibabaEinvoiceCreatereqResponse> result = new ApiResult<AlibabaEinvoiceCreatereqResponse>();

            try
            {

                // InvoiceItems is decompressed and then parsed as JSON. If the text parses to
                // null, the ForEach below throws, and the catch returns a failed result.
                var itemList = JsonConvert.DeserializeObject<List<AlibabaEinvoiceCreatereqRequest.InvoiceItemDomain>>(UtilHelper.StringUnZip(invoiceInfo.InvoiceItems));


                var client = ShopSyncService.AppSettingsCache;

                var request = new AlibabaEinvoiceCreatereqRequest();
                request.BusinessType = (int)invoiceInfo.BusinessType;
                request.PlatformCode = invoiceInfo.PlatformCode;
                request.PlatformTid = invoiceInfo.PlatformTid;
                request.SerialNo = invoiceInfo.SerialNo;
                request.PayeeAddress = invoiceSettingInfo.PayeeAddress;
                request.PayeeName = invoiceSettingInfo.PayeeName;
                request.PayeeOperator = invoiceSettingInfo.PayeeOperator;
                // Invariant culture keeps '.' as the decimal separator, so 12.5 is sent as "12.5"
                // even when the current culture uses a comma.
                request.InvoiceAmount = invoiceInfo.InvoiceAmount.ToString(CultureInfo.InvariantCulture);
                // Formatting and re-parsing the local time drops the fractional seconds, so
                // 10:15:30.457 becomes 10:15:30.
                request.InvoiceTime = DateTime.Parse(SyncSession.GetLocalNow().ToString("yyyy-MM-dd   HH:mm:ss"));
                // A null payer register number is sent as an empty string; the other invoice
                // fields are passed on as they are.
                request.PayerRegisterNo = invoiceInfo.PayerRegisterNo ?? "";
                request.InvoiceType = invoiceInfo.InvoiceType.ToString();
                request.PayeeRegisterNo = invoiceSettingInfo.PayeeRegisterNo;
                request.PayerName = invoiceInfo.PayerName;
                request.SumPrice = invoiceInfo.SumPrice.ToString(CultureInfo.InvariantCulture);
                request.SumTax = invoiceInfo.SumTax.ToString(CultureInfo.InvariantCulture);
 
                List<AlibabaEinvoiceCreatereqRequest.InvoiceItemDomain> items = new  List<AlibabaEinvoiceCreatereqRequest.InvoiceItemDomain>();
                // Each parsed item is copied into a new domain object carrying only these six
                // fields, so any other values in the stored JSON are not sent.
                itemList.ForEach(r =>
                {
                    var item = new AlibabaEinvoiceCreatereqRequest.InvoiceItemDomain();
                    item.ItemName = r.ItemName;
                    item.RowType = r.RowType;
                    item.SumPrice = r.SumPrice;
                    item.Tax = r.Tax;
                    item.TaxRate = r.TaxRate;
                    item.Amount = r.Amount;
                    items.Add(item);
                });

                request.InvoiceItems_ = items;
              
                // The result flag is set to true whenever this call returns without throwing;
                // platform-side errors stay inside data.
                var response = client.ExecuteWithSession<AlibabaEinvoiceCreatereqResponse>(request, sessionKey, null);

                result.result = true;
                result.data = response;
                return result;
            }
            catch (Exception ex)
            {
                _LogIO.ErrorFormat("GetCreatereq=", ex);
                result.result = false;
                result.msg = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// 查询发票结果
        /// </summary>
        /// <param name="sessionKey"></param>
        /// <returns></returns>
        public static ApiResult<AlibabaEinvoiceCreateResultGetResponse> GetResult(string serialNo,string platformCode, string platformTid, string payeeRegisterNo, string sessionKey)
        {
            ApiResult<AlibabaEinvoiceCreateResultGetResponse> result = new ApiResult<AlibabaEinvoiceCreateResultGetResponse>();

            try
            {
              

                var client = ShopSyncService.AppSettingsCache;

                // These four values identify which creation request to look up, and all of them
                // are set on the request before it is sent.
                var request = new AlibabaEinvoiceCreateResultGetRequest();
                request.SerialNo = serialNo;
                request.PlatformCode = platformCode;
                request.PlatformTid = platformTid;
                request.PayeeRegisterNo = payeeRegisterNo;

                var response = client.ExecuteWithSession<AlibabaEinvoiceCreateResultGetResponse>(request, sessionKey, null);

                result.result = true;
                result.data = response;
                return result;
            }
            catch (Exception ex)
            {
                _LogIO.ErrorFormat("GetResult=", ex);
                result.result = false;
                result.msg = ex.Message;
                return result;
            }
        }
    }
}
