/*
 * Keeps references to the member page's grid controls, which the view assigns, and prepares the
 * page through Init. Init runs LoadColumns and then ApplyViewRowStyle.
 */
using System.Runtime.CompilerServices;
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.LayoutControl;
using System.Windows;


using System.Windows.Controls;
using System.Data.Sql;

using DevExpress.Data;
using DevExpress.Export;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;
using Zenmetra.Models;
using Zenmetra.Controls;
using Zenmetra.BLL;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// MemberPageViewModel是MVVM模式中针对MemberPageView视图的视图模型部分。
    /// 通过属性绑定将MemberPageViewModel中的数据与MemberPageView视图相关联，并且通过命令和变更通知实现两部分间的交互。
    /// </summary>
    public partial class MemberPageViewModel : BaseSubPageViewModel
    {
        public MemberPageViewModel()
        {

        }

        /// <summary>
        /// Set by the view to its member grid. It stays null until assigned.
        /// </summary>
        public GridControl GridMember
        {
            get;
            set;
        }
        public GridControl MemberReceiveDetail { get; set; }
        public GridControl MemberTrderDetail { get; set; }

        //外部加载控件后 执行
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Init()
        {
            // Synchronized locks on this instance for the whole call. Concurrent Init calls on one
            // view model therefore run one after the other, and each one sets columns before row
            // style.
            LoadColumns();

            ApplyViewRowStyle();
        }
    }
}
