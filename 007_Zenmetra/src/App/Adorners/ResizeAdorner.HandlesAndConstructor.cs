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
        private Thumb leftThumb, rightThumb, topThumb, topRightThumb, bottomRightThumb, bottomThumb, topLeftThumb, bottomLeftThumb;
        // The popup button, made and arranged only when hasPopupButton is set.
        private ToggleButton popupButton;
        private bool hasPopupButton;
        // Set by the first drag step.
        private bool isResized;
        // Sender of the popup request: the adorned element, as for the size events.
        private object popupSender;
        private EventHandler popupRequested;

        public ResizeAdorner(UIElement adornedElement, bool withPopupButton) : base(adornedElement)
        {
            this.Visuals = new VisualCollection(this);
            this.hasPopupButton = withPopupButton;
            this.popupSender = adornedElement;
            this.leftThumb = this.CreateThumb(Cursors.SizeWE, HorizontalAlignment.Left, VerticalAlignment.Center);
            this.rightThumb = this.CreateThumb(Cursors.SizeWE, HorizontalAlignment.Right, VerticalAlignment.Center);
            this.topThumb = this.CreateThumb(Cursors.SizeNS, HorizontalAlignment.Center, VerticalAlignment.Top);
            this.topRightThumb = this.CreateThumb(Cursors.SizeNESW, HorizontalAlignment.Right, VerticalAlignment.Top);
            this.bottomRightThumb = this.CreateThumb(Cursors.SizeNWSE, HorizontalAlignment.Right, VerticalAlignment.Bottom);
            this.bottomThumb = this.CreateThumb(Cursors.SizeNS, HorizontalAlignment.Center, VerticalAlignment.Bottom);
            this.topLeftThumb = this.CreateThumb(Cursors.SizeNWSE, HorizontalAlignment.Left, VerticalAlignment.Top);
            this.bottomLeftThumb = this.CreateThumb(Cursors.SizeNESW, HorizontalAlignment.Left, VerticalAlignment.Bottom);
            foreach (Thumb t in new[] { this.leftThumb, this.rightThumb, this.topThumb, this.topRightThumb, this.bottomRightThumb, this.bottomThumb, this.topLeftThumb, this.bottomLeftThumb })
            {
                this.Visuals.Add(t);
            }
            if (this.hasPopupButton)
            {
                this.popupButton = this.CreateToggleButton();
                this.Visuals.Add(this.popupButton);
            }
        }

        internal void AddSizeChangeStarted(EventHandler<SizeEventArgs> handler) => this.SizeChangeStarted += handler;

        internal void AddSizeChanged(EventHandler<SizeEventArgs> handler) => this.SizeChanged += handler;

        internal void AddSizeChangeCompleted(EventHandler<SizeEventArgs> handler) => this.SizeChangeCompleted += handler;

        internal void AddPopupRequested(EventHandler handler) => this.popupRequested += handler;

        internal VisualCollection GetVisuals() => this.Visuals;
    }
}
