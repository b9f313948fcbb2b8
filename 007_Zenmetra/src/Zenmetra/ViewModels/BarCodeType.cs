/*
 * Three members with implicit values 0 to 2 in declaration order.
 */
namespace Zenmetra.ViewModels
{
    /// <summary>
    /// BarCodeNumber类型
    /// </summary>
    public enum BarCodeType
    {
        dlyBillNo,
        tradeNo,
        packageCenterCode,
    };

}
