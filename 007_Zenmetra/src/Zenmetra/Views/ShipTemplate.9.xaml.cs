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
    public partial class ShipTemplate : BasicWindow, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {

        #region Constructors

        static ShipTemplate()
        {
            registryValue = ReadRegistryValue(GetResourceString(21268), GetResourceString(21340), "");
            if (registryValue == null || IsNullOrEmptyText(registryValue.ToString()))
            {
                souiShniXVa = (string)GetDataRootPath();
            }
            else
            {
                souiShniXVa = (string)CombinePath(registryValue.ToString(), GetResourceString(21374));
            }

            logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);;
        }

        #endregion

        #region Methods

        internal static object GetResourceString(int id)
        {
            return global::Resources2.ResourceLookup.GetString2(id);
        }

        private bool MatchesPrinterName(string content)
        {
            return content.Equals((string)GetPrinterName(PQwit0Ldd7l));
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
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (this.isLoadingTemplate)
            {
                return;
            }
            this.isLoadingTemplate = true;
            System.Uri resourceLocater = new System.Uri("/Views/ShipTemplate.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateEventDelegate(System.Type delegateType, string handler)
        {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this._win = ((Zenmetra.Views.ShipTemplate)(target));
                    return;
                case 3:
                this.ToolBar = ((System.Windows.Controls.ToolBar)(target));
                return;
                case 4:
                ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.BuildPrintLayout);
                return;
                case 5:
                ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnDeleteClick);
                return;
                case 6:
                ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.PrintClicked);
                return;
                case 7:
                ((System.Windows.Controls.Button)(target)).Click += new System.Windows.RoutedEventHandler(this.OnToolBarButtonClick);
                return;
                case 8:
                this.ComboBoxFontColor = ((System.Windows.Controls.ComboBox)(target));
                this.ComboBoxFontColor.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnFontColorChanged);
                return;
                case 9:
                this.ComboBoxFontFamliy = ((System.Windows.Controls.ComboBox)(target));
                this.ComboBoxFontFamliy.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnFontFamilyChanged);
                return;
                case 10:
                this.ComboBoxFontSize = ((System.Windows.Controls.ComboBox)(target));
                this.ComboBoxFontSize.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.ComboBoxFontSize_SelectionChanged);
                return;
                case 11:
                this.CheckBoxLeft = ((System.Windows.Controls.RadioButton)(target));
                this.CheckBoxLeft.Click += new System.Windows.RoutedEventHandler(this.CheckBoxLeft_CheckedChanged);
                return;
                case 12:
                this.CheckBoxMiddle = ((System.Windows.Controls.RadioButton)(target));
                this.CheckBoxMiddle.Click += new System.Windows.RoutedEventHandler(this.CheckBoxLeft_CheckedChanged);
                return;
                case 13:
                this.CheckBoxRight = ((System.Windows.Controls.RadioButton)(target));
                this.CheckBoxRight.Click += new System.Windows.RoutedEventHandler(this.CheckBoxLeft_CheckedChanged);
                return;
                case 14:
                this.CheckBoxBlod = ((System.Windows.Controls.CheckBox)(target));
                this.CheckBoxBlod.Click += new System.Windows.RoutedEventHandler(this.FontsBlod_Checked);
                return;
                case 15:
                this.CheckBoxItaly = ((System.Windows.Controls.CheckBox)(target));
                this.CheckBoxItaly.Click += new System.Windows.RoutedEventHandler(this.FontsBlod_Checked);
                return;
                case 16:
                this.SpinEditToWidth = ((DevExpress.Xpf.Editors.SpinEdit)(target));
                return;
                case 17:
                this.SpinEditToHeight = ((DevExpress.Xpf.Editors.SpinEdit)(target));
                return;
                case 18:
                this.PrintersComboBox = ((System.Windows.Controls.ComboBox)(target));
                this.PrintersComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.OnFontComboBoxSelectionChanged);
                return;
                case 19:
                this.tvParameters = ((System.Windows.Controls.TreeView)(target));
                return;
                case 21:
                this.Canvas = ((System.Windows.Controls.Canvas)(target));
                this.Canvas.Drop += new System.Windows.DragEventHandler(this.OnDrop);
                return;
                case 22:
                this.Popup = ((System.Windows.Controls.Primitives.Popup)(target));
                return;
                case 23:
                this.FlowLayoutControl = ((DevExpress.Xpf.LayoutControl.FlowLayoutControl)(target));
                return;
                case 24:
                this.CustomerPopup = ((System.Windows.Controls.Primitives.Popup)(target));
                return;
                case 25:
                this.CustomerTextBox = ((System.Windows.Controls.TextBox)(target));
                this.CustomerTextBox.KeyUp += new System.Windows.Input.KeyEventHandler(this.OnCustomerTextBoxKeyDown);
                return;
            }
            this.isLoadingTemplate = true;
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 2:
                    ((System.Windows.Controls.CheckBox)(target)).Click += new System.Windows.RoutedEventHandler(this.OnCheckBoxChanged);
                    break;
                case 20:
                    ((System.Windows.Controls.Border)(target)).DragOver += new System.Windows.DragEventHandler(this.HandleDragOver);
                    ((System.Windows.Controls.Border)(target)).MouseMove += new System.Windows.Input.MouseEventHandler(this.HandleMouseMoveDrag);
                    ((System.Windows.Controls.Border)(target)).Drop += new System.Windows.DragEventHandler(this.HandleDragLeave);
                    break;
            }
        }

        #endregion
    }
}
