// The strongly typed class of Resources.resx (what the resource generator writes for it); the
// resx says why its texts are empty. Its manifest name is Zenmetra.Properties.Resources.resources.
using System.Globalization;
using System.Resources;

namespace Zenmetra.Properties
{
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Zenmetra.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string DO_Error { get { return ResourceManager.GetString("DO_Error", resourceCulture); } }
        internal static string DefaultPrintStatus { get { return ResourceManager.GetString("DefaultPrintStatus", resourceCulture); } }
        internal static string DefaultStatus { get { return ResourceManager.GetString("DefaultStatus", resourceCulture); } }
        internal static string MatchTradeType { get { return ResourceManager.GetString("MatchTradeType", resourceCulture); } }
        internal static string PreparePrint { get { return ResourceManager.GetString("PreparePrint", resourceCulture); } }
        internal static string PrintInfoFormat { get { return ResourceManager.GetString("PrintInfoFormat", resourceCulture); } }
        internal static string PrintTaskStopped { get { return ResourceManager.GetString("PrintTaskStopped", resourceCulture); } }
        internal static string RemindinvoiceerroError { get { return ResourceManager.GetString("RemindinvoiceerroError", resourceCulture); } }
        internal static string RunSendError { get { return ResourceManager.GetString("RunSendError", resourceCulture); } }
        internal static string StartPrint { get { return ResourceManager.GetString("StartPrint", resourceCulture); } }
        internal static string StartSend { get { return ResourceManager.GetString("StartSend", resourceCulture); } }
        internal static string TemplateNotFound { get { return ResourceManager.GetString("TemplateNotFound", resourceCulture); } }
        internal static string TradeNoInfoFormat { get { return ResourceManager.GetString("TradeNoInfoFormat", resourceCulture); } }
        internal static string Zenmetra_Icon { get { return ResourceManager.GetString("Zenmetra_Icon", resourceCulture); } }
        internal static string AuthUrlFormat { get { return ResourceManager.GetString("AuthUrlFormat", resourceCulture); } }
        internal static string AuthorizationInfoEmpty { get { return ResourceManager.GetString("AuthorizationInfoEmpty", resourceCulture); } }
        internal static string AuthorizationSuccess { get { return ResourceManager.GetString("AuthorizationSuccess", resourceCulture); } }
        internal static string AuthorizationTimeout { get { return ResourceManager.GetString("AuthorizationTimeout", resourceCulture); } }
        internal static string BindingSection { get { return ResourceManager.GetString("BindingSection", resourceCulture); } }
        internal static string GuidFormat { get { return ResourceManager.GetString("GuidFormat", resourceCulture); } }
        internal static string Hint { get { return ResourceManager.GetString("Hint", resourceCulture); } }
        internal static string LoginRequired { get { return ResourceManager.GetString("LoginRequired", resourceCulture); } }
        internal static string OpenAuthLinkTip { get { return ResourceManager.GetString("OpenAuthLinkTip", resourceCulture); } }
        internal static string OpenAuthLinkTitle { get { return ResourceManager.GetString("OpenAuthLinkTitle", resourceCulture); } }
        internal static string UnbindingSection { get { return ResourceManager.GetString("UnbindingSection", resourceCulture); } }
    }
}
