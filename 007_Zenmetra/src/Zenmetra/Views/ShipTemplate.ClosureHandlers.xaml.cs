/*
 * Event handlers for the ship template window. A label click opens or closes the customer popup
 * and binds the popup's text box to that label's editor. A column context matches hot column
 * records to a grid column by its sort member path.
 */
using DevExpress.Xpf.Grid;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// Interaction logic for ShipTemplate.xaml
    /// </summary>
    public partial class ShipTemplate : BasicWindow
    {
        private sealed partial class FieldLabelHolder
        {
            public void OnCustomerPopupToggle(object s, System.Windows.Input.MouseButtonEventArgs e)
            {
                //显示客户输入框下拉列表
                Owner.CustomerPopup.IsOpen = !Owner.CustomerPopup.IsOpen;

                // The binding is two-way, so typing in the customer text box writes back to the
                // label's Editor.Text. Each click replaces whatever binding the box held before.
                var b = new System.Windows.Data.Binding();
                b.Mode = System.Windows.Data.BindingMode.TwoWay;
                b.Source = label;
                b.Path = new PropertyPath("Editor.Text");
                Owner.CustomerTextBox.SetBinding(TextBox.TextProperty, b);
                // Marks the click handled so it stops routing and other handlers don't react to
                // it.
                e.Handled = true;
            }
        }

        private sealed class ColumnContext
        {
            /// <summary>
            /// Must be set before either filter runs, since both read its SortMemberPath.
            /// </summary>
            public DataGridTextColumn clumn;

            public bool FilterHotColumnPrimary(HotColumn r)
            {
                // string.Equals compares ordinally and is case-sensitive, so "Name" does not match
                // "name". A null PropertyName throws.
                return r.PropertyName.Equals(clumn.SortMemberPath);
            }

            public bool FilterHotColumnSecondary(HotColumn r)
            {
                return r.PropertyName.Equals(clumn.SortMemberPath);
            }
        }
    }
}
