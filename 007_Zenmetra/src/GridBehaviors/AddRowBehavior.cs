/*
 * Lets a DevExpress TableView add a new row through a command held in an attached property. On
 * attach, the behavior merges a style dictionary into the view's resources and stores a command on
 * the view; running that command calls the view's AddNewRow, and GetCommand reads the command
 * back.
 */
using DevExpress.Xpf.Core.Commands;
using DevExpress.Xpf.Grid;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace GridBehaviors
{
    class AddRowBehavior : Behavior<TableView>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached("OpenHelperCommand", typeof(DelegateCommand<Object>), typeof(AddRowBehavior), null);

        public static DelegateCommand<Object> GetCommand(object obj)
        {
            // The argument must be a DependencyObject, or the cast throws.
            return (DelegateCommand<Object>)((DependencyObject)obj).GetValue(CommandProperty);
        }

        public static void SetCommand(object obj, DelegateCommand<Object> value)
        {
            ((DependencyObject)obj).SetValue(CommandProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            TableView tView = AssociatedObject;
            tView.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("Styles/Style.xaml", UriKind.Relative) });
            tView.SetValue(CommandProperty, new DelegateCommand<object>(OpenNewRow));
        }

        private void OpenNewRow(object obj)
        {
            AssociatedObject.AddNewRow();
        }
    }
}
