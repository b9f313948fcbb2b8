/*
 * One name-value string pair; Product keeps a list of these in sku.
 */
using System;

namespace Zenmetra.ViewModels.Models.Zhe800Models
{
    public class Sku
    {
        public String name { get; set; }
        public String value { get; set; }
    }
}
