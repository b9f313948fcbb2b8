namespace App.Adorners
{
    using System;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using Zenmetra.Controls;

    /// <summary>
    /// The handles and flags that ArrangeOverride and the drag handlers use, and the members that
    /// FrameworkElementAdorner calls.
    /// </summary>
    internal partial class ResizeAdorner
    {
        // Handles, named after the place ArrangeOverride gives them.
        private Thumb dEU7x8O8tP, s0v7KgZG4l, WIT7T8YQCK, M7O7FqfpYy, RpG7joerkZ, P2R7kfIeJ2, ENf7cpV99n, eiu7fa0BJr;
        // The popup button, made and arranged only when mn67qSnl3q is set.
        private ToggleButton PW37GvG6Xb;
        private bool mn67qSnl3q;
        // Set by the first drag step.
        private bool Dy97ENlkED;
        // Sender of the popup request: the adorned element, as for the size events.
        private object VFG7eLbTdZ;
        private EventHandler VWi7bwd7gA;

        public ResizeAdorner(UIElement adornedElement, bool withPopupButton) : base(adornedElement)
        {
            this.Visuals = new VisualCollection(this);
            this.mn67qSnl3q = withPopupButton;
            this.VFG7eLbTdZ = adornedElement;
            this.dEU7x8O8tP = this.CreateThumb(Cursors.SizeWE, HorizontalAlignment.Left, VerticalAlignment.Center);
            this.s0v7KgZG4l = this.CreateThumb(Cursors.SizeWE, HorizontalAlignment.Right, VerticalAlignment.Center);
            this.WIT7T8YQCK = this.CreateThumb(Cursors.SizeNS, HorizontalAlignment.Center, VerticalAlignment.Top);
            this.M7O7FqfpYy = this.CreateThumb(Cursors.SizeNESW, HorizontalAlignment.Right, VerticalAlignment.Top);
            this.RpG7joerkZ = this.CreateThumb(Cursors.SizeNWSE, HorizontalAlignment.Right, VerticalAlignment.Bottom);
            this.P2R7kfIeJ2 = this.CreateThumb(Cursors.SizeNS, HorizontalAlignment.Center, VerticalAlignment.Bottom);
            this.ENf7cpV99n = this.CreateThumb(Cursors.SizeNWSE, HorizontalAlignment.Left, VerticalAlignment.Top);
            this.eiu7fa0BJr = this.CreateThumb(Cursors.SizeNESW, HorizontalAlignment.Left, VerticalAlignment.Bottom);
            foreach (Thumb t in new[] { this.dEU7x8O8tP, this.s0v7KgZG4l, this.WIT7T8YQCK, this.M7O7FqfpYy, this.RpG7joerkZ, this.P2R7kfIeJ2, this.ENf7cpV99n, this.eiu7fa0BJr })
            {
                this.Visuals.Add(t);
            }
            if (this.mn67qSnl3q)
            {
                this.PW37GvG6Xb = this.CreateToggleButton();
                this.Visuals.Add(this.PW37GvG6Xb);
            }
        }

        internal void AddSizeChangeStarted(EventHandler<SizeEventArgs> handler) => this.SizeChangeStarted += handler;

        internal void AddSizeChanged(EventHandler<SizeEventArgs> handler) => this.SizeChanged += handler;

        internal void AddSizeChangeCompleted(EventHandler<SizeEventArgs> handler) => this.SizeChangeCompleted += handler;

        internal void AddPopupRequested(EventHandler handler) => this.VWi7bwd7gA += handler;

        internal VisualCollection GetVisuals() => this.Visuals;
    }
}
