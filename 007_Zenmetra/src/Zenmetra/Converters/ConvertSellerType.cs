/*
 * Maps a shop-type string to a SellerType by asking ShopTypeInfo's checks in a fixed order:
 * TaoBao, MGJ, JD, then Zhe800.
 */
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Common.Models;

namespace Zenmetra.Converters
{
    public static class ConvertSellerType
    {
        public static SellerType ConvertShopTypeToSellerType(string shopType)
        {
            SellerType type = SellerType.Other;

            // The first matching check wins, so a string that satisfies more than one check is
            // decided by the earlier branch.
            if (ShopTypeInfo.IsTaoBao(shopType))
            {
                type = SellerType.TB;
            }
            else if (ShopTypeInfo.IsMGJ(shopType))
            {
                type = SellerType.Mogujie;
            }
            else if (ShopTypeInfo.IsJD(shopType))
            {
                type = SellerType.JD;
            }
            else if (ShopTypeInfo.IsZhe800(shopType))
            {
                type = SellerType.Zhe800;
            }
            else
            {
                // Any unmatched string, including one no check recognises, falls back to Other,
                // the same value the variable starts with.
                type = SellerType.Other;
            }

            return type;
        }
    }
}
