namespace Zenmetra.Models
{
    /// <summary>
    /// Shop-type codes: platform tests, display names, API codes and the customized types. The
    /// platform tests use the codes ShopInfo uses (the ones the login calls pass). The code table
    /// behind the rest (names, API and invoice codes, the Taobao-distribution code, the customized
    /// types) is among the hidden strings, which are not in the repository: those members give what
    /// the absent table gives, an empty string, no match and no types. Nothing is decoded.
    /// </summary>
    public static class ShopTypeInfo
    {
        public static readonly string[] AllCustomizedType = new string[0];

        public static bool IsTaoBao(string shopType) { return shopType == "TaoBao"; }
        public static bool IsJD(string shopType) { return shopType == "JD"; }
        public static bool IsMGJ(string shopType) { return shopType == "MGJ"; }
        public static bool IsZhe800(string shopType) { return shopType == "Zhe800"; }
        public static bool IsTBFX(string shopType) { return false; }

        public static string ShopType2Cn(string shopType) { return string.Empty; }
        public static string ShopTypeCode(string shopType) { return string.Empty; }
        public static string TBShopTypeInvoice(string shopType) { return string.Empty; }
    }
}
