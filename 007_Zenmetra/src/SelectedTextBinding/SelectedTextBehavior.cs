/*
 * Keeps a TextBox's selected text in sync with an attached string property that binds two-way by
 * default. Setting a non-null value hooks the box's SelectionChanged event and replaces the
 * current selection with that text. Each later selection change writes the box's selection back
 * into the property.
 */
using System.Windows;
using System.Windows.Controls;

namespace SelectedTextBinding
{
    class SelectedTextBehavior
    {
        internal static readonly DependencyProperty SelectedTextProperty = DependencyProperty.RegisterAttached(
                 "SelectedText", typeof(string), typeof(SelectedTextBehavior), new FrameworkPropertyMetadata(null,
             FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
             new PropertyChangedCallback(OnSelectedTextChanged)));

        internal static string GetSelectedText(object d)
        {
            return (string)((DependencyObject)d).GetValue(SelectedTextProperty);
        }

        private static void OnSelectedTextChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            DevExpress.Xpf.Editors.TextEdit Rean = new DevExpress.Xpf.Editors.TextEdit();

            TextBox r = 
        
     
               d as TextBox;

            if (r == null) { return; }

            // The handler is attached only when the value goes from null to non-null and detached
            // only when it goes back to null, so non-null to non-null changes never add it twice.
            if (e.OldValue == null && e.NewValue != null)
            {
                r.SelectionChanged += OnSelectionChanged;
            }
            else if (e.OldValue != null && e.NewValue == null)
            {
                r.SelectionChanged -= OnSelectionChanged;
            }

            string p =  
              e.NewValue as string;

            // When the handler writes back the box's own selection, this inequality check stops
            // the callback from reassigning it.
            if (p != null && r.SelectedText != p )
            {

                r.SelectedText = p;
          

            }




        }

     

        internal static void SetSelectedText(object d, object value)
        {
           ((
             DependencyObject)d).SetValue(SelectedTextProperty, value);
        }

        private static void OnSelectionChanged(object sender, object simulateReferModel)
        {
            TextBox textBox = sender as TextBox;

            if (textBox == null) { return; }




            // Even an empty selection is stored as a non-null string, so the handler stays
            // attached.
            SetSelectedText(textBox, textBox.SelectedText);
         
           
        }



    }
}
