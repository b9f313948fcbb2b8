namespace Zenmetra
{
    using DevExpress.Xpf.Grid;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Markup;
    using Zenmetra.Controls;
    using Zenmetra.ViewModels;

    /// <summary>
    /// Shared shop-list window. Instance and ShowWin always hand out the same static window.
    /// </summary>
    public class MatrixShopList : BaseWindow, IComponentConnector
    {
        private static MatrixShopList instance = null;
        internal System.Windows.Controls.Button btnDownload;
        internal System.Windows.Controls.Button btnDelete;
        internal Hyperlink linkAddOtherShop;
        internal GridControl gcShopList;
        internal TableView gvShops;
        private bool _contentLoaded;
        private MatrixShopListModel _vm;

        [MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (!this._contentLoaded)
            {
                this._contentLoaded = true;
                System.Uri resourceLocator = new System.Uri("Views/MatrixShopList.xaml", UriKind.Relative);
                Application.LoadComponent(this, resourceLocator);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining), GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode]
        internal Delegate CreateEventHandler(Type delegateType, string handler)
        {
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

        [MethodImpl(MethodImplOptions.NoInlining), DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            // Ids 1 to 5 map to the named elements in the markup. Any other id falls through and
            // marks the content as loaded.
            switch (connectionId)
            {
                case 1:
                    this.btnDownload = (System.Windows.Controls.Button) target;
                    return;

                case 2:
                    this.btnDelete = (System.Windows.Controls.Button) target;
                    return;

                case 3:
                    this.linkAddOtherShop = (Hyperlink) target;
                    return;

                case 4:
                    this.gcShopList = (GridControl) target;
                    return;

                case 5:
                    this.gvShops = (TableView) target;
                    return;
            }
            this._contentLoaded = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal MatrixShopListModel GetViewModel()
        {
            // Returns null until SetViewModel has run.
            return this._vm;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetViewModel(MatrixShopListModel value)
        {
            this._vm = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static MatrixShopList()
        {
            instance = null;
        }

        public static MatrixShopList Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                MatrixShopList list;
                // Built lazily on the first read and centred on screen. Every later read returns
                // that same window.
                if (instance == null)
                {
                    list = new MatrixShopList();
                    list.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    instance = list;
                }
                return instance;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowWin()
        {
            // If the window is already visible, it only takes focus, so repeated calls never open
            // a second list.
            if (Instance.Visibility == Visibility.Visible)
            {
                Instance.Focus();
            }
            else
            {
                // Otherwise the window is hidden or was never shown, so it is shown now.
                Instance.Show();
            }
        }
    }
}
