using Zenmetra.Models;

namespace Zenmetra.Controller.PrintController
{
    /// <summary>
    /// 面单打印结束委托
    /// </summary>
    public delegate void NoticePrintEndEventHandle(TradeInfo row, bool printCancel);
}
