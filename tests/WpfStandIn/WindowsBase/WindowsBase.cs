// Stands for WPF's WindowsBase, for the tests under Mono only: Mono's own WindowsBase leaves
// Dispatcher.Invoke/BeginInvoke (with or without a priority) unimplemented. One queue per
// thread, run by PushFrame; Invoke from another thread waits for its turn there, as in WPF. Built into
// the test output only, where it loads before Mono's copy.
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows.Threading
{
    public enum DispatcherPriority { Invalid = -1, Inactive, SystemIdle, ApplicationIdle, ContextIdle, Background, Input, Loaded, Render, DataBind, Normal, Send }

    public class DispatcherOperation
    {
    }

    public class DispatcherFrame
    {
        public bool Continue { get; set; } = true;
    }

    public sealed class Dispatcher
    {
        [ThreadStatic] private static Dispatcher current;
        private readonly Thread thread = Thread.CurrentThread;
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        public static Dispatcher CurrentDispatcher { get { return current ?? (current = new Dispatcher()); } }

        public bool CheckAccess() { return Thread.CurrentThread == thread; }

        public object Invoke(Delegate method, DispatcherPriority priority, params object[] args)
        {
            if (Thread.CurrentThread == thread) return method.DynamicInvoke(args);
            object result = null;
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                queue.Add(() => { try { result = method.DynamicInvoke(args); } catch (TargetInvocationException e) { error = e.InnerException; } done.Set(); });
                done.Wait();
            }
            if (error != null) throw error;
            return result;
        }

        public object Invoke(Delegate method, params object[] args) { return Invoke(method, DispatcherPriority.Send, args); }

        public DispatcherOperation BeginInvoke(Delegate method, DispatcherPriority priority, params object[] args)
        {
            queue.Add(() => method.DynamicInvoke(args));
            return new DispatcherOperation();
        }

        public static void PushFrame(DispatcherFrame frame)
        {
            while (frame.Continue) CurrentDispatcher.queue.Take()();
        }
    }

    public abstract class DispatcherObject
    {
        private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

        public Dispatcher Dispatcher { get { return dispatcher; } }

        public bool CheckAccess() { return dispatcher.CheckAccess(); }
    }
}

namespace System.Windows
{
    public sealed class DependencyProperty
    {
    }
}
