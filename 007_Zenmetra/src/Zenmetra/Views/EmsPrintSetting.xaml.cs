namespace Zenmetra.Views
{
    using System.Windows;
    using Zenmetra.Controls;
    using Zenmetra.ViewModels;
    
    
    /// <summary>
    /// EmsPrintSetting
    /// </summary>
    public partial class EmsPrintSetting : Zenmetra.Controls.BaseWindow, System.Windows.Markup.IComponentConnector
    {
    }
}
