/*
 * Wraps the line items so the JSON nests them under an "item" key.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;


namespace Zenmetra.ViewModels.Models
{
    public class FYOrderItems
    {
        public List<FYOrderItem> item { get; set; }
    }
}
