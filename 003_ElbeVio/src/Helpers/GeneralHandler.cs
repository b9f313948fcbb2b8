/*
 * Supplies the product version read from the executable's file version resource.
 */
using System;
using System.Reflection;
using System.Windows;

namespace ElbeVio.Helpers
{
    class GeneralHandler
    {
        private static Version _productVersion;
        public static Version ProductVersion
        {
            get
            {
                // Read on first access and cached. This is the file version, which can differ from
                // the assembly version that App logs.
                if (_productVersion == null)
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location);
                    _productVersion = new Version(fvi.FileVersion);
                }
                return _productVersion;
            }
        }
    }
}
