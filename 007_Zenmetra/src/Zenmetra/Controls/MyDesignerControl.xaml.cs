/*
 * Embeds a Windows Forms DesignerControl in this WPF control by wrapping it in a WindowsFormsHost
 * and adding the host to MStackPanel when the control is constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zenmetra.Controls
{
    /// <summary>
    /// MyDesignerControl.xaml 的交互逻辑
    /// </summary>
    public partial class MyDesignerControl : UserControl
    {
        public MyDesignerControl()
        {
            InitializeComponent();
            //实例化一个windows窗体    
            System.Windows.Forms.Integration.WindowsFormsHost windowsFormsHost1 = new System.Windows.Forms.Integration.WindowsFormsHost();
            DesignerControl dnc = new DesignerControl();
            //将windows窗体的object属性设置为yourControl，也就是你创建的控件    
            windowsFormsHost1.Child = dnc;
            // This works only after InitializeComponent, because MStackPanel is created from the
            // XAML.
            MStackPanel.Children.Add(windowsFormsHost1);

        }
    }
}
