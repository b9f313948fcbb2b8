/*
 * Holds part of a bill-settings view model that fills the checkbox lists for receive, send and
 * product fields, and applies one saved XML column setting to a grid column. Each saved column's
 * visibility is also copied onto the matching product checkbox, so ProductInfo must be built
 * before ApplyColumnSettings runs. The remaining members are static helpers that take plain
 * objects, cast them and forward to resource string lookup, file checks, XML loading and property
 * notification. All display text and node names come from LookupString rather than literals.
 */
using System;
using System.IO;
using System.Windows;
using System.Xml;
using DevExpress.Xpf.Grid;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.Models;

namespace App.Selection
{
    internal partial class BillSettingsViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Runs once, before the type is first used. The warmup runs before the logger is created,
        /// so the startup work is done before the logger lookup chain is called.
        /// </summary>
        static BillSettingsViewModel()
        {
            InitializeDependencies();
            cachedResource = Dashboard.MainWindowViewModel.GetLogger(Orders.TradeFieldAccessors.GetDeclaringType(Reporting.ApiWrappers.GetCurrentMethod()));
        }

        /// <summary>
        /// With a null config, visibility and width come from resource defaults and the index stays
        /// -1. Otherwise the three values are read from child nodes of config.
        /// </summary>
        private void ApplyColumnSettings(XmlNode config, GridColumn column)
        {
            string visibleText = "";
            string widthText = "";
            int visibleIndex = -1;
            if (config == null)
            {
                visibleText = (string)LookupString(24762);
                widthText = (string)LookupString(186932);
            }
            else
            {
                XmlNode visibleNode = (XmlNode)SelectSingleNode(config, LookupString(276264));
                XmlNode widthNode = (XmlNode)SelectSingleNode(config, LookupString(61798));
                XmlNode indexNode = (XmlNode)SelectSingleNode(config, LookupString(276284));
                visibleText = (string)Reporting.ApiWrappers.GetInnerText(visibleNode);
                widthText = (string)Reporting.ApiWrappers.GetInnerText(widthNode);
                // A missing or empty index node gives -1. Other text goes to ParseStringToInt.
                if (IsEmptyString(Reporting.ApiWrappers.GetInnerText(indexNode)))
                    visibleIndex = -1;
                else
                    visibleIndex = DeliveryBillSettingViewModel.ParseStringToInt(Reporting.ApiWrappers.GetInnerText(indexNode));
            }

            // Visibility is true only when the stored text equals one resource string. Any other
            // text, including an empty one, hides the column.
            bool visible = TradeManagement.TradeListViewModel.StringEquals(visibleText, LookupString(24776));

            // Nine field names each update the product checkbox keyed by that same name. Any other
            // column sets the checkbox keyed by LookupString(36176) to true. That is the first,
            // collapsed entry built in BuildProductItems.
            if (TradeManagement.TradeListViewModel.StringEquals(Trading.TradeGridViewModel.GetColumnFieldName(column), LookupString(72444)))
                SetCheckBoxChecked(ProductInfo, (string)LookupString(72444), visible);
            else if (TradeManagement.TradeListViewModel.StringEquals(Trading.TradeGridViewModel.GetColumnFieldName(column), LookupString(106820)))
                SetCheckBoxChecked(ProductInfo, (string)LookupString(106820), visible);
            else if (TradeManagement.TradeListViewModel.StringEquals(Trading.TradeGridViewModel.GetColumnFieldName(column), LookupString(276034)))
                SetCheckBoxChecked(ProductInfo, (string)LookupString(276034), visible);
            else if (TradeManagement.TradeListViewModel.StringEquals(Trading.TradeGridViewModel.GetColumnFieldName(column), LookupString(276044)))
                SetCheckBoxChecked(ProductInfo, (string)LookupString(276044), visible);
            else if (TradeManagement.TradeListViewModel.StringEquals(Trading.TradeGridViewModel.GetColumnFieldName(column), LookupString(30430)))
                SetCheckBoxChecked(ProductInfo, (string)LookupString(30430), visible);
            else if (TradeManagement.TradeListViewModel.StringEquals(Trading.TradeGridViewModel.GetColumnFieldName(column), LookupString(30450)))
                SetCheckBoxChecked(ProductInfo, (string)LookupString(30450), visible);
            else if (TradeManagement.TradeListViewModel.StringEquals(Trading.TradeGridViewModel.GetColumnFieldName(column), LookupString(30496)))
                SetCheckBoxChecked(ProductInfo, (string)LookupString(30496), visible);
            else if (TradeManagement.TradeListViewModel.StringEquals(Trading.TradeGridViewModel.GetColumnFieldName(column), LookupString(276058)))
                SetCheckBoxChecked(ProductInfo, (string)LookupString(276058), visible);
            else if (TradeManagement.TradeListViewModel.StringEquals(Trading.TradeGridViewModel.GetColumnFieldName(column), LookupString(276068)))
                SetCheckBoxChecked(ProductInfo, (string)LookupString(276068), visible);
            else
                SetCheckBoxChecked(ProductInfo, (string)LookupString(36176), true);

            // The column's own visibility follows the saved value whichever checkbox branch ran
            // above.
            SetColumnVisible(column, visible);
            // A missing width gives 75. For example, a config whose width node is empty yields
            // width 75 and, with an empty index node, visible index -1.
            SetColumnWidth(column, IsEmptyString(widthText) ? 75 : ToScaledPixels(widthText));
            SetColumnVisibleIndex(column, visibleIndex);
        }

        /// <summary>
        /// Replaces RecInfo with a new collection of twelve entries. Each entry uses one resource
        /// string for both text arguments and starts with false, so any earlier ticks are lost.
        /// </summary>
        private void BuildReceiveItems()
        {
            RecInfo = new System.Collections.ObjectModel.ObservableCollection<CheckBoxData>();
            RecInfo.Add(new CheckBoxData((string)LookupString(63576), false, (string)LookupString(63576)));
            RecInfo.Add(new CheckBoxData((string)LookupString(64054), false, (string)LookupString(64054)));
            RecInfo.Add(new CheckBoxData((string)LookupString(64066), false, (string)LookupString(64066)));
            RecInfo.Add(new CheckBoxData((string)LookupString(64078), false, (string)LookupString(64078)));
            RecInfo.Add(new CheckBoxData((string)LookupString(64092), false, (string)LookupString(64092)));
            RecInfo.Add(new CheckBoxData((string)LookupString(64108), false, (string)LookupString(64108)));
            RecInfo.Add(new CheckBoxData((string)LookupString(64338), false, (string)LookupString(64338)));
            RecInfo.Add(new CheckBoxData((string)LookupString(64132), false, (string)LookupString(64132)));
            RecInfo.Add(new CheckBoxData((string)LookupString(63712), false, (string)LookupString(63712)));
            RecInfo.Add(new CheckBoxData((string)LookupString(64042), false, (string)LookupString(64042)));
            RecInfo.Add(new CheckBoxData((string)LookupString(63728), false, (string)LookupString(63728)));
            RecInfo.Add(new CheckBoxData((string)LookupString(64120), false, (string)LookupString(64120)));
        }

        /// <summary>
        /// Replaces SendInfo with a new collection of eighteen entries. Like the receive list, each
        /// uses one string for both text arguments and starts unchecked.
        /// </summary>
        private void BuildSendItems()
        {
            SendInfo = new System.Collections.ObjectModel.ObservableCollection<CheckBoxData>();
            SendInfo.Add(new CheckBoxData((string)LookupString(64144), false, (string)LookupString(64144)));
            SendInfo.Add(new CheckBoxData((string)LookupString(64156), false, (string)LookupString(64156)));
            SendInfo.Add(new CheckBoxData((string)LookupString(64170), false, (string)LookupString(64170)));
            SendInfo.Add(new CheckBoxData((string)LookupString(64184), false, (string)LookupString(64184)));
            SendInfo.Add(new CheckBoxData((string)LookupString(64196), false, (string)LookupString(64196)));
            SendInfo.Add(new CheckBoxData((string)LookupString(64208), false, (string)LookupString(64208)));
            SendInfo.Add(new CheckBoxData((string)LookupString(64220), false, (string)LookupString(64220)));
            SendInfo.Add(new CheckBoxData((string)LookupString(64232), false, (string)LookupString(64232)));
            SendInfo.Add(new CheckBoxData((string)LookupString(64244), false, (string)LookupString(64244)));
            SendInfo.Add(new CheckBoxData((string)LookupString(64256), false, (string)LookupString(64256)));
            SendInfo.Add(new CheckBoxData((string)LookupString(64268), false, (string)LookupString(64268)));
            SendInfo.Add(new CheckBoxData((string)LookupString(64282), false, (string)LookupString(64282)));
            SendInfo.Add(new CheckBoxData((string)LookupString(64294), false, (string)LookupString(64294)));
            SendInfo.Add(new CheckBoxData((string)LookupString(64306), false, (string)LookupString(64306)));
            SendInfo.Add(new CheckBoxData((string)LookupString(64318), false, (string)LookupString(64318)));
            SendInfo.Add(new CheckBoxData((string)LookupString(64330), false, (string)LookupString(64330)));
            SendInfo.Add(new CheckBoxData((string)LookupString(61848), false, (string)LookupString(61848)));
            SendInfo.Add(new CheckBoxData((string)LookupString(61862), false, (string)LookupString(61862)));
        }

        /// <summary>
        /// Each entry pairs a caption string with a separate key string, and the keys are what
        /// ApplyColumnSettings matches against. Every entry starts with true.
        /// </summary>
        private void BuildProductItems()
        {
            ProductInfo = new System.Collections.ObjectModel.ObservableCollection<CheckBoxData>();
            // This entry is collapsed, so it does not show, yet it is the target of the fallback
            // branch in ApplyColumnSettings.
            ProductInfo.Add(new CheckBoxData((string)LookupString(74236), true, Visibility.Collapsed, true, (string)LookupString(36176)));
            ProductInfo.Add(new CheckBoxData((string)LookupString(72452), true, (string)LookupString(72444)));
            ProductInfo.Add(new CheckBoxData((string)LookupString(276438), true, (string)LookupString(30496)));
            ProductInfo.Add(new CheckBoxData((string)LookupString(74802), true, (string)LookupString(106820)));
            ProductInfo.Add(new CheckBoxData((string)LookupString(74280), true, (string)LookupString(276034)));
            ProductInfo.Add(new CheckBoxData((string)LookupString(74814), true, (string)LookupString(276044)));
            ProductInfo.Add(new CheckBoxData((string)LookupString(276450), true, (string)LookupString(30430)));
            ProductInfo.Add(new CheckBoxData((string)LookupString(74822), true, (string)LookupString(30450)));
            ProductInfo.Add(new CheckBoxData((string)LookupString(276458), true, (string)LookupString(276058)));
            ProductInfo.Add(new CheckBoxData((string)LookupString(74298), true, (string)LookupString(276068)));
            ProductInfo.Add(new CheckBoxData((string)LookupString(276470), true, (string)LookupString(275842)));
        }

        /// <summary>
        /// Casts the item to FieldItem, so any other type throws InvalidCastException. It returns
        /// true when the caption equals one fixed resource string.
        /// </summary>
        private static bool FieldItemMatches(object item)
        {
            return TradeManagement.TradeListViewModel.StringEquals(GetFieldCaption((FieldItem)item), LookupString(61008));
        }

        /// <summary>
        /// Applies the same caption test as FieldItemMatches.
        /// </summary>
        private static bool FieldItemMatchesAlt(object item)
        {
            return TradeManagement.TradeListViewModel.StringEquals(GetFieldCaption((FieldItem)item), LookupString(61008));
        }

        /// <summary>
        /// The string inequality operator compares by value, and two nulls count as equal.
        /// </summary>
        internal static bool StringNotEquals(object left, object right)
        {
            return (string)left != (string)right;
        }

        /// <summary>
        /// Every resource string in this class goes through here. Callers cast the returned object
        /// to string.
        /// </summary>
        internal static object LookupString(int index)
        {
            return Resources2.ResourceLookup.GetString2(index);
        }

        /// <summary>
        /// Raises PropertyChanged on the given view model. The argument must be a
        /// BillSettingsViewModel.
        /// </summary>
        internal static void RaisePropertyChangedByName(object viewModel, object propertyName)
        {
            ((BillSettingsViewModel)viewModel).RaisePropertyChanged((string)propertyName);
        }

        internal static void InitializeDependencies()
        {
            Startup.Initializer.Warmup();
        }

        /// <summary>
        /// Sets Title on any ZenmetraViewModel, not only this class.
        /// </summary>
        internal static void SetTitle(object viewModel, object title)
        {
            ((ZenmetraViewModel)viewModel).Title = (string)title;
        }

        /// <summary>
        /// Returns the setting's MarginLeft as an object. Callers must know its underlying type.
        /// </summary>
        internal static object GetMarginLeft(object setting)
        {
            return ((DeliveryBillSettingInfo)setting).MarginLeft;
        }

        /// <summary>
        /// A null argument throws NullReferenceException rather than returning 0.
        /// </summary>
        internal static int GetStringLength(object text)
        {
            return ((string)text).Length;
        }

        internal static double ParseDouble(object text)
        {
            return Convert.ToDouble((string)text);
        }

        /// <summary>
        /// Returns the setting's MarginTop as an object, like GetMarginLeft.
        /// </summary>
        internal static object GetMarginTop(object setting)
        {
            return ((DeliveryBillSettingInfo)setting).MarginTop;
        }

        /// <summary>
        /// Passes the value to GetShopDataPath and returns its result unchanged.
        /// </summary>
        internal static object ResolveValue(object value)
        {
            return ShopDataLoader.DataTableImporter.GetShopDataPath(value);
        }

        /// <summary>
        /// True for both null and "". A non-string argument throws InvalidCastException.
        /// </summary>
        internal static bool IsEmptyString(object text)
        {
            return string.IsNullOrEmpty((string)text);
        }

        /// <summary>
        /// File.Exists returns false instead of throwing for null, empty or unreachable paths.
        /// </summary>
        internal static bool FileExists(object path)
        {
            return File.Exists((string)path);
        }

        /// <summary>
        /// With XmlResolver set to null, the load does not fetch external resources that the
        /// document references. Load still throws on a missing file or malformed XML.
        /// </summary>
        internal static void LoadXmlFile(object document, object path)
        {
            XmlDocument xmlDocument = (XmlDocument)document;
            xmlDocument.XmlResolver = null;
            xmlDocument.Load((string)path);
        }

        /// <summary>
        /// Returns null when the document has no root element, for example before any load.
        /// </summary>
        internal static object GetDocumentElement(object document)
        {
            return ((XmlDocument)document).DocumentElement;
        }
    }
}
