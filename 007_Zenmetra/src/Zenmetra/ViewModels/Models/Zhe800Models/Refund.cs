/*
 * Three string properties that Product.refund points to; nothing is validated.
 */
using System;

namespace Zenmetra.ViewModels.Models.Zhe800Models
{
    public class Refund
    {
        public String id { get; set; }
        public String status { get; set; }
        public String url { get; set; }
    }
}
