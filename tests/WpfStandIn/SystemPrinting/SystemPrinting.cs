// Stands for WPF's System.Printing, for the tests under Mono only (Mono has no WPF): the local print
// server, which here has no print queues. Built into the test output only.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Printing
{
    public enum EnumeratedPrintQueueTypes { Queued = 1, DirectPrinting = 2, Shared = 8, Connections = 16, Local = 64 }

    public abstract class PrintSystemObject
    {
    }

    public class PrintQueue : PrintSystemObject
    {
        public string FullName { get; set; }
        public string Name { get; set; }
    }

    public class PrintQueueCollection : IEnumerable<PrintQueue>
    {
        readonly List<PrintQueue> queues = new List<PrintQueue>();

        public IEnumerator<PrintQueue> GetEnumerator() { return queues.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class PrintServer : PrintSystemObject
    {
        public PrintQueueCollection GetPrintQueues(EnumeratedPrintQueueTypes[] enumerationFlag) { return new PrintQueueCollection(); }
    }

    public class LocalPrintServer : PrintServer
    {
    }
}
