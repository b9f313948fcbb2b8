/*
 * Gives windows a shared application icon and lets the Escape key close them unless EscExit is
 * turned off.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;

namespace Zenmetra.Controls
{
    public class BasicWindow : Window
    {
        /// <summary>
        /// Cached across all instances, so the icon resource is converted only once.
        /// </summary>
        static ImageSource iconImageSource = null;

        public BasicWindow()
        {
            if (iconImageSource == null)
            {
                System.Windows.Media.ImageSourceConverter converter = new System.Windows.Media.ImageSourceConverter();
                string iconPath = Properties.Resources.Zenmetra_Icon;
                iconImageSource = (ImageSource)converter.ConvertFromString(iconPath);
            }

            this.Icon = iconImageSource;
        }

        private bool _EscExit = true;
        public bool EscExit
        {
            get { return _EscExit; }
            set { _EscExit = value; }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Escape closes the window only while EscExit is true, and the key still reaches the
            // base handler afterward.
            bool notEscCancel = this.EscExit ? e.Key != Key.Escape : true;

            if (!notEscCancel)
                this.Close();
            base.OnKeyDown(e);
        }
    }
}
