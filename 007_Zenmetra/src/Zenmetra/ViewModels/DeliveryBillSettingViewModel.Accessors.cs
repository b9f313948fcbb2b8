/*
 * Thin static adapters that take loosely typed object arguments, cast each one to a concrete type
 * and perform exactly one operation. The operations are XML output, a remote seller-data call,
 * per-shop configuration reads and writes, file I/O, DevExpress list-item edits, message boxes,
 * and property access on DeliveryBillInfo, ShippingSettingInfo and DeliveryBillSettingInfo. No
 * method keeps state, so calls need no particular order. The exception is the XML pair, where the
 * writer is written to first and closed afterwards. A wrongly typed argument throws
 * InvalidCastException at the cast, and a null instance passes the cast and then throws
 * NullReferenceException on member access.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Web;
using System.Windows;
using System.Xml;
using DevExpress.Xpf.Editors;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using ConfigAccess;
using LoginSupport;
using Dialogs;
using ObjectConversion;
using RemoteApi;

namespace Zenmetra.ViewModels
{
    public partial class DeliveryBillSettingViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Writes the node itself, including its own tag, into the writer. Output may stay buffered
        /// until CloseXmlWriter is called on the same writer.
        /// </summary>
        internal static void WriteXmlNodeTo(object c, object d)
        {
            ((XmlNode)c).WriteTo((XmlWriter)d);
        }
        /// <summary>
        /// Closing flushes anything still buffered. Any later WriteXmlNodeTo on this writer fails.
        /// </summary>
        internal static void CloseXmlWriter(object c)
        {
            ((XmlWriter)c).Close();
        }
        /// <summary>
        /// Returns the markup of the node's children only, without the node's own start and end
        /// tags.
        /// </summary>
        internal static object GetInnerXml(object c)
        {
            return ((XmlNode)c).InnerXml;
        }
        /// <summary>
        /// Passes all four arguments unchanged to ApiClient.SyncSellerData and returns its result
        /// untyped. The seller type and the long value keep their real types, and the other two
        /// stay object.
        /// </summary>
        internal static object QuerySellerData(SellerType c, object d, long e, object g)
        {
            return ApiClient.SyncSellerData(c, d, e, g);
        }
        /// <summary>
        /// These four DeliveryBillInfo readers return the stored part of the bill as object, so the
        /// caller must cast it back before use.
        /// </summary>
        internal static object GetAppConfig(object c)
        {
            return ((DeliveryBillInfo)c).AppConfig;
        }
        /// <summary>
        /// Turns HTML entities back into characters, for example "a &amp;amp; b" becomes "a &amp;
        /// b". A null string yields null.
        /// </summary>
        internal static object HtmlDecodeText(object c)
        {
            return HttpUtility.HtmlDecode((string)c);
        }
        internal static object GetShippingSetting(object c)
        {
            return ((DeliveryBillInfo)c).ShippingSetting;
        }
        internal static object GetDeliveryBillSetting(object c)
        {
            return ((DeliveryBillInfo)c).DeliverybillSetting;
        }
        internal static object GetCustomerTemplate(object c)
        {
            return ((DeliveryBillInfo)c).CustomerTemplate;
        }
        /// <summary>
        /// Creates the file or overwrites an existing one completely, writing the text in the given
        /// Encoding.
        /// </summary>
        internal static void WriteTextFile(object c, object d, object e)
        {
            File.WriteAllText((string)c, (string)d, (Encoding)e);
        }
        /// <summary>
        /// Unlike the object-returning readers, this returns the DateTime directly, so no unboxing
        /// is needed.
        /// </summary>
        internal static DateTime GetUpdateTime(object c)
        {
            return ((DeliveryBillInfo)c).UpdateTime;
        }
        /// <summary>
        /// Reads a configuration value scoped to one shop. The key string comes first and the
        /// ShopInfo second, matching ApplyPropertyValue, where the value sits between them.
        /// </summary>
        internal static object ResolveTemplateValue(object c, object d)
        {
            return AppConfigHelper.GetConfigValueForShop((string)c, (ShopInfo)d);
        }
        /// <summary>
        /// Convert.ToInt32 on a string returns 0 for null. It throws FormatException for
        /// non-numeric text such as "12a" and OverflowException beyond the int range, such as
        /// "3000000000".
        /// </summary>
        internal static int ParseStringToInt(object c)
        {
            return Convert.ToInt32((string)c);
        }
        /// <summary>
        /// Both loaders call GetModel with an int on the business-layer object given as c. The
        /// record comes back as object and must be cast by the caller.
        /// </summary>
        internal static object LoadShippingSetting(object c, int d)
        {
            return ((ShippingSetting)c).GetModel(d);
        }
        internal static object LoadDeliveryBillSetting(object c, int d)
        {
            return ((DeliveryBillSetting)c).GetModel(d);
        }
        /// <summary>
        /// Each ShippingSettingInfo reader from here on returns one bool display flag. The flags
        /// are read one property per method, with no combining.
        /// </summary>
        internal static bool GetOrderNum(object c)
        {
            return ((ShippingSettingInfo)c).OrderNum;
        }
        internal static bool GetSendTime(object c)
        {
            return ((ShippingSettingInfo)c).SendTime;
        }
        internal static bool GetCreateDate(object c)
        {
            return ((ShippingSettingInfo)c).CreateDate;
        }
        internal static bool GetBuyerName(object c)
        {
            return ((ShippingSettingInfo)c).BuyerName;
        }
        internal static bool GetBuyerPhone(object c)
        {
            return ((ShippingSettingInfo)c).BuyerPhone;
        }
        internal static bool GetBuyerTelephone(object c)
        {
            return ((ShippingSettingInfo)c).BuyerTelephone;
        }
        internal static bool GetBuyerAddress(object c)
        {
            return ((ShippingSettingInfo)c).BuyerAdd;
        }
        internal static bool GetBuyerMessage(object c)
        {
            return ((ShippingSettingInfo)c).BuyerMessage;
        }
        internal static bool GetSellerName(object c)
        {
            return ((ShippingSettingInfo)c).SellerName;
        }
        internal static bool GetSellerId(object c)
        {
            return ((ShippingSettingInfo)c).SellerID;
        }
        internal static bool GetSellerPhone(object c)
        {
            return ((ShippingSettingInfo)c).SellerPhone;
        }
        internal static bool GetSellerTelephone(object c)
        {
            return ((ShippingSettingInfo)c).SellerTelephone;
        }
        internal static bool GetSellerAddress(object c)
        {
            return ((ShippingSettingInfo)c).SellerAdd;
        }
        internal static bool GetSellerMessage(object c)
        {
            return ((ShippingSettingInfo)c).SellerMessage;
        }
        internal static bool GetMerchandiseAtt(object c)
        {
            return ((ShippingSettingInfo)c).MerchandiseAtt;
        }
        internal static bool GetMerchandisePostPrice(object c)
        {
            return ((ShippingSettingInfo)c).MerchandisePostPrice;
        }
        internal static bool GetMerchandiseAllCount(object c)
        {
            return ((ShippingSettingInfo)c).MerchandiseAllCount;
        }
        internal static bool GetMerchandiseAllPostPrice(object c)
        {
            return ((ShippingSettingInfo)c).MerchandiseAllPostPrice;
        }
        internal static bool GetMerchandiseAllDisCount(object c)
        {
            return ((ShippingSettingInfo)c).MerchandiseAllDisCount;
        }
        internal static bool GetCodFee(object c)
        {
            return ((ShippingSettingInfo)c).CodFee;
        }
        internal static bool GetInvoiceTitle(object c)
        {
            return ((ShippingSettingInfo)c).InvoiceTitle;
        }
        internal static bool GetProductURL(object c)
        {
            return ((ShippingSettingInfo)c).ProductURL;
        }
        internal static bool GetMerchandiseDiscount(object c)
        {
            return ((ShippingSettingInfo)c).MerchandiseDiscount;
        }
        internal static bool GetMerchandisePic(object c)
        {
            return ((ShippingSettingInfo)c).MerchandisePic;
        }
        internal static bool GetDlyCompany(object c)
        {
            return ((ShippingSettingInfo)c).DlyCompany;
        }
        internal static bool GetDlyNum(object c)
        {
            return ((ShippingSettingInfo)c).DlyNum;
        }
        internal static bool GetShopName(object c)
        {
            return ((ShippingSettingInfo)c).ShopName;
        }
        internal static bool GetShopURL(object c)
        {
            return ((ShippingSettingInfo)c).ShopURL;
        }
        internal static bool GetQRCode(object c)
        {
            return ((ShippingSettingInfo)c).QRCode;
        }
        internal static bool GetPackageQRCode(object c)
        {
            return ((ShippingSettingInfo)c).PackageQRCode;
        }
        /// <summary>
        /// These two sizes pass through an explicit int cast and are returned as int rather than
        /// object.
        /// </summary>
        internal static int GetTitleSize(object c)
        {
            return (int)((ShippingSettingInfo)c).TitleSize;
        }
        internal static int GetContentSize(object c)
        {
            return (int)((ShippingSettingInfo)c).ContentSize;
        }
        internal static object GetFontStyle(object c)
        {
            return ((ShippingSettingInfo)c).FontStyle;
        }
        /// <summary>
        /// The DeliveryBillSettingInfo readers return the stored values as object. StringEquals or
        /// AreStringsEqual can then compare them after the caller supplies the other string.
        /// </summary>
        internal static object GetPrintMode(object c)
        {
            return ((DeliveryBillSettingInfo)c).PrintMode;
        }
        /// <summary>
        /// Ordinal comparison via string.Equals. A null c throws NullReferenceException, while a
        /// null d just yields false.
        /// </summary>
        internal static bool StringEquals(object c, object d)
        {
            return ((string)c).Equals((string)d);
        }
        internal static object GetPrintBarcode(object c)
        {
            return ((DeliveryBillSettingInfo)c).PrintBarcode;
        }
        internal static object GetOrderNo(object c)
        {
            return ((DeliveryBillSettingInfo)c).OrderNo;
        }
        internal static object GetDecimalPosition(object c)
        {
            return ((DeliveryBillSettingInfo)c).DecimalPosition;
        }
        internal static object GetPaperType(object c)
        {
            return ((DeliveryBillSettingInfo)c).PaperType;
        }
        /// <summary>
        /// Never throws: a null, empty or malformed path simply gives false.
        /// </summary>
        internal static bool FileExists(object c)
        {
            return File.Exists((string)c);
        }
        /// <summary>
        /// With e false, an existing destination makes File.Copy throw IOException; with e true,
        /// the destination is overwritten.
        /// </summary>
        internal static void CopyFile(object c, object d, bool e)
        {
            File.Copy((string)c, (string)d, e);
        }
        internal static object GetPrintStub(object c)
        {
            return ((DeliveryBillSettingInfo)c).PrintStub;
        }
        internal static object GetBillCountPerPage(object c)
        {
            return ((DeliveryBillSettingInfo)c).BillCountPerPage;
        }
        /// <summary>
        /// Exposes the DevExpress ListBoxEdit's item collection. GetItemAt, ContainsItem, AddItem
        /// and RemoveItem cast that same object to ListItemCollection.
        /// </summary>
        internal static object GetItems(object c)
        {
            return ((ListBoxEdit)c).Items;
        }
        /// <summary>
        /// The index must lie within the collection's current count.
        /// </summary>
        internal static object GetItemAt(object c, int d)
        {
            return ((ListItemCollection)c)[d];
        }
        internal static bool ContainsItem(object c, object d)
        {
            return ((ListItemCollection)c).Contains(d);
        }
        /// <summary>
        /// Returns the int reported by the collection's Add.
        /// </summary>
        internal static int AddItem(object c, object d)
        {
            return ((ListItemCollection)c).Add(d);
        }
        internal static void RemoveItem(object c, object d)
        {
            ((ListItemCollection)c).Remove(d);
        }
        /// <summary>
        /// Accepts any CollectionBase, so it only works when the passed collection derives from
        /// that type.
        /// </summary>
        internal static int GetCount(object c)
        {
            return ((CollectionBase)c).Count;
        }
        /// <summary>
        /// Tag holds whatever object was attached to the element, and it is returned uncast.
        /// </summary>
        internal static object GetTag(object c)
        {
            return ((FrameworkElement)c).Tag;
        }
        /// <summary>
        /// Uses the string == operator, so two nulls compare equal and a single null gives false
        /// without throwing, unlike StringEquals.
        /// </summary>
        internal static bool AreStringsEqual(object c, object d)
        {
            return (string)c == (string)d;
        }
        /// <summary>
        /// Hands c unchanged to ShopLoader.GetShopKey and returns the result as object.
        /// </summary>
        internal static object FormatValue(object c)
        {
            return ShopLoader.GetShopKey(c);
        }
        /// <summary>
        /// Returns the button the user chose, so the caller can branch on it, for example by
        /// closing the window through CloseWindow.
        /// </summary>
        internal static MessageBoxResult ShowMessage(object c, object d)
        {
            return MessageBoxHelper.ShowCaptionMessage(c, d);
        }
        internal static void CloseWindow(object c)
        {
            ((Window)c).Close();
        }
        /// <summary>
        /// Argument order is key, value, then shop. Swapping the first two strings compiles but
        /// writes the wrong entry.
        /// </summary>
        internal static void ApplyPropertyValue(object c, object d, object e)
        {
            AppConfigHelper.SetConfigValue((string)c, (string)d, (ShopInfo)e);
        }
        /// <summary>
        /// Every DeliveryBillSettingInfo setter casts its value to string, so a boxed int throws
        /// InvalidCastException. Numbers must first go through IntToString, for example 3 becomes
        /// "3".
        /// </summary>
        internal static void SetPrintStub(object c, object d)
        {
            ((DeliveryBillSettingInfo)c).PrintStub = (string)d;
        }
        internal static object IntToString(int c)
        {
            return Convert.ToString(c);
        }
        internal static void SetPaperType(object c, object d)
        {
            ((DeliveryBillSettingInfo)c).PaperType = (string)d;
        }
        internal static void SetOrientation(object c, object d)
        {
            ((DeliveryBillSettingInfo)c).Orientation = (string)d;
        }
        /// <summary>
        /// Forwards c and the decimal d to Conversions.ToDecimalOrDefault and returns that call's
        /// decimal unchanged.
        /// </summary>
        internal static decimal RoundAmount(object c, decimal d)
        {
            return Conversions.ToDecimalOrDefault(c, d);
        }
        /// <summary>
        /// Plain decimal division: 10 / 4 gives 2.5, and a zero divisor throws
        /// DivideByZeroException.
        /// </summary>
        internal static decimal DivideDecimal(decimal c, decimal d)
        {
            return c / d;
        }
        /// <summary>
        /// With one argument, string.Concat returns the object's ToString() text, or an empty
        /// string when c is null.
        /// </summary>
        internal static object ConcatObjects(object c)
        {
            return string.Concat(c);
        }
        internal static void SetPageWidth(object c, object d)
        {
            ((DeliveryBillSettingInfo)c).PageWidth = (string)d;
        }
        internal static void SetPageHeight(object c, object d)
        {
            ((DeliveryBillSettingInfo)c).PageHeight = (string)d;
        }
        internal static void SetPrintPageNo(object c, object d)
        {
            ((DeliveryBillSettingInfo)c).PrintPageNo = (string)d;
        }
        internal static void SetPrintBarcode(object c, object d)
        {
            ((DeliveryBillSettingInfo)c).PrintBarcode = (string)d;
        }
        internal static void SetOrderNo(object c, object d)
        {
            ((DeliveryBillSettingInfo)c).OrderNo = (string)d;
        }
        /// <summary>
        /// Forwards c and the int d to Conversions.ToInt32OrDefault and returns that call's int
        /// unchanged.
        /// </summary>
        internal static int ResolveInteger(object c, int d)
        {
            return Conversions.ToInt32OrDefault(c, d);
        }
        internal static void SetDecimalPosition(object c, object d)
        {
            ((DeliveryBillSettingInfo)c).DecimalPosition = (string)d;
        }
        internal static void SetBillCountPerPage(object c, object d)
        {
            ((DeliveryBillSettingInfo)c).BillCountPerPage = (string)d;
        }
        internal static void SetPrintMode(object c, object d)
        {
            ((DeliveryBillSettingInfo)c).PrintMode = (string)d;
        }
        /// <summary>
        /// The only DeliveryBillSettingInfo setter here that takes an int rather than a string.
        /// </summary>
        internal static void SetBillSettingShopId(object c, int d)
        {
            ((DeliveryBillSettingInfo)c).ShopId = d;
        }
        /// <summary>
        /// Both persistence calls pass the settings record to the business-layer object in c and
        /// return the int it reports.
        /// </summary>
        internal static int InsertDeliveryBillSetting(object c, object d)
        {
            return ((DeliveryBillSetting)c).Insert((DeliveryBillSettingInfo)d);
        }
        internal static int UpdateDeliveryBillSetting(object c, object d)
        {
            return ((DeliveryBillSetting)c).Update((DeliveryBillSettingInfo)d);
        }
        /// <summary>
        /// The ShippingSettingInfo setters below each assign one bool display flag. They do not
        /// touch any other flag.
        /// </summary>
        internal static void SetOrderNum(object c, bool d)
        {
            ((ShippingSettingInfo)c).OrderNum = d;
        }
        internal static void SetSendTime(object c, bool d)
        {
            ((ShippingSettingInfo)c).SendTime = d;
        }
        internal static void SetCreateDate(object c, bool d)
        {
            ((ShippingSettingInfo)c).CreateDate = d;
        }
        internal static void SetBuyerID(object c, bool d)
        {
            ((ShippingSettingInfo)c).BuyerID = d;
        }
        internal static void SetBuyerName(object c, bool d)
        {
            ((ShippingSettingInfo)c).BuyerName = d;
        }
        internal static void SetBuyerPhone(object c, bool d)
        {
            ((ShippingSettingInfo)c).BuyerPhone = d;
        }
        internal static void SetBuyerTelephone(object c, bool d)
        {
            ((ShippingSettingInfo)c).BuyerTelephone = d;
        }
        internal static void SetBuyerAddress(object c, bool d)
        {
            ((ShippingSettingInfo)c).BuyerAdd = d;
        }
        internal static void SetBuyerMessage(object c, bool d)
        {
            ((ShippingSettingInfo)c).BuyerMessage = d;
        }
        internal static void SetSellerName(object c, bool d)
        {
            ((ShippingSettingInfo)c).SellerName = d;
        }
        internal static void SetSellerID(object c, bool d)
        {
            ((ShippingSettingInfo)c).SellerID = d;
        }
        internal static void SetSellerPhone(object c, bool d)
        {
            ((ShippingSettingInfo)c).SellerPhone = d;
        }
        internal static void SetSellerTelephone(object c, bool d)
        {
            ((ShippingSettingInfo)c).SellerTelephone = d;
        }
        internal static void SetSellerAddress(object c, bool d)
        {
            ((ShippingSettingInfo)c).SellerAdd = d;
        }
        internal static void SetSellerMessage(object c, bool d)
        {
            ((ShippingSettingInfo)c).SellerMessage = d;
        }
        internal static void SetProductURL(object c, bool d)
        {
            ((ShippingSettingInfo)c).ProductURL = d;
        }
        internal static void SetMerchandiseIndex(object c, bool d)
        {
            ((ShippingSettingInfo)c).MerchandiseIndex = d;
        }
        internal static void SetMerchandiseNum(object c, bool d)
        {
            ((ShippingSettingInfo)c).MerchandiseNum = d;
        }
    }
}
