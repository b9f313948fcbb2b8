/*
 * Nine string properties with public getters and setters and no logic; each stays null until
 * assigned, so readers must check before use.
 */
using System;

namespace Zenmetra.ViewModels.Models.Zhe800Models
{
    public class AddressInfo
    {
        public String nickname { get; set; }
        public String name { get; set; }
        public String province { get; set; }
        public String city { get; set; }
        public String county { get; set; }
        public String address { get; set; }
        public String phone { get; set; }
        public String tel { get; set; }
        public String postcode { get; set; }
    }
}
