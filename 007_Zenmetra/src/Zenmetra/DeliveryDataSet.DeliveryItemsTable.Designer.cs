using System;
using System.CodeDom.Compiler;
using System.Data;
using System.Diagnostics;
using System.Xml.Schema;
using System.Xml.Serialization;
namespace Zenmetra {
	/// <summary>
	///Represents a strongly typed in-memory cache of data.
	///</summary>
	public partial class DeliveryDataSet : DataSet {
		
		
		/// <summary>
		///Represents the strongly named DataTable class.
		///</summary>
		public partial class DeliveryItemsDataTable : DataTable, global::System.Collections.IEnumerable {
			
			private DataColumn itemIdColumn;
			
			private DataColumn itemSnColumn;
			
			private DataColumn billNoColumn;
			
			private DataColumn orderNoColumn;
			
			private DataColumn productBnColumn;
			
			private DataColumn productNameColumn;
			
			private DataColumn productGroupMenuColumn;
			
			private DataColumn productPropsColumn;
			
			private DataColumn productPriceColumn;
			
			private DataColumn freightFeeColumn;
			
			private DataColumn discountColumn;
			
			private DataColumn totalPriceColumn;
			
			private DataColumn buyerMemoColumn;
			
			private DataColumn productURLColumn;
			
			private DataColumn buyNumColumn;
			
			private DeliveryItemsRowChangeEventHandler rowChangedHandler;
			
			private DeliveryItemsRowChangeEventHandler rowDeletingHandler;
			
			private DeliveryItemsRowChangeEventHandler rowDeletedHandler;
			
			[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
			public event DeliveryItemsRowChangeEventHandler DeliveryItemsRowChanged {
				add {
					DeliveryItemsRowChangeEventHandler current = this.rowChangedHandler;
					DeliveryItemsRowChangeEventHandler original;
					do {
						original = current;
						DeliveryItemsRowChangeEventHandler combined = ((DeliveryItemsRowChangeEventHandler)(Delegate.Combine(original, value)));
						current = global::System.Threading.Interlocked.CompareExchange(ref this.rowChangedHandler, combined, original);
					} while (!ReferenceEquals(current, original));
				}
				remove {
					DeliveryItemsRowChangeEventHandler current = this.rowChangedHandler;
					DeliveryItemsRowChangeEventHandler original;
					do {
						original = current;
						DeliveryItemsRowChangeEventHandler removed = ((DeliveryItemsRowChangeEventHandler)(Delegate.Remove(original, value)));
						current = global::System.Threading.Interlocked.CompareExchange(ref this.rowChangedHandler, removed, original);
					} while (!ReferenceEquals(current, original));
				}
			}
			
			[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
			public event DeliveryItemsRowChangeEventHandler DeliveryItemsRowDeleting {
				add {
					DeliveryItemsRowChangeEventHandler current = this.rowDeletingHandler;
					DeliveryItemsRowChangeEventHandler original;
					do {
						original = current;
						DeliveryItemsRowChangeEventHandler combined = ((DeliveryItemsRowChangeEventHandler)(Delegate.Combine(original, value)));
						current = global::System.Threading.Interlocked.CompareExchange(ref this.rowDeletingHandler, combined, original);
					} while (!ReferenceEquals(current, original));
				}
				remove {
					DeliveryItemsRowChangeEventHandler current = this.rowDeletingHandler;
					DeliveryItemsRowChangeEventHandler original;
					do {
						original = current;
						DeliveryItemsRowChangeEventHandler removed = ((DeliveryItemsRowChangeEventHandler)(Delegate.Remove(original, value)));
						current = global::System.Threading.Interlocked.CompareExchange(ref this.rowDeletingHandler, removed, original);
					} while (!ReferenceEquals(current, original));
				}
			}
			
			[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
			public event DeliveryItemsRowChangeEventHandler DeliveryItemsRowDeleted {
				add {
					DeliveryItemsRowChangeEventHandler current = this.rowDeletedHandler;
					DeliveryItemsRowChangeEventHandler original;
					do {
						original = current;
						DeliveryItemsRowChangeEventHandler combined = ((DeliveryItemsRowChangeEventHandler)(Delegate.Combine(original, value)));
						current = global::System.Threading.Interlocked.CompareExchange(ref this.rowDeletedHandler, combined, original);
					} while (!ReferenceEquals(current, original));
				}
				remove {
					DeliveryItemsRowChangeEventHandler current = this.rowDeletedHandler;
					DeliveryItemsRowChangeEventHandler original;
					do {
						original = current;
						DeliveryItemsRowChangeEventHandler removed = ((DeliveryItemsRowChangeEventHandler)(Delegate.Remove(original, value)));
						current = global::System.Threading.Interlocked.CompareExchange(ref this.rowDeletedHandler, removed, original);
					} while (!ReferenceEquals(current, original));
				}
			}
			
			[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
			[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
			public void AddDeliveryItemsRow(DeliveryItemsRow row) {
				this.Rows.Add(row);
			}
			
			[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
			[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
			public DeliveryItemsRow AddDeliveryItemsRow(int ItemId, int ItemSN, string BillNo, string OrderNo, string ProductBn, string ProductName, string ProductGroupMenu, string ProductProps, decimal ProductPrice, decimal FreightFee, decimal Discount, decimal TotalPrice, string BuyerMemo, int BuyNum) {
				DeliveryItemsRow rowDeliveryItemsRow = ((DeliveryItemsRow)(this.NewRow()));
				object[] columnValuesArray = new object[] {
						ItemId,
						ItemSN,
						BillNo,
						OrderNo,
						ProductBn,
						ProductName,
						ProductGroupMenu,
						ProductProps,
						ProductPrice,
						FreightFee,
						Discount,
						TotalPrice,
						BuyerMemo,
						BuyNum};
				rowDeliveryItemsRow.ItemArray = columnValuesArray;
				this.Rows.Add(rowDeliveryItemsRow);
				return rowDeliveryItemsRow;
			}
			
			[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
			[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
			public virtual global::System.Collections.IEnumerator GetEnumerator() {
				return this.Rows.GetEnumerator();
			}
			
			[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
			[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
			public override DataTable Clone() {
				DeliveryItemsDataTable cln = ((DeliveryItemsDataTable)(base.Clone()));
				cln.InitColumns();
				return cln;
			}
			
			[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
			[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
			protected override DataTable CreateInstance() {
				return new DeliveryItemsDataTable();
			}
			
			[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
			[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
			internal void InitColumns() {
				this.itemIdColumn = base.Columns[GetResourceString(30200)];
				this.itemSnColumn = base.Columns[GetResourceString(30216)];
				this.billNoColumn = base.Columns[GetResourceString(30232)];
				this.orderNoColumn = base.Columns[GetResourceString(30248)];
				this.productBnColumn = base.Columns[GetResourceString(30266)];
				this.productNameColumn = base.Columns[GetResourceString(30288)];
				this.productGroupMenuColumn = base.Columns[GetResourceString(30314)];
				this.productPropsColumn = base.Columns[GetResourceString(30350)];
				this.productPriceColumn = base.Columns[GetResourceString(30378)];
				this.freightFeeColumn = base.Columns[GetResourceString(30406)];
				this.discountColumn = base.Columns[GetResourceString(30430)];
				this.totalPriceColumn = base.Columns[GetResourceString(30450)];
				this.buyerMemoColumn = base.Columns[GetResourceString(30474)];
				this.productURLColumn = base.Columns[GetResourceString(30496)];
				this.buyNumColumn = base.Columns[GetResourceString(30520)];
			}
		}
	}
}

#pragma warning restore 1591
