/*
 * Holds one order record exchanged as JSON through Newtonsoft.Json. Every property is a plain
 * pass-through to a private backing field, with no validation or conversion. Three properties are
 * mapped to short JSON keys by attributes. The rest use their own lowercase names as keys, so
 * renaming any of those properties changes the JSON format.
 */
namespace Zenmetra.ViewModels.Models
{
    using Newtonsoft.Json;

    public class FXWOrder
    {
        private string itemId;
        private string orderTitle;
        private string orderWeight;
        private string batchNumber;
        private string ordersBatchNumber;
        private int itemsNum;
        private decimal totalOrderFee;
        private string orderId;
        private string orderStatus;
        private string orderType;
        private FXWOrderItems orderItems;

        /// <summary>
        /// Serialized under the key "iid" rather than "ItemId", so this property can be renamed
        /// without changing the JSON.
        /// </summary>
        [JsonProperty("iid")]
        public string ItemId {
            get {
                return itemId;
            }
            set {
                itemId = value;
            }
        }

        public string title {
            get {
                return orderTitle;
            }
            set {
                orderTitle = value;
            }
        }

        /// <summary>
        /// Kept as a string, so no numeric parsing or unit handling happens here.
        /// </summary>
        public string weight {
            get {
                return orderWeight;
            }
            set {
                orderWeight = value;
            }
        }

        [JsonProperty("bn")]
        public string BatchNumber {
            get {
                return batchNumber;
            }
            set {
                batchNumber = value;
            }
        }

        /// <summary>
        /// With no attribute, the property name itself is the JSON key.
        /// </summary>
        public string orders_bn {
            get {
                return ordersBatchNumber;
            }
            set {
                ordersBatchNumber = value;
            }
        }

        /// <summary>
        /// If a JSON document lacks this key, the count stays at its default of 0.
        /// </summary>
        public int items_num {
            get {
                return itemsNum;
            }
            set {
                itemsNum = value;
            }
        }

        /// <summary>
        /// Uses decimal, which avoids binary floating-point rounding of the fee amount.
        /// </summary>
        public decimal total_order_fee {
            get {
                return totalOrderFee;
            }
            set {
                totalOrderFee = value;
            }
        }

        [JsonProperty("oid")]
        public string OrderId {
            get {
                return orderId;
            }
            set {
                orderId = value;
            }
        }

        public string status {
            get {
                return orderStatus;
            }
            set {
                orderStatus = value;
            }
        }

        public string type {
            get {
                return orderType;
            }
            set {
                orderType = value;
            }
        }

        /// <summary>
        /// Stays null when the key is absent from the input.
        /// </summary>
        public FXWOrderItems order_items {
            get {
                return orderItems;
            }
            set {
                orderItems = value;
            }
        }
    }
}
