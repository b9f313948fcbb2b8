/*
 * Acts as a maximize/restore toggle for the window that hosts it. The window is found by walking
 * up the visual tree, and its SizeChanged event is hooked when it is first found. Loading,
 * clicking and each window resize all run one refresh method, which sets the button's template and
 * tooltip from the window's state.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zenmetra.Controls
{
    /// <summary>
    /// ButtonMaximized.xaml 的交互逻辑
    /// </summary>
    public partial class ButtonMaximized : UserControl
    {
        private Window _win;
        private ControlTemplate _normalTemplate;
        private ControlTemplate _maxTemplate;
        public ButtonMaximized()
        {
                  InitializeComponent();
                  this.Loaded += ButtonMaximized_Loaded;
        }

        void ButtonMaximized_Loaded(object sender, RoutedEventArgs e)
        {
                  // Passing nulls works because the handler ignores both arguments; this sets the
                  // first look and, through Win, hooks the window's resizes.
                  ButtonMaximized_SizeChanged(null, null);
        }

        /// <summary>
        /// While no ancestor Window exists, the search repeats on every access; SizeChanged is
        /// attached only when the window is first found, so it is subscribed once.
        /// </summary>
        private Window Win
        {
                  get
                  {
                            if (_win == null)
                            {
                                      _win = VisualTreeSearch.VisualTreeFinder.FindAncestor<Window>(this);

                                      if (_win != null)
                                      {
                                                _win.SizeChanged += ButtonMaximized_SizeChanged;
                                      }
                            }
                            return _win;
                  }
        }

        private void ButtonMaximized_Click(object sender, RoutedEventArgs e)
        {
                  if (Win != null)
                  {
                            // Any state other than Maximized, Minimized included, goes to
                            // Maximized.
                            if(Win.WindowState != System.Windows.WindowState.Maximized)
                            {
                                      Win.WindowState = System.Windows.WindowState.Maximized;
                            }
                            else
                            {
                                      Win.WindowState = System.Windows.WindowState.Normal;
                            }
                            // Refreshes the look at once rather than waiting for the window's
                            // SizeChanged.
                            ButtonMaximized_SizeChanged(null, null);
                  }
        }

        /// <summary>
        /// Each template is cached after the first non-null lookup; FindResource throws if the key
        /// is not found.
        /// </summary>
        ControlTemplate maxTemplate
        {
                  get
                  {
                            if (_maxTemplate == null)
                                      _maxTemplate = this.FindResource("MaximizeButtonTemplate") as ControlTemplate;
                            return _maxTemplate;
                  }
        }
        ControlTemplate normalTemplate
        {
                  get
                  {
                            if (_normalTemplate == null)
                                      _normalTemplate = this.FindResource("NormalButtonTemplate") as ControlTemplate;
                            return _normalTemplate;
                  }
        }

        private void ButtonMaximized_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (Win != null)
                {
                    if (Win.WindowState == System.Windows.WindowState.Maximized)
                    {
                        // The tooltip records the current look, so the template is swapped only
                        // when the state really changed; a maximized window shows the restore
                        // template.
                        if(btnMax.ToolTip == null || btnMax.ToolTip.ToString() != "向下还原")
                        {
                         btnMax.Template = normalTemplate;
                         btnMax.ToolTip = "向下还原";
                        }
                    }
                    else if (Win.WindowState == System.Windows.WindowState.Normal)
                    {
                        // A Minimized window matches neither branch and keeps its last look.
                        if(btnMax.ToolTip == null || btnMax.ToolTip.ToString() != "最大化")
                        {
                            btnMax.Template = maxTemplate;
                            btnMax.ToolTip = "最大化";
                        }
                    }
                }
        }

    }
}
