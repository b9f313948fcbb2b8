#pragma warning disable 1591

namespace Zenmetra.Views {
    
    
    /// <summary>
    /// ProcessIssueTrade
    /// </summary>
    public partial class ProcessIssueTrade : Zenmetra.Controls.BaseWindow, System.Windows.Markup.IComponentConnector {
        
        
        #line 165 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal Zenmetra.Views.ProcessIssueTrade _win;
        
        #line default
        #line hidden
        
        
        #line 179 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal DevExpress.Xpf.Grid.GridControl GcPackage;
        
        #line default
        #line hidden
        
        
        #line 205 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColCreateTime;
        
        #line default
        #line hidden
        
        
        #line 219 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColPackageId;
        
        #line default
        #line hidden
        
        
        #line 232 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColBuyerRemark;
        
        #line default
        #line hidden
        
        
        #line 248 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColDlyBillStatus;
        
        #line default
        #line hidden
        
        
        #line 262 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColShipBillStatus;
        
        #line default
        #line hidden
        
        
        #line 275 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColShipStatus;
        
        #line default
        #line hidden
        
        
        #line 293 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal DevExpress.Xpf.Grid.GridControl GcPackItem;
        
        #line default
        #line hidden
        
        
        #line 305 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColTradeNo;
        
        #line default
        #line hidden
        
        
        #line 318 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColGoodsName;
        
        #line default
        #line hidden
        
        
        #line 336 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColGoodsId;
        
        #line default
        #line hidden
        
        
        #line 352 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColSellCode;
        
        #line default
        #line hidden
        
        
        #line 369 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColDealCount;
        
        #line default
        #line hidden
        
        
        #line 386 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColStockAttr;
        
        #line default
        #line hidden
        
        
        #line 398 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColDealPrice;
        
        #line default
        #line hidden
        
        
        #line 414 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColAdjustPrice;
        
        #line default
        #line hidden
        
        
        #line 429 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColDiscountFee1;
        
        #line default
        #line hidden
        
        
        #line 441 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColRefundState;
        
        #line default
        #line hidden
        
        
        #line 455 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColRefundStateDesc;
        
        #line default
        #line hidden
        
        
        #line 473 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColOriginalName;
        
        #line default
        #line hidden
        
        
        #line 487 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal DevExpress.Xpf.Grid.GridControl GcOpLog;
        
        #line default
        #line hidden
        
        
        #line 498 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColOpLogId;
        
        #line default
        #line hidden
        
        
        #line 510 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColOpId;
        
        #line default
        #line hidden
        
        
        #line 522 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColOpDesc;
        
        #line default
        #line hidden
        
        
        #line 540 "..\..\..\Views\ProcessIssueTrade.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColOpTime;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Zenmetra;component/views/processissuetrade.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\Views\ProcessIssueTrade.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this._win = ((Zenmetra.Views.ProcessIssueTrade)(target));
            return;
            case 2:
            this.GcPackage = ((DevExpress.Xpf.Grid.GridControl)(target));
            return;
            case 3:
            this.ColCreateTime = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 4:
            this.ColPackageId = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 5:
            this.ColBuyerRemark = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 6:
            this.ColDlyBillStatus = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 7:
            this.ColShipBillStatus = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 8:
            this.ColShipStatus = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 9:
            this.GcPackItem = ((DevExpress.Xpf.Grid.GridControl)(target));
            return;
            case 10:
            this.ColTradeNo = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 11:
            this.ColGoodsName = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 12:
            this.ColGoodsId = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 13:
            this.ColSellCode = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 14:
            this.ColDealCount = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 15:
            this.ColStockAttr = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 16:
            this.ColDealPrice = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 17:
            this.ColAdjustPrice = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 18:
            this.ColDiscountFee1 = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 19:
            this.ColRefundState = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 20:
            this.ColRefundStateDesc = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 21:
            this.ColOriginalName = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 22:
            this.GcOpLog = ((DevExpress.Xpf.Grid.GridControl)(target));
            return;
            case 23:
            this.ColOpLogId = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 24:
            this.ColOpId = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 25:
            this.ColOpDesc = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 26:
            this.ColOpTime = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
