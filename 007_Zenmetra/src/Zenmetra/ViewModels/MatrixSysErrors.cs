/*
 * Holds a fixed set of localized error message strings as static read-only fields, each filled
 * once by the static constructor from a numeric resource id. The runtime runs that constructor
 * before the first access to any static member. The constructor calls the startup warmup before
 * any lookup, so the resource table is only read after that step. Callers read the fields
 * directly; each looked-up value is cast to string, so a lookup that returns a non-string object
 * makes type initialization fail.
 */
namespace Zenmetra.ViewModels
{
    public struct MatrixSysErrors
    {
        /// <summary>
        /// The numeric codes are part of the names as they stand; readonly means only the static
        /// constructor can assign these fields.
        /// </summary>
        public static readonly string ErrorMessage00001;
        public static readonly string ErrorMessage00010;
        public static readonly string ErrorMessage00030;
        public static readonly string ErrorMessage00040;
        public static readonly string ErrorMessage00050;

        public static readonly string ErrorMessage00051;
        public static readonly string ErrorMessage00052;
        public static readonly string ErrorMessage00053;
        public static readonly string ErrorMessage00054;
        public static readonly string ErrorMessage00055;
        public static readonly string ErrorMessage00056;

        public static readonly string ErrorMessage00060;
        public static readonly string ErrorMessage00070;
        public static readonly string ErrorMessage00080;
        public static readonly string ErrorMessage00090;
        public static readonly string ErrorMessage00091;
        public static readonly string ErrorMessage00092;
        public static readonly string ErrorMessage00093;

        /// <summary>
        /// Assignments run in the order written. If any lookup or cast throws, the type stays
        /// unusable for the rest of the process, because the runtime does not retry a failed static
        /// constructor.
        /// </summary>
        static MatrixSysErrors()
        {
            RunInitialization();
            ErrorMessage00001 = (string)GetLocalizedString(192882);
            ErrorMessage00010 = (string)GetLocalizedString(192890);
            ErrorMessage00030 = (string)GetLocalizedString(192902);
            ErrorMessage00040 = (string)GetLocalizedString(192910);
            ErrorMessage00050 = (string)GetLocalizedString(192926);
            ErrorMessage00051 = (string)GetLocalizedString(192942);
            ErrorMessage00052 = (string)GetLocalizedString(192966);
            ErrorMessage00053 = (string)GetLocalizedString(192994);
            ErrorMessage00054 = (string)GetLocalizedString(193012);
            ErrorMessage00055 = (string)GetLocalizedString(193042);
            ErrorMessage00056 = (string)GetLocalizedString(193070);
            ErrorMessage00060 = (string)GetLocalizedString(193106);
            ErrorMessage00070 = (string)GetLocalizedString(193122);
            ErrorMessage00080 = (string)GetLocalizedString(193142);
            ErrorMessage00090 = (string)GetLocalizedString(193154);
            ErrorMessage00091 = (string)GetLocalizedString(193168);
            ErrorMessage00092 = (string)GetLocalizedString(193182);
            ErrorMessage00093 = (string)GetLocalizedString(193198);
        }

        internal static void RunInitialization()
        {
            Startup.Initializer.Warmup();
        }

        /// <summary>
        /// Returns object, so each assignment above casts the result to string.
        /// </summary>
        internal static object GetLocalizedString(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }
    }
}
