/*
 * Four members, Week through LastMonth, with implicit values 0 to 3.
 */
namespace Zenmetra.ViewModels
{
    public enum DateType
    {
        // 日期类型
        Week,
        Month,
        ThisMonth,
        LastMonth
    };
}
