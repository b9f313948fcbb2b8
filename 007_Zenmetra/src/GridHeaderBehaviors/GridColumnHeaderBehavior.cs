/*
 * Once the DevExpress grid it is attached to has loaded, this behavior centers each column's
 * header content. For columns that cannot be edited, it also puts a small image with a tooltip
 * into the header customization area. The image template is built once and kept in a static field,
 * so every instance of the behavior shares it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;
using DevExpress.Xpf.Grid;

namespace GridHeaderBehaviors
{
    class GridColumnHeaderBehavior : Behavior<GridControl>
    {
        private static DataTemplate template;

        public GridControl Grid
        {
            get
            {
                return AssociatedObject;
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Columns are handled on Loaded, not on attach; OnDetaching removes the same handler,
            // since delegates built from the same target and method compare equal.
            this.AssociatedObject.Loaded += new RoutedEventHandler(this.GridControl_Loaded);
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.Loaded -= new RoutedEventHandler(this.GridControl_Loaded);
            base.OnDetaching();
        }

        private void GridControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Each Loaded event visits every column again, which only reassigns the same values.
            IEnumerator<GridColumn> enumerator = this.AssociatedObject.Columns.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    GridColumn current = enumerator.Current;
                    this.CustomGridColumnHeader(current);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    enumerator.Dispose();
                }
            }
        }

        private void CustomGridColumnHeader(GridColumn column)
        {
            column.HorizontalHeaderContentAlignment = HorizontalAlignment.Center;
            this.SetColumnReadOnly(column);
        }

        private void SetColumnReadOnly(GridColumn column)
        {
            // The flag is true only when ReadOnly is false and AllowEditing is Default or True;
            // for example, ReadOnly false with AllowEditing False yields false, so the column gets
            // the template.
            bool flag = (!column.ReadOnly ? (column.AllowEditing != DevExpress.Utils.DefaultBoolean.False) : false);
            if (!flag)
            {
                column.HeaderCustomizationAreaTemplate = CreateTemplate();
            }
        }

        private static DataTemplate CreateTemplate()
        {
            // The first call builds the template and later calls return that same instance.
            if (template == null)
            {
                ImageSourceConverter imageSourceConverter = new ImageSourceConverter();
                string data = Resources2.ResourceLookup.GetString2(25826);
                // The converter throws if the resource string is not a valid image source.
                ImageSource imageSource = (ImageSource)imageSourceConverter.ConvertFromString(data);
                FrameworkElementFactory frameworkElementFactory = new FrameworkElementFactory(typeof(Image));
                frameworkElementFactory.SetValue(Image.SourceProperty, imageSource);
                frameworkElementFactory.SetValue(FrameworkElement.ToolTipProperty, Resources2.ResourceLookup.GetString2(25928));
                // Uniform stretch keeps the image's aspect ratio inside the fixed 15 by 15 box.
                frameworkElementFactory.SetValue(Image.StretchProperty, Stretch.Uniform);
                frameworkElementFactory.SetValue(FrameworkElement.WidthProperty, 15.0);
                frameworkElementFactory.SetValue(FrameworkElement.HeightProperty, 15.0);
                DataTemplate dataTemplate = new DataTemplate();
                dataTemplate.VisualTree = frameworkElementFactory;
                template = dataTemplate;
            }
            return template;
        }
    }
}
