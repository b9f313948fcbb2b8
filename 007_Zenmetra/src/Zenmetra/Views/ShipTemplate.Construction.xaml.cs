namespace Zenmetra.Views
{
    #region

    using System;
    using System.Drawing;
    using System.Printing;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;

    using DevExpress.Xpf.Editors;

    using Zenmetra.Controls;
    using Zenmetra.DAL;
    using Zenmetra.ViewModels;

    using Rectangle = System.Drawing.Rectangle;
    using Color = System.Windows.Media.Color;
    using DashStyles = System.Windows.Media.DashStyles;
    using FontFamily = System.Windows.Media.FontFamily;
    using Image = System.Windows.Controls.Image;
    using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
    using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;
    using DragEventArgs = System.Windows.DragEventArgs;
    using MouseEventArgs = System.Windows.Input.MouseEventArgs;
    using Zenmetra.Models;

    #endregion

    /// <summary>
    /// ShipTemplate.xaml 的交互逻辑
    /// </summary>
    public partial class ShipTemplate : BasicWindow
    {

        #region Constructors

        static ShipTemplate()
        {
            registryValue = global::App.Dashboard.MainWindowViewModel.ReadRegistryValue(GetResourceString(21268), GetResourceString(21340), "");
            if (registryValue == null || ThreePlTradeViewModel.IsNullOrEmptyText(registryValue.ToString()))
            {
                cachedText = (string)Diffusion.DiffusionEffect.GetDataRootPath();
            }
            else
            {
                cachedText = (string)DeliveryTBAdvanceViewModel.CombinePath(registryValue.ToString(), GetResourceString(21374));
            }

            logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        }

        public ShipTemplate()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        internal static object GetResourceString(int id)
        {
            return global::Resources2.ResourceLookup.GetString2(id);
        }

        /// <summary>
        /// Fills the printer, colour and font lists that the toolbar handlers read.
        /// </summary>
        private void InitControls()
        {
            printServer = new PrintServer();
            printerNames = new System.Collections.Generic.List<string>();
            foreach (var queue in printServer.GetPrintQueues())
            {
                printerNames.Add(queue.FullName);
            }
            PrintersComboBox.ItemsSource = printerNames;
            propertyInfos = typeof(Colors).GetProperties();
            ComboBoxFontColor.ItemsSource = propertyInfos;
            ComboBoxFontColor.DisplayMemberPath = "Name";
            ComboBoxFontColor.SelectedItem = System.Array.Find(propertyInfos, MatchesDefaultText);
            var families = new System.Collections.Generic.List<string>();
            foreach (var family in Fonts.SystemFontFamilies)
            {
                families.Add(family.Source);
            }
            ComboBoxFontFamliy.ItemsSource = families;
        }

        private bool MatchesPrinterName(string content)
        {
            return content.Equals((string)GetPrinterName(hotPrintSetting));
        }

        private static bool MatchesDefaultText(object content)
        {
            return ((string)GetMemberName(content)).Equals("Zenmetra");
        }

        private static bool IsVisible(object column)
        {
            return GetColumnVisibility(column) == Visibility.Visible;
        }

        private static int GetIndex(object column)
        {
            return GetColumnDisplayIndex(column);
        }

        private void OnCustomerTextBoxKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                CustomerPopup.IsOpen = false;
            }
        }

        private void HideCustomerPopupOnClick(object sender, MouseButtonEventArgs e)
        {
            CustomerPopup.IsOpen = false;
        }

        #endregion
    }

    /// <summary>
    /// ShipTemplate.xaml 的交互逻辑
    /// </summary>
    public partial class ShipTemplate
    {
        #region Methods

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateEventDelegate(System.Type delegateType, string handler)
        {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        #endregion
    }
}
