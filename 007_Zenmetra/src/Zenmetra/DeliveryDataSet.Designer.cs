namespace Zenmetra {
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class DeliveryDataSet : global::System.Data.DataSet {
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public partial class DeliveryBillDataTable : global::System.Data.TypedTableBase<DeliveryBillRow> {
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public event DeliveryBillRowChangeEventHandler DeliveryBillRowChanging {
                add {
                    DeliveryBillRowChangeEventHandler handler = this.deliveryBillRowChangingHandler;
                    DeliveryBillRowChangeEventHandler tempHandler = null;
                    do {
                        tempHandler = handler;
                        DeliveryBillRowChangeEventHandler newHandler = ((DeliveryBillRowChangeEventHandler)(global::System.Delegate.Combine(tempHandler, value)));
                        handler = global::System.Threading.Interlocked.CompareExchange(ref this.deliveryBillRowChangingHandler, newHandler, tempHandler);
                    }
                    while ((handler != tempHandler));
                }
                remove {
                    DeliveryBillRowChangeEventHandler handler = this.deliveryBillRowChangingHandler;
                    DeliveryBillRowChangeEventHandler tempHandler = null;
                    do {
                        tempHandler = handler;
                        DeliveryBillRowChangeEventHandler newHandler = ((DeliveryBillRowChangeEventHandler)(global::System.Delegate.Remove(tempHandler, value)));
                        handler = global::System.Threading.Interlocked.CompareExchange(ref this.deliveryBillRowChangingHandler, newHandler, tempHandler);
                    }
                    while ((handler != tempHandler));
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public event DeliveryBillRowChangeEventHandler DeliveryBillRowChanged {
                add {
                    DeliveryBillRowChangeEventHandler handler = this.deliveryBillRowChangedHandler;
                    DeliveryBillRowChangeEventHandler tempHandler = null;
                    do {
                        tempHandler = handler;
                        DeliveryBillRowChangeEventHandler newHandler = ((DeliveryBillRowChangeEventHandler)(global::System.Delegate.Combine(tempHandler, value)));
                        handler = global::System.Threading.Interlocked.CompareExchange(ref this.deliveryBillRowChangedHandler, newHandler, tempHandler);
                    }
                    while ((handler != tempHandler));
                }
                remove {
                    DeliveryBillRowChangeEventHandler handler = this.deliveryBillRowChangedHandler;
                    DeliveryBillRowChangeEventHandler tempHandler = null;
                    do {
                        tempHandler = handler;
                        DeliveryBillRowChangeEventHandler newHandler = ((DeliveryBillRowChangeEventHandler)(global::System.Delegate.Remove(tempHandler, value)));
                        handler = global::System.Threading.Interlocked.CompareExchange(ref this.deliveryBillRowChangedHandler, newHandler, tempHandler);
                    }
                    while ((handler != tempHandler));
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public event DeliveryBillRowChangeEventHandler DeliveryBillRowDeleting {
                add {
                    DeliveryBillRowChangeEventHandler handler = this.deliveryBillRowDeletingHandler;
                    DeliveryBillRowChangeEventHandler tempHandler = null;
                    do {
                        tempHandler = handler;
                        DeliveryBillRowChangeEventHandler newHandler = ((DeliveryBillRowChangeEventHandler)(global::System.Delegate.Combine(tempHandler, value)));
                        handler = global::System.Threading.Interlocked.CompareExchange(ref this.deliveryBillRowDeletingHandler, newHandler, tempHandler);
                    }
                    while ((handler != tempHandler));
                }
                remove {
                    DeliveryBillRowChangeEventHandler handler = this.deliveryBillRowDeletingHandler;
                    DeliveryBillRowChangeEventHandler tempHandler = null;
                    do {
                        tempHandler = handler;
                        DeliveryBillRowChangeEventHandler newHandler = ((DeliveryBillRowChangeEventHandler)(global::System.Delegate.Remove(tempHandler, value)));
                        handler = global::System.Threading.Interlocked.CompareExchange(ref this.deliveryBillRowDeletingHandler, newHandler, tempHandler);
                    }
                    while ((handler != tempHandler));
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public event DeliveryBillRowChangeEventHandler DeliveryBillRowDeleted {
                add {
                    DeliveryBillRowChangeEventHandler handler = this.deliveryBillRowDeletedHandler;
                    DeliveryBillRowChangeEventHandler tempHandler = null;
                    do {
                        tempHandler = handler;
                        DeliveryBillRowChangeEventHandler newHandler = ((DeliveryBillRowChangeEventHandler)(global::System.Delegate.Combine(tempHandler, value)));
                        handler = global::System.Threading.Interlocked.CompareExchange(ref this.deliveryBillRowDeletedHandler, newHandler, tempHandler);
                    }
                    while ((handler != tempHandler));
                }
                remove {
                    DeliveryBillRowChangeEventHandler handler = this.deliveryBillRowDeletedHandler;
                    DeliveryBillRowChangeEventHandler tempHandler = null;
                    do {
                        tempHandler = handler;
                        DeliveryBillRowChangeEventHandler newHandler = ((DeliveryBillRowChangeEventHandler)(global::System.Delegate.Remove(tempHandler, value)));
                        handler = global::System.Threading.Interlocked.CompareExchange(ref this.deliveryBillRowDeletedHandler, newHandler, tempHandler);
                    }
                    while ((handler != tempHandler));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public void AddDeliveryBillRow(DeliveryBillRow row) {
                this.Rows.Add(row);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public DeliveryBillRow AddDeliveryBillRow(
                        string BillNo, 
                        string OrderNos, 
                        string OrderNo, 
                        string BuyerId, 
                        string ShipAddr, 
                        string ShipName, 
                        string SellerId, 
                        string ShopName, 
                        string ShopUrl, 
                        string SellerMemo, 
                        string BuyerMemo, 
                        System.DateTime DeliveryDate, 
                        int ItemsCount, 
                        decimal TotalFreightFee, 
                        decimal TotalDiscount, 
                        decimal TotalPrice, 
                        string CustomText1, 
                        string BillTitle, 
                        string StubName, 
                        string DeliveryNO, 
                        string BuyerTel, 
                        string PrintCode, 
                        string SellerName, 
                        string SellerMobile, 
                        string SellerPhone, 
                        string SellerAdd, 
                        string Destination, 
                        string SellerPost, 
                        string BuyerPost, 
                        string DlyCompany, 
                        string DlyNum, 
                        double CodFee, 
                        string InvoiceTitle, 
                        long MergedId, 
                        string CreateDate) {
                DeliveryBillRow rowDeliveryBillRow = ((DeliveryBillRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {
                        BillNo,
                        OrderNos,
                        OrderNo,
                        BuyerId,
                        ShipAddr,
                        ShipName,
                        SellerId,
                        ShopName,
                        ShopUrl,
                        SellerMemo,
                        BuyerMemo,
                        DeliveryDate,
                        ItemsCount,
                        TotalFreightFee,
                        TotalDiscount,
                        TotalPrice,
                        CustomText1,
                        BillTitle,
                        StubName,
                        DeliveryNO,
                        BuyerTel,
                        PrintCode,
                        SellerName,
                        SellerMobile,
                        SellerPhone,
                        SellerAdd,
                        Destination,
                        SellerPost,
                        BuyerPost,
                        DlyCompany,
                        DlyNum,
                        CodFee,
                        InvoiceTitle,
                        MergedId,
                        CreateDate};
                rowDeliveryBillRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowDeliveryBillRow);
                return rowDeliveryBillRow;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
        }
    }
}
