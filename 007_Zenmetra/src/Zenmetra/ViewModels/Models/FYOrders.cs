/*
 * Wraps the orders so the JSON array sits under an "order" key.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;



namespace Zenmetra.ViewModels.Models
{
    public class FYOrders
    {
        public List<FYOrder> order { get; set; }
    }
}
