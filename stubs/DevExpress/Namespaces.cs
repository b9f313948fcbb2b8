// Stand-in for DevExpress: namespaces that the project's files import; all but Editors.Helpers give no type.
namespace DevExpress.Mvvm.POCO { static class Marker { } }
namespace DevExpress.Mvvm.DataAnnotations { static class Marker { } }
namespace DevExpress.Mvvm.Native { static class Marker { } }
namespace DevExpress.Mvvm.UI.Interactivity { static class Marker { } }
namespace DevExpress.Mvvm.ViewModel { static class Marker { } }
namespace DevExpress.Xpf.Core.Command { static class Marker { } }
namespace DevExpress.Xpf.Core.Native { static class Marker { } }
namespace DevExpress.Xpf.Data { static class Marker { } }
namespace DevExpress.Xpf.Editors.Helpers {
    // The one helper the project takes from here: run an action on each item of a sequence.
    public static class LinqExtensions {
        public static void ForEach<T>(this System.Collections.Generic.IEnumerable<T> items, System.Action<T> action) { foreach (T item in items) action(item); }
    }
}
namespace DevExpress.Xpf.Printing.Native { static class Marker { } }
namespace DevExpress.Xpf.Utils { static class Marker { } }
namespace DevExpress.XtraReports.UI { static class Marker { } }
namespace DevExpress.XtraReports.Parameters { static class Marker { } }
namespace DevExpress.XtraPrintingLinks { static class Marker { } }
namespace DevExpress.XtraPrinting.BarCode.Native { static class Marker { } }
namespace DevExpress.Data { static class Marker { } }
namespace DevExpress.Export { static class Marker { } }
namespace DevExpress.Data.Filtering.Helpers { static class Marker { } }
