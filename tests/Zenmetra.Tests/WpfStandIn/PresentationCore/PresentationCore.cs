// Stands for WPF's PresentationCore, for the Zenmetra tests under Mono only (Mono has no WPF): the one
// type the start's view model holds in a field. On Windows the real assembly loads from the GAC first.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public enum Visibility { Visible, Hidden, Collapsed }
}
