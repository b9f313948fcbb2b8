// Stands for WPF's WindowsBase, for the tests under Mono only: Mono's own WindowsBase leaves
// Dispatcher.Invoke/BeginInvoke (with or without a priority) unimplemented. One queue per
// thread, run by PushFrame; Invoke from another thread waits for its turn there, as in WPF. Built into
// the test output only, where it loads before Mono's copy. Dependency properties keep their values
// per object and call their change callback.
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

        public bool CheckAccess() { return Thread.CurrentThread == thread; }

        public object Invoke(Delegate method, params object[] args) { return Invoke(method, DispatcherPriority.Send, args); }

        public void Invoke(Action callback) { Invoke(callback, DispatcherPriority.Send); }

        public TResult Invoke<TResult>(Func<TResult> callback) { return (TResult)Invoke(callback, DispatcherPriority.Send); }

        public DispatcherOperation BeginInvoke(Delegate method, params object[] args) { return BeginInvoke(method, DispatcherPriority.Normal, args); }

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
    public class DependencyObject : Threading.DispatcherObject
    {
        readonly Collections.Generic.Dictionary<DependencyProperty, object> values = new Collections.Generic.Dictionary<DependencyProperty, object>();

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return values.TryGetValue(dp, out value) ? value : dp.DefaultMetadata?.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            object old = GetValue(dp);
            values[dp] = value;
            if (!Equals(old, value) && dp.DefaultMetadata?.PropertyChangedCallback != null)
                dp.DefaultMetadata.PropertyChangedCallback(this, new DependencyPropertyChangedEventArgs(dp, old, value));
        }
    }

    public sealed class DependencyProperty
    {
        public string Name { get; private set; }
        public Type PropertyType { get; private set; }
        public PropertyMetadata DefaultMetadata { get; private set; }

        public void OverrideMetadata(Type forType, PropertyMetadata typeMetadata) { }
        public static DependencyProperty Register(string name, Type propertyType, Type ownerType) { return Register(name, propertyType, ownerType, null); }
        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty { Name = name, PropertyType = propertyType, DefaultMetadata = typeMetadata };
        }
    }

    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        public PropertyMetadata() { }
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; }
        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback) { PropertyChangedCallback = propertyChangedCallback; }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback) { DefaultValue = defaultValue; PropertyChangedCallback = propertyChangedCallback; }
        public object DefaultValue { get; set; }
        public PropertyChangedCallback PropertyChangedCallback { get; set; }
    }

    public struct DependencyPropertyChangedEventArgs
    {
        public DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue) { Property = property; OldValue = oldValue; NewValue = newValue; }
        public DependencyProperty Property { get; }
        public object OldValue { get; }
        public object NewValue { get; }
    }
}
