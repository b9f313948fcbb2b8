/*
 * Exposes a single floating-ball window, created lazily on first use of Instance and driven by a
 * FloatBallViewModel set as its DataContext.
 */
using System.Windows;
using System.Windows.Input;
using Zenmetra.ViewModels;

namespace Zenmetra
{
    /// <summary>
    /// 浮动球
    /// </summary>
    public partial class FloatBall : Window
    {
        private static readonly object m_lockObj = new object();
        private static FloatBall m_instance;
        private FloatBallViewModel m_viewModel;

        /// <summary>
        /// 单例
        /// </summary>
        public static FloatBall Instance
        {
            get
            {
                if (m_instance == null)
                {
                    // The repeat null check inside the lock keeps a thread that waited here from
                    // creating a second window.
                    lock (m_lockObj)
                    {
                        if (m_instance == null)
                        {
                            m_instance = new FloatBall();
                        }
                    }
                }
                return m_instance;
            }
        }

 
        /// <summary>
        /// 构造
        /// </summary>
        private FloatBall()
        {
            InitializeComponent();
            // Runs after InitializeComponent, since the view model receives MoverBorder, which
            // that call creates.
            this.m_viewModel = new FloatBallViewModel(this, MoverBorder);
            this.DataContext = this.m_viewModel;
            m_instance = this;
        }

        private void PPath_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
