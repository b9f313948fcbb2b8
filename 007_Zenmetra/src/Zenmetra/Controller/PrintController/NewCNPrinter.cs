/*
 * Holds one printer's settings as plain values: three strings and two logo flags. Each accessor
 * only reads or writes its private backing field, with no validation, so null or any text passes
 * through unchanged.
 */
namespace Zenmetra.Controller.PrintController
{
    public class NewCNPrinter
    {
        /// <summary>
        /// Returns Name, so any text rendering of the object shows the printer name; it yields null
        /// if Name was never set.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ToString()
        { string c = Name; return c; }
        private string name;
        public string Name { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { string c = name; return c; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { name = value; } }
        /// <summary>
        /// Nothing here limits Status to particular values; it is any string the caller assigns.
        /// </summary>
        private string status;
        public string Status { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { string c = status; return c; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { status = value; } }
        private string type;
        public string Type { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { string c = type; return c; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { type = value; } }
        /// <summary>
        /// Both logo flags start as false until a setter runs, because bool fields default to
        /// false.
        /// </summary>
        private bool isShopTopLogo;
        public bool IsShopTopLogo { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { bool c = isShopTopLogo; return c; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { isShopTopLogo = value; } }
        private bool isShopBottomLogo;
        public bool IsShopBottomLogo { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get { bool c = isShopBottomLogo; return c; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] set { isShopBottomLogo = value; } } } }
