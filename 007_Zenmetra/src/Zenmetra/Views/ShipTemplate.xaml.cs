/*
 * Serves as a print template designer window that rebuilds its canvas from a saved hot-print
 * setting. On load, Window_Loaded runs four steps in order: it strips adorners from the canvas
 * children, fills the parameter tree with printable fields, initialises the controls, and then
 * renders the stored template. RenderTemplate keeps the loaded setting in hotPrintSetting. It
 * matches the saved printer against printerNames and re-adds tables, guide lines, barcodes, QR
 * codes, images and field labels at their stored positions.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Printing;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.LayoutControl;
using log4net;
using Notifications;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    public partial class ShipTemplate : BasicWindow
    {
        private static object registryValue;
        private static string cachedText;
        private static readonly ILog logger;
        private bool isDragging;
        private PrintServer printServer;
        private System.Windows.Point mouseDownPoint;
        private Border dragSourceBorder;
        private Border DragTargetBorder;
        private UIElement draggedElement;
        private System.Windows.Point lastMousePosition;
        private bool isDragging2;
        private System.Windows.Point DragStartPoint;
        private StatisticStayView selectedElement;
        private PropertyInfo[] propertyInfos;
        private AdornerLayer adornerLayer;
        private TableRow CurrentRow;
        private FlowDocument document;
        private List<ShipTestValue> shipTestValues;
        /// <summary>
        /// RenderTemplate stores the matched printer name here, alongside the combo box selection.
        /// </summary>
        private string SelectedFontValue;
        /// <summary>
        /// List searched by RenderTemplate for the single entry that matches the saved printer.
        /// </summary>
        private List<string> printerNames;
        private FrameworkElement currentElement;
        /// <summary>
        /// Setting loaded by RenderTemplate, or null when the store returned nothing.
        /// </summary>
        private HotPrintSetting hotPrintSetting;
        private string[] cellTexts;
        private bool isLoadingTemplate;

        public ObservableCollection<TextBlockField> SysDlyTemplateList { get; set; }

        /// <summary>
        /// Applies the saved setting to the window. If the store returns null, nothing is drawn and
        /// the spin edits keep their values. Otherwise it sets the paper size, picks the printer,
        /// and then adds elements in a fixed sequence: tables, lines, barcodes, QR codes, images
        /// and finally field labels.
        /// </summary>
        private void RenderTemplate()
        {
            hotPrintSetting = global::App.Printing.HotPrintSettingStore.Load();
            if (hotPrintSetting == null)
            {
                return;
            }
            try
            {
                // The spin edits take decimal values, so the stored paper sizes are cast.
                SpinEditToHeight.Value = (decimal)hotPrintSetting.PaperHeight;
                SpinEditToWidth.Value = (decimal)hotPrintSetting.PaperWidth;
                // The printer is selected only when the print server reports at least one queue.
                // Single needs exactly one match in printerNames; any other count throws, the
                // catch below handles it, and the rest of the drawing is skipped.
                if (printServer.GetPrintQueues().Any())
                {
                    var printers = printerNames;
                    var printFrist = printers.Single(MatchesPrinterName);
                    PrintersComboBox.SelectedItem = printFrist;
                    SelectedFontValue = printFrist;
                }
                //加载表格图形(数据初始化)
                foreach (var table in hotPrintSetting.TableItems)
                {
                    // Only table items whose FieldType equals this resource string are built;
                    // other table items are passed over.
                    if (object.Equals(table.FieldType, GetResourceString(276148)))
                    {
                        var value = new System.Windows.Point(table.Position.X, table.Position.Y);
                        BuildShipGrid(value, table);
                    }
                }
                foreach (var line in hotPrintSetting.LineItems)
                {
                    var startPoint = new System.Windows.Point((double)line.X1, (double)line.Y1);
                    // The (int) cast drops the fraction of X2, so 12.7 becomes 12. Y2 is not
                    // passed.
                    DrawGuideLine(startPoint, line.DashArray, line.StrokeThickness, (int)line.X2);
                }
                foreach (var barcode in hotPrintSetting.BarCodes)
                {
                    var point = new System.Windows.Point(barcode.Position.X, barcode.Position.Y);
                    CreateBarCode(point, barcode.Position.Size, barcode.PropertyName);
                }
                foreach (var qrCode in hotPrintSetting.QrCodes)
                {
                    var point = new System.Windows.Point(qrCode.Position.X, qrCode.Position.Y);
                    // QR codes receive only position and size, while barcodes also receive the
                    // bound PropertyName.
                    CreateQRCode(point, qrCode.Position.Size);
                }
                foreach (var image in hotPrintSetting.Images)
                {
                    var point = new System.Windows.Point(image.Position.X, image.Position.Y);
                    AddImageAt(point, image.Path, image.Position.Size);
                }
                //解析字段
                AddHotFieldLabels(hotPrintSetting.FieldItems);
            }
            catch (System.Exception e)
            {
                // Elements added before the exception stay on the canvas, so a failed load can
                // leave a partly rebuilt template.
                logger.ErrorFormat((string)GetResourceString(308156), e);
            }
        }

        /// <summary>
        /// Only adorners are removed; the children themselves stay on the canvas. The foreach cast
        /// requires every child to be a FrameworkElement.
        /// </summary>
        private void RemoveCanvasElements()
        {
            foreach (FrameworkElement childControl in Canvas.Children)
            {
                childControl.RemoveAdorner();
            }
        }

        #region

        //初始化模板
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Adorners are cleared before RenderTemplate adds new elements, and the tree and
            // controls are ready before the template refers to them.
            RemoveCanvasElements();
            InitTreeView();
            InitControls();
            RenderTemplate();
        }

        //初始化加载树形属性菜单控件
        public void InitTreeView()
        {
            // The tree holds one group containing twelve items.
            List<GroupShipItem> groupShipItems = new List<GroupShipItem>();
            List<ShipPrintItem> shipPrintItems = null;

            // Each item pairs a display Name with a Value and a Description. Several items share
            // the same Value and differ only in Format.
            shipPrintItems = new List<ShipPrintItem>
            {
                new ShipPrintItem { Name = (string)GetResourceString(308364), Value = (string)GetResourceString(308376), Description = (string)GetResourceString(308428) },
                new ShipPrintItem { Name = (string)GetResourceString(308478), Value = (string)GetResourceString(308488), Description = (string)GetResourceString(308538) },
                new ShipPrintItem { Name = (string)GetResourceString(308578), Value = (string)GetResourceString(308588), Description = (string)GetResourceString(308638) },
                new ShipPrintItem { Name = (string)GetResourceString(308678), Value = (string)GetResourceString(308688), Description = (string)GetResourceString(308738) },
                new ShipPrintItem { Name = (string)GetResourceString(308778), Value = (string)GetResourceString(308788), Description = (string)GetResourceString(308838) },
                new ShipPrintItem { Name = (string)GetResourceString(308878), Value = (string)GetResourceString(308890), Description = (string)GetResourceString(308942) },
                new ShipPrintItem { Name = (string)GetResourceString(43348), Value = (string)GetResourceString(308984), Description = (string)GetResourceString(309034) },
                new ShipPrintItem { Name = (string)GetResourceString(309076), Value = (string)GetResourceString(309090), Description = (string)GetResourceString(309148) },
                new ShipPrintItem { Name = (string)GetResourceString(309186), Value = (string)GetResourceString(309090), Description = (string)GetResourceString(309202) },
                new ShipPrintItem { Name = (string)GetResourceString(309242), Value = (string)GetResourceString(309260), Description = (string)GetResourceString(309310), Format = (string)GetResourceString(18984) },
                new ShipPrintItem { Name = (string)GetResourceString(309352), Value = (string)GetResourceString(309260), Description = (string)GetResourceString(309368), Format = (string)GetResourceString(19062) },
                new ShipPrintItem { Name = (string)GetResourceString(309408), Value = (string)GetResourceString(309260), Description = (string)GetResourceString(309426), Format = (string)GetResourceString(19352) },
            };
            var group = new GroupShipItem { Name = (string)GetResourceString(309468), ShipPrintItems = shipPrintItems };
            groupShipItems.Add(group);

            // The list is complete before it is assigned, so the tree binds once; ExpandTreeNodes
            // then opens the nodes.
            tvParameters.ItemsSource = groupShipItems;
            ExpandTreeNodes(tvParameters);
        }
#endregion
    }
}
