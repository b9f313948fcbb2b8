namespace ShopListing
{
    /// <summary>
    /// One failed download in the shop list's error list.
    /// </summary>
    public class ErrorMessage
    {
        public string ErrorMsg { get; set; }
        public string ShopIdent { get; set; }
        public string ShopTypeText { get; set; }
        public string ErrTime { get; set; }
    }
}
