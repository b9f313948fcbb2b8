// Stands for WPF's PresentationFramework, for the ElbeVio tests under Mono only (Mono has no WPF): the
// window type the commands take and a message box that writes its text to the console and answers OK,
// as a user would. On Windows the real assembly loads from the GAC first.
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class Window
    {
    }

    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            Console.WriteLine(messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}
