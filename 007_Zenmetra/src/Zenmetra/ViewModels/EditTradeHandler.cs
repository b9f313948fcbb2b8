/*
 * Parameterless delegate type; its handlers take no arguments and return nothing.
 */
namespace Zenmetra.ViewModels
{
    public delegate void EditTradeHandler();
}
