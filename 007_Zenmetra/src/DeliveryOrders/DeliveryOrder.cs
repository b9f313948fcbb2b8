/*
 * Holds one delivery order's buyer details and two tables from Zenmetra.DeliveryDataSet, one for
 * items and one for the bill. The buyer fields are exposed as properties, while the tables go
 * through explicit Get/Set method pairs. Creating an order runs the shared warm-up before anything
 * else.
 */
using System.Runtime.CompilerServices;

namespace DeliveryOrders
{
    internal partial class DeliveryOrder
    {
        // The base-constructor call, moved into a helper by the obfuscation; C# makes it implicitly.
        private static void CallBaseConstructor(object instance) { }

        /// <summary>
        /// All five fields start as null and are stored exactly as given, with no validation, so
        /// null or empty values pass straight through.
        /// </summary>
        private string buyerId; private string buyerAdd; private string buyerName; private Zenmetra.DeliveryDataSet.DeliveryItemsDataTable itemsTable; private Zenmetra.DeliveryDataSet.DeliveryBillDataTable billTable;

        /// <summary>
        /// NoInlining keeps each accessor as a real call for the JIT. The getter copies the field
        /// into a local and returns it, which behaves just like returning the field.
        /// </summary>
        public string BuyerId { [MethodImpl(MethodImplOptions.NoInlining)] get { string i = buyerId; return i; } [MethodImpl(MethodImplOptions.NoInlining)] set { buyerId = value; } }

        public string BuyerAdd { [MethodImpl(MethodImplOptions.NoInlining)] get { string i = buyerAdd; return i; } [MethodImpl(MethodImplOptions.NoInlining)] set { buyerAdd = value; } }

        public string BuyerName { [MethodImpl(MethodImplOptions.NoInlining)] get { string i = buyerName; return i; } [MethodImpl(MethodImplOptions.NoInlining)] set { buyerName = value; } }

        /// <summary>
        /// Returns the same table object that was passed to SetItemsTable, not a copy, so any rows
        /// a caller changes are seen by the order; until it is set, this returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public Zenmetra.DeliveryDataSet.DeliveryItemsDataTable GetItemsTable() { Zenmetra.DeliveryDataSet.DeliveryItemsDataTable i = itemsTable; return i; }

        [MethodImpl(MethodImplOptions.NoInlining)] public void SetItemsTable(Zenmetra.DeliveryDataSet.DeliveryItemsDataTable c) { itemsTable = c; }

        [MethodImpl(MethodImplOptions.NoInlining)] public Zenmetra.DeliveryDataSet.DeliveryBillDataTable GetBillTable() { Zenmetra.DeliveryDataSet.DeliveryBillDataTable i = billTable; return i; }

        [MethodImpl(MethodImplOptions.NoInlining)] public void SetBillTable(Zenmetra.DeliveryDataSet.DeliveryBillDataTable c) { billTable = c; }

        /// <summary>
        /// Every new order calls Startup.Initializer.Warmup first, so the shared setup has run
        /// before the base constructor. It runs again for each order created.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public DeliveryOrder() { RunStartupSetup(); CallBaseConstructor(this); }

        /// <summary>
        /// Gives a fixed answer: always true, whatever state the order is in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal static bool IsReady() { return true; }

        /// <summary>
        /// Gives a fixed answer: always false, whatever state the order is in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal static bool IsDisabled() { return false; }

        /// <summary>
        /// Being static and internal, this lets code in the same assembly trigger Warmup without
        /// creating an order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal static void RunStartupSetup() { Startup.Initializer.Warmup(); }
    }
}
