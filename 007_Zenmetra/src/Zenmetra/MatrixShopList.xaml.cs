/*
 * Keeps one shared shop-list window per process and opens it on request, backed by a
 * MatrixShopListModel that serves as its binding source. The static Instance property creates the
 * window lazily on first access and centers it on screen. ShowWin goes through Instance, so it
 * creates the window when needed and then shows it or brings it to focus.
 */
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

    public partial class MatrixShopList : BaseWindow
    {
        /// <summary>
        /// Shared window returned by Instance; stays null until the first read of Instance.
        /// </summary>
        private static MatrixShopList instance = null;
        private MatrixShopListModel _vm;

        [MethodImpl(MethodImplOptions.NoInlining), GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode]
        internal Delegate CreateEventHandler(Type delegateType, string handler)
        {
            // Binds the method named by handler on this window to the given delegate type;
            // Delegate.CreateDelegate throws if no matching method exists.
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

        public MatrixShopList()
        {
            InitializeComponent();
            // The view model is stored before DataContext is set, because GetViewModel only
            // returns the field and would give null otherwise.
            SetViewModel(new MatrixShopListModel());
            DataContext = GetViewModel();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal MatrixShopListModel GetViewModel()
        {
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
                // Only the first access builds and centers the window; later reads return the same
                // object unchanged.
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
            // A visible window is only focused, so repeated calls do not call Show again on an
            // open window.
            if (Instance.Visibility == Visibility.Visible)
            {
                Instance.Focus();
            }
            else
            {
                Instance.Show();
            }
        }
    }
}
