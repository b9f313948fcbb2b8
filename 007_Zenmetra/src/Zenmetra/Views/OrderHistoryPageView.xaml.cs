#pragma warning disable 1591

#pragma warning disable 1591

namespace Zenmetra.Views {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Markup;
    using DevExpress.Xpf.Editors;
    using DevExpress.Xpf.Grid;
    using Zenmetra.Common.Models;
    using Zenmetra.Controls;
    using Zenmetra.ViewModels;
    
    
    /// <summary>
    /// OrderHistoryPageView
    /// </summary>
    public class OrderHistoryPageView : Zenmetra.Controls.BasePage, System.Windows.Markup.IComponentConnector {
        
        #pragma warning disable 1591

        public OrderHistoryPageViewModel ViewModel { get; set; }

        private static OrderHistoryPageView Instance;

        private bool _columnsLoaded;

        
        #line 21 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Editors.DateEdit dtFromDate;

        #line default
        #line hidden

        
        #line 31 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Editors.DateEdit dtToDate;

        #line default
        #line hidden

        
        #line 251 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal Zenmetra.Controls.MyGridControl gcTrade;

        #line default
        #line hidden

        
        #line 253 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.TableView gvTrade;

        #line default
        #line hidden

        
        #line 316 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColTradeId;

        #line default
        #line hidden

        
        #line 319 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColShopIdent;

        #line default
        #line hidden

        
        #line 322 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColTradeNo;

        #line default
        #line hidden

        
        #line 325 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColShopType;

        #line default
        #line hidden

        
        #line 328 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColBuyerIdent;

        #line default
        #line hidden

        
        #line 331 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColBuyerName;

        #line default
        #line hidden

        
        #line 334 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColBuyerRemark;

        #line default
        #line hidden

        
        #line 337 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColBuyerEmail;

        #line default
        #line hidden

        
        #line 340 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColReceiverName;

        #line default
        #line hidden

        
        #line 343 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColReceiverState;

        #line default
        #line hidden

        
        #line 346 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColReceiverCity;

        #line default
        #line hidden

        
        #line 349 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColReceiverDistrict;

        #line default
        #line hidden

        
        #line 352 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColReceiverAddress;

        #line default
        #line hidden

        
        #line 355 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColReceiverMobile;

        #line default
        #line hidden

        
        #line 358 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColReceiverPhone;

        #line default
        #line hidden

        
        #line 359 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColReceiverZip;

        #line default
        #line hidden

        
        #line 368 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColComboInfo;

        #line default
        #line hidden

        
        #line 387 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColSellerFlag;

        #line default
        #line hidden

        
        #line 389 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColSellerRemark;

        #line default
        #line hidden

        
        #line 392 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColTradeRemark;

        #line default
        #line hidden

        
        #line 395 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColState;

        #line default
        #line hidden

        
        #line 398 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColStateDesc;

        #line default
        #line hidden

        
        #line 401 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColType;

        #line default
        #line hidden

        
        #line 403 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColTypeDesc;

        #line default
        #line hidden

        
        #line 406 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColCreateTime;

        #line default
        #line hidden

        
        #line 407 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColLastUpdateTime;

        #line default
        #line hidden

        
        #line 409 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColEndTimeText;

        #line default
        #line hidden

        
        #line 410 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColPayTimeText;

        #line default
        #line hidden

        
        #line 412 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColConsignTimeText;

        #line default
        #line hidden

        
        #line 436 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColInvoiceTitle;

        #line default
        #line hidden

        
        #line 439 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColInvoiceContent;

        #line default
        #line hidden

        
        #line 442 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColTransportType;

        #line default
        #line hidden

        
        #line 443 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColWuliuId;

        #line default
        #line hidden

        
        #line 445 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColDiscountFee;

        #line default
        #line hidden

        
        #line 446 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColPayFeePoint;

        #line default
        #line hidden

        
        #line 447 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColPayFeeTicket;

        #line default
        #line hidden

        
        #line 448 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColPayFeeTotal;

        #line default
        #line hidden

        
        #line 449 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColPostFee;

        #line default
        #line hidden

        
        #line 450 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColTotalCash;

        #line default
        #line hidden

        
        #line 452 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColSellerRecvRefund;

        #line default
        #line hidden

        
        #line 454 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColBuyerRecvRefund;

        #line default
        #line hidden

        
        #line 455 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColGoodsAmount;

        #line default
        #line hidden

        
        #line 456 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColGoodsMoney;

        #line default
        #line hidden

        
        #line 457 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColPrintNo;

        #line default
        #line hidden

        
        #line 458 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColDlyBillStatus;

        #line default
        #line hidden

        
        #line 459 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColShipBillStatus;

        #line default
        #line hidden

        
        #line 460 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColShipStatus;

        #line default
        #line hidden

        
        #line 461 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColDlyCorpCode;

        #line default
        #line hidden

        
        #line 462 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColDlyCorp;

        #line default
        #line hidden

        
        #line 463 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColDlyBillNo;

        #line default
        #line hidden

        
        #line 464 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColDlyForm;

        #line default
        #line hidden

        
        #line 466 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColColorMark;

        #line default
        #line hidden

        
        #line 467 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColGoodsTitle;

        #line default
        #line hidden

        
        #line 468 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColOrderTaker;

        #line default
        #line hidden

        
        #line 469 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn RefundStatus;

        #line default
        #line hidden

        
        #line 470 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColCodFee;

        #line default
        #line hidden

        
        #line 491 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridControl gcSubTrade;

        #line default
        #line hidden

        
        #line 497 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColOrderNo1;

        #line default
        #line hidden

        
        #line 500 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColItemCode1;

        #line default
        #line hidden

        
        #line 503 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColSellCode1;

        #line default
        #line hidden

        
        #line 506 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColStockCode1;

        #line default
        #line hidden

        
        #line 509 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColStockAttr1;

        #line default
        #line hidden

        
        #line 512 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColItemName1;

        #line default
        #line hidden

        
        #line 515 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColGoodsPicUrl1;

        #line default
        #line hidden

        
        #line 518 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColDealPrice1;

        #line default
        #line hidden

        
        #line 521 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColAdjustPrice1;

        #line default
        #line hidden

        
        #line 524 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColDiscountFee1;

        #line default
        #line hidden

        
        #line 527 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColDealCount1;

        #line default
        #line hidden

        
        #line 530 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColRefundState1;

        #line default
        #line hidden

        
        #line 533 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColRefundStateDesc1;

        #line default
        #line hidden

        
        #line 536 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColOriginalName1;

        #line default
        #line hidden

        
        #line 539 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColItemMeal1;

        #line default
        #line hidden

        
        #line 540 "..\..\..\..\Views\OrderHistoryPageView.xaml"
        internal DevExpress.Xpf.Grid.GridColumn ColStatus1;

        #line default
        #line hidden

        #pragma warning restore 1591

        #pragma warning restore 1591

        private bool _contentLoaded;

        internal static OrderHistoryPageView GetInstance() {
            return Instance;
        }

        private void BasePage_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            if (!_columnsLoaded) {
                _columnsLoaded = true;
                this.ViewModel.LoadColumns();
            }
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Zenmetra;component/views/orderhistorypageview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\..\Views\OrderHistoryPageView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal System.Delegate CreateEventDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.dtFromDate = ((DevExpress.Xpf.Editors.DateEdit)(target));
            return;
            case 2:
            this.dtToDate = ((DevExpress.Xpf.Editors.DateEdit)(target));
            return;
            case 3:
            this.gcTrade = ((Zenmetra.Controls.MyGridControl)(target));
            return;
            case 4:
            this.gvTrade = ((DevExpress.Xpf.Grid.TableView)(target));
            return;
            case 5:
            this.ColTradeId = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 6:
            this.ColShopIdent = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 7:
            this.ColTradeNo = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 8:
            this.ColShopType = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 9:
            this.ColBuyerIdent = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 10:
            this.ColBuyerName = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 11:
            this.ColBuyerRemark = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 12:
            this.ColBuyerEmail = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 13:
            this.ColReceiverName = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 14:
            this.ColReceiverState = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 15:
            this.ColReceiverCity = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 16:
            this.ColReceiverDistrict = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 17:
            this.ColReceiverAddress = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 18:
            this.ColReceiverMobile = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 19:
            this.ColReceiverPhone = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 20:
            this.ColReceiverZip = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 21:
            this.ColComboInfo = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 22:
            this.ColSellerFlag = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 23:
            this.ColSellerRemark = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 24:
            this.ColTradeRemark = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 25:
            this.ColState = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 26:
            this.ColStateDesc = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 27:
            this.ColType = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 28:
            this.ColTypeDesc = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 29:
            this.ColCreateTime = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 30:
            this.ColLastUpdateTime = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 31:
            this.ColEndTimeText = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 32:
            this.ColPayTimeText = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 33:
            this.ColConsignTimeText = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 34:
            this.ColInvoiceTitle = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 35:
            this.ColInvoiceContent = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 36:
            this.ColTransportType = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 37:
            this.ColWuliuId = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 38:
            this.ColDiscountFee = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 39:
            this.ColPayFeePoint = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 40:
            this.ColPayFeeTicket = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 41:
            this.ColPayFeeTotal = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 42:
            this.ColPostFee = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 43:
            this.ColTotalCash = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 44:
            this.ColSellerRecvRefund = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 45:
            this.ColBuyerRecvRefund = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 46:
            this.ColGoodsAmount = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 47:
            this.ColGoodsMoney = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 48:
            this.ColPrintNo = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 49:
            this.ColDlyBillStatus = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 50:
            this.ColShipBillStatus = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 51:
            this.ColShipStatus = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 52:
            this.ColDlyCorpCode = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 53:
            this.ColDlyCorp = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 54:
            this.ColDlyBillNo = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 55:
            this.ColDlyForm = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 56:
            this.ColColorMark = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 57:
            this.ColGoodsTitle = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 58:
            this.ColOrderTaker = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 59:
            this.RefundStatus = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 60:
            this.ColCodFee = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 61:
            this.gcSubTrade = ((DevExpress.Xpf.Grid.GridControl)(target));
            return;
            case 62:
            this.ColOrderNo1 = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 63:
            this.ColItemCode1 = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 64:
            this.ColSellCode1 = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 65:
            this.ColStockCode1 = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 66:
            this.ColStockAttr1 = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 67:
            this.ColItemName1 = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 68:
            this.ColGoodsPicUrl1 = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 69:
            this.ColDealPrice1 = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 70:
            this.ColAdjustPrice1 = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 71:
            this.ColDiscountFee1 = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 72:
            this.ColDealCount1 = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 73:
            this.ColRefundState1 = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 74:
            this.ColRefundStateDesc1 = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 75:
            this.ColOriginalName1 = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 76:
            this.ColItemMeal1 = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            case 77:
            this.ColStatus1 = ((DevExpress.Xpf.Grid.GridColumn)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}
