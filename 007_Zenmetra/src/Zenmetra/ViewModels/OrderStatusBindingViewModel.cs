/*
 * Builds the order-status menu for binding. The constructor stores the order type and calls
 * InitOrderStatus. InitOrderStatus first rebuilds DicOrderStatusProgress, then adds one
 * CodeNameListItem per status label, pairing the label with the first string of that label's
 * array. The dictionary must be filled before the lookups run, because a missing key makes the
 * indexer throw. The OrderStatus, Status and SelectItem setters raise a change notification only
 * when a different reference is assigned.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Helper;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 订单状态选择，绑定菜单
    /// </summary>
    public class OrderStatusBindingViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Construction runs the whole menu build, so the list is ready as soon as the object
        /// exists.
        /// </summary>
        public OrderStatusBindingViewModel(string orderType)
        {
            _orderType = orderType;
            InitOrderStatus();
        }
        /// <summary>
        /// Backing field for OrderStatus. It is replaced with a new collection each time
        /// InitOrderStatus runs.
        /// </summary>
        private ObservableCollection<CodeNameListItem> _orderStatus;
        /// <summary>
        /// 订单状态
        /// </summary>
        public ObservableCollection<CodeNameListItem> OrderStatus
        {
            get { return _orderStatus; }
            set
            {
                if (_orderStatus != value)
                {
                    _orderStatus = value;
                    RaisePropertyChanged("OrderStatus");
                }
            }
        }
        /// <summary>
        /// Backing field for Status. Nothing in this class fills it, so it stays null until a
        /// caller assigns it.
        /// </summary>
        private ObservableCollection<CodeNameListItem> _status;
        /// <summary>
        /// 子菜单状态
        /// </summary>
        public ObservableCollection<CodeNameListItem> Status
        {
            get { return _status; }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    RaisePropertyChanged("Status");
                }
            }
        }
        /// <summary>
        /// Holds the selected menu item. It is set here only when IsAutoSelectFirst is true during
        /// InitOrderStatus.
        /// </summary>
        private CodeNameListItem _selectItem;

        public CodeNameListItem SelectItem
        {
            get { return _selectItem; }
            set
            {
                if (_selectItem != value)
                {
                    _selectItem = value;
                    RaisePropertyChanged("SelectItem");
                }
            }
        }

        private string _orderType;

        private void InitOrderStatus()
        {
            // This call must come before the lookups below, which index the dictionary it creates.
            EditorDicOrderStatusProgress();
            this.OrderStatus = new ObservableCollection<CodeNameListItem>();
            #region 添加菜单项
            // Each item gets the status label as its first argument and element [0] of that
            // label's array as its second. For example, 待审核 maps to { 制象审核, ... }, which gives
            // CodeNameListItem("待审核", "制象审核").
            this.OrderStatus.Add(new CodeNameListItem("待审核", DicOrderStatusProgress["待审核"][0]));
            this.OrderStatus.Add(new CodeNameListItem("已审核", DicOrderStatusProgress["已审核"][0]));
            this.OrderStatus.Add(new CodeNameListItem("待分货", DicOrderStatusProgress["待分货"][0]));
            this.OrderStatus.Add(new CodeNameListItem("已满足", DicOrderStatusProgress["已满足"][0]));
            this.OrderStatus.Add(new CodeNameListItem("处理中", DicOrderStatusProgress["处理中"][0]));
            this.OrderStatus.Add(new CodeNameListItem("备货完成", DicOrderStatusProgress["备货完成"][0]));
            this.OrderStatus.Add(new CodeNameListItem("已完成", DicOrderStatusProgress["已完成"][0]));


            // Lookups for keys absent from the dictionary would throw KeyNotFoundException, so
            // every label here must have a matching entry.
            this.OrderStatus.Add(new CodeNameListItem("定制中", DicOrderStatusProgress["定制中"][0]));
            this.OrderStatus.Add(new CodeNameListItem("定制完成", DicOrderStatusProgress["定制完成"][0]));
            this.OrderStatus.Add(new CodeNameListItem("客服审核", DicOrderStatusProgress["客服审核"][0]));
            this.OrderStatus.Add(new CodeNameListItem("买家审核", DicOrderStatusProgress["买家审核"][0]));
            this.OrderStatus.Add(new CodeNameListItem("部分发货", DicOrderStatusProgress["部分发货"][0]));

            this.OrderStatus.Add(new CodeNameListItem("已发货", DicOrderStatusProgress["已发货"][0]));
            this.OrderStatus.Add(new CodeNameListItem("已取消", DicOrderStatusProgress["已取消"][0]));
            #endregion

            // This check runs inside the constructor's call chain, so any later assignment to
            // IsAutoSelectFirst does not affect this selection.
            if(IsAutoSelectFirst)   
                this.SelectItem = this.OrderStatus[0]; 
        }

        /// <summary>
        /// Maps each status label to a string array of three or four entries. Menu building reads
        /// only element [0].
        /// </summary>
        private Dictionary<string, string[]> _dicOrderStatusProgress;

        /// <summary>
        /// 订单状态过程，一般工作流会修改这个值
        /// </summary>
        public Dictionary<string, string[]> DicOrderStatusProgress
        {
            get { return _dicOrderStatusProgress; }
            set { _dicOrderStatusProgress = value; }
        }
        /// <summary>
        /// Defaults to false, and only the public setter changes it.
        /// </summary>
        private  bool _isAutoSelectFirst;
        /// <summary>
        /// 自动选择第一个菜单
        /// </summary>
        public bool IsAutoSelectFirst
        {
            get { return _isAutoSelectFirst; }
            set { _isAutoSelectFirst = value; }
        }

        /// <summary>
        /// 编辑订单状态过程，一般工作流会修改这个值
        /// </summary>
        private void EditorDicOrderStatusProgress()
        {

            if (true)
            {
                // A new dictionary is created on every call, replacing any value assigned through
                // the public setter. Dictionary.Add throws on a duplicate key, so each label may
                // appear once.
                this.DicOrderStatusProgress = new Dictionary<string, string[]>();
                this.DicOrderStatusProgress.Add("定制中", new string[] { "客服审核", "生产商审核,销售员审核", "客服审核" });
                this.DicOrderStatusProgress.Add("定制完成", new string[] { "定制完成", "定制完成", "定制完成" });
                this.DicOrderStatusProgress.Add("客服审核", new string[] { "未生产,买家已支付", "未生产,买家已支付", "客服审核" });
                this.DicOrderStatusProgress.Add("买家审核", new string[] { "检查图片下单", "检查图片下单Sender.Body.Receiver.Time", "打印标签" });
                // 状态描述 and 已拒绝 are stored, but InitOrderStatus adds no menu item for them.
                this.DicOrderStatusProgress.Add("状态描述", new string[] { "客服,买家审核", "流程2,3,4,5", "流程会转向3 " ,"流程2"});
                this.DicOrderStatusProgress.Add("部分发货", new string[] { "分配快递/打印快递单/暂存等待物流公司收件", "生成订单发货通知/调仓库打印发货单/分配快递", "打印快递单/暂存等待物流公司收件", "物流公司发出物流发货单数据到集团总仓库" });
                this.DicOrderStatusProgress.Add("已发货", new string[] { "分配快递/打印快递单/暂存等待物流公司收件", "生成订单发货通知/调仓库打印发货单/分配快递", "打印快递单/暂存等待物流公司收件", "物流公司发出物流发货单数据到集团总仓库" });
                this.DicOrderStatusProgress.Add("待审核", new string[] { "制象审核", "制象审核/打印面单/自动生成发货通知", "自动生成发货通知/系统管理员/分配快递" });
                this.DicOrderStatusProgress.Add("已审核", new string[] { "已审核", "已审核", "已审核" });
                this.DicOrderStatusProgress.Add("待分货", new string[] { "计算机检测制象", "计算机制象", "计算机检测分配快递" });
                this.DicOrderStatusProgress.Add("已满足", new string[] { "等待分货", "等待分货", "打印标签" });
                this.DicOrderStatusProgress.Add("处理中", new string[] { "分货，打印面单/生产商打印快递单/审核", "分配快递/打印快递单/暂存等待物流公司收件", "打印快递单/暂存等待物流公司收件", "物流公司发出物流发货单数据到集团总仓库" });
                this.DicOrderStatusProgress.Add("备货完成", new string[] { "生产商打印快递单", "打印快递单/暂存等待物流公司收件", "打印快递单/暂存等待物流公司收件", "物流公司发出物流发货单数据到集团总仓库" });
                this.DicOrderStatusProgress.Add("已完成", new string[] { "已完成", "已完成", "已完成" });
                this.DicOrderStatusProgress.Add("已取消", new string[] { "已取消", "已取消", "已取消" });
                this.DicOrderStatusProgress.Add("已拒绝", new string[] { "已拒绝", "已拒绝", "系统管理员/分配快递" });
            }
        }
    }




}
