/*
 * Runs carry-over with backup, then seven-day trade cleanup, once per launch.
 */
namespace Zenmetra.Service
{
    class Program
    {
        static void Main(string[] args)
        {
            CarryOver.RunCarryOver();
            CarryOver.RunCleanTradesV2();
        }
    }
}
