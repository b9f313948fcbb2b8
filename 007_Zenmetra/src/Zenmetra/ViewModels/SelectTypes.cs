/*
 * Selection operations numbered from 900, so SelAll is 901 and UnSel is 906.
 */
using System.Runtime;

namespace Zenmetra.ViewModels
{
    public enum SelectTypes
    {
        SelNone = 900,
        SelAll,
        CancelAll,
        UnSelAll, 
        Sel, 
        Cancel,
        UnSel
    }
}
