/*
 * Records operation log entries. Each static method passes its text through
 * TextHelpers.TruncateText with a limit of 255, then hands it with the id and an OpType to one
 * shared OpLog, returning that call's bool result.
 */
using log4net;
using Zenmetra.DAL;
using Zenmetra.Models;
using StringOperations;

namespace OpLogging
{
    class OpLogFacade
    {
        /// <summary>
        /// Created once when the type initializes, and used by all three methods; the class keeps
        /// no other state.
        /// </summary>
        private static readonly OpLog opLog = new OpLog();
        /// <summary>
        /// AddLog takes the OpType from the caller, while LogPrimaryOp and LogSecondaryOp fix it to
        /// OpType.开单 and OpType.充值.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool AddLog(long id, OpType type, string content) { content = TextHelpers.TruncateText(content, 255, true); bool result = opLog.AddLog(id, type, content); return result; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool LogPrimaryOp(long id, string content) { content = TextHelpers.TruncateText(content, 255, true); bool result = opLog.AddLog(id, OpType.开单, content); return result; } [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool LogSecondaryOp(long id, string content) { content = TextHelpers.TruncateText(content, 255, true); bool result = opLog.AddLog(id, OpType.充值, content); return result; }
    }
}
