/*
 * Returns the full names of print queues on the local print server, taking both locally installed
 * queues and printer connections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;

namespace PrintQueues
{
    internal class PrintQueueNames
    {
      public static List<String> GetInstallPrinter()
        {
            var enumerationFlags = new[]{
                EnumeratedPrintQueueTypes.Local,EnumeratedPrintQueueTypes.Connections
            };

            LocalPrintServer printServer = new LocalPrintServer();

            var queuesOnLocalServer = printServer.GetPrintQueues(enumerationFlags);

            // Keeps only each queue's FullName, giving one string per queue returned.
            var devices = (from printer in queuesOnLocalServer select printer.FullName).ToList<string>();

            return devices;
        }
    }
}
