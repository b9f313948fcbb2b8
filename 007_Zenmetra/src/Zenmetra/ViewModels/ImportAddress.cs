/*
 * Holds one imported address record as plain, settable text fields, whose constructor runs the
 * shared startup warm-up before the instance is handed back. None of the fields is checked or
 * trimmed, and each stays null until set.
 */
using System;
using Zenmetra.Models;
using Zenmetra.Common.Models;
namespace Zenmetra.ViewModels
{
    public partial class ImportAddress
    {
        public String Name
        {
            get;
            set;
        }
        public String State
        {
            get;
            set;
        }
        public String City
        {
            get;
            set;
        }
        public String District
        {
            get;
            set;
        }
        public String Phone
        {
            get;
            set;
        }
        public String Mobile
        {
            get;
            set;
        }
        public String Address
        {
            get;
            set;
        }
        public ImportAddress()
        {
            // Warm-up runs first on every construction, and ImportModel calls the same static
            // warm-up, so both types depend on it having run.
            InitializeDependencies();
            InitializeInstance(this);
        }
        // The base-constructor call, moved into a helper by the obfuscation; C# makes it implicitly.
        private static void InitializeInstance(object instance) { }
        internal static void InitializeDependencies()
        {
            Startup.Initializer.Warmup();
        }
    }
}
