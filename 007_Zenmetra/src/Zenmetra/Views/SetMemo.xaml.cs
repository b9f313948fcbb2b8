/*
 * Window that wraps the given member list in a remark view model and binds it as the data context
 * for its XAML.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Models;
using Zenmetra.Controls;
using MemberRemarks;

namespace Zenmetra.Views
{
    /// <summary>
    /// SetMemo.xaml 的交互逻辑
    /// </summary>
    public partial class SetMemo : BaseWindow
    {
        public SetMemo(List<HisMemberInfo> list)
        {
            InitializeComponent();
            MemberRemarkViewModel memo = new MemberRemarkViewModel(list);
            DataContext = memo; 
        }
        
    }
}
