// Stand-in for DevExpress MVVM (DevExpress.Mvvm): property change notification and delegate commands.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;

namespace DevExpress.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void RaisePropertyChanged<T>(Expression<Func<T>> expression)
        {
            RaisePropertyChanged(((MemberExpression)expression.Body).Member.Name);
        }
    }

    public abstract class ViewModelBase : BindableBase
    {
    }

    public abstract class CommandBase<T> : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public abstract bool CanExecute(T parameter);
        public abstract void Execute(T parameter);

        bool ICommand.CanExecute(object parameter) { return CanExecute(parameter == null ? default(T) : (T)parameter); }
        void ICommand.Execute(object parameter) { Execute(parameter == null ? default(T) : (T)parameter); }
    }

    public class DelegateCommand<T> : CommandBase<T>
    {
        readonly Action<T> executeMethod;
        readonly Func<T, bool> canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, null) { }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        public override bool CanExecute(T parameter)
        {
            return canExecuteMethod == null || canExecuteMethod(parameter);
        }

        public override void Execute(T parameter)
        {
            if (CanExecute(parameter)) executeMethod(parameter);
        }
    }

    public class DelegateCommand : DelegateCommand<object>
    {
        public DelegateCommand(Action executeMethod) : this(executeMethod, null) { }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
            : base(p => executeMethod(), canExecuteMethod == null ? null : p => canExecuteMethod())
        {
        }
    }
}

namespace DevExpress.Xpf.Core.Commands
{
    public class DelegateCommand<T> : DevExpress.Mvvm.DelegateCommand<T>
    {
        public DelegateCommand(Action<T> executeMethod) : base(executeMethod) { }
    }
}
