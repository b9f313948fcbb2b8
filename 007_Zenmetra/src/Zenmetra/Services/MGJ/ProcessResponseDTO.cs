/*
 * Groups six string tags in settable properties with no logic; each stays null until it is
 * assigned.
 */
namespace Zenmetra.Services.MGJ
{
    public class ProcessResponseDTO
    {
        public string inputTag { get; set; }
        public string itemTag { get; set; }
        public string itemTypeTag { get; set; }
        public string marketTag { get; set; }
        public string sellerTag { get; set; }
        public string userTag { get; set; }
    }
}
