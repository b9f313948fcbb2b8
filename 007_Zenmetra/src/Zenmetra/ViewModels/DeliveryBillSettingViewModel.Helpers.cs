using System.Windows;
namespace Zenmetra.ViewModels
{
    // One-line wrappers that the other pieces of this class use.
    partial class DeliveryBillSettingViewModel
    {
        internal static void NotifyPropertyChangedOf(object viewModel, object propertyName) => ((DeliveryBillSettingViewModel)viewModel).RaisePropertyChanged((string)propertyName);
        internal static bool IsStringEmpty(object c) => string.IsNullOrEmpty((string)c);
        internal static bool IsStringDifferent(object c, object d) => (string)c != (string)d;
        internal static object JoinStrings(object c, object d) => string.Concat((string)c, (string)d);
        internal static void SetShoplistSelectedItem(object c, object d) => ((ShoplistBindingViewModel)c).ShoplistSelectedItem = (LoginInfo)d;
        internal static MessageBoxResult ShowMessageBoxWithOptions(object text, object caption, MessageBoxButton button, MessageBoxImage image) => MessageBox.Show((string)text, (string)caption, button, image);
    }
}
