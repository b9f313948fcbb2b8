/*
 * Plain data holder for a delivery outcome with result, message, time and untyped info.
 */
using System;

namespace Zenmetra.ViewModels
{
    public class DeliveryResult
    {
            
        public string result { get; set; }

        public string msg { get; set; }

        public int shopex_time { get; set; }

        /// <summary>
        /// Typed as Object, so callers must cast it before use.
        /// </summary>
        public Object info { get; set; }
    
    }
}
