/*
 * Program start creates one DbUpdater and calls its UpdateDb once, then exits.
 */
using Zenmetra.Utility;
using log4net;

namespace Zenmetra.UpUtil
{
    class Program
    {
        static void Main(string[] args)
        {
            var dbUpdater = new DbUpdater();
            dbUpdater.UpdateDb();
        }
    }
}
