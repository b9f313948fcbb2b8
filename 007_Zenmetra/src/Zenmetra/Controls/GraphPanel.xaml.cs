using System;
using System.Windows;

namespace Zenmetra.Controls
{
    /// <summary>
    /// Event arguments carrying the size of an element.
    /// </summary>
    public class SizeEventArgs : EventArgs
    {
        /// <summary>
        /// Gets / sets the element size
        /// </summary>
        public Size ElementSize { get; set; }

        /// <summary>
        /// Initializes a new instance of the SizeEventArgs class.
        /// </summary>
        public SizeEventArgs()
        {
        }

    }

    /// <summary>
    /// Event arguments carrying a point.
    /// </summary>
    public class PointEventArgs : EventArgs
    {
        /// <summary>
        /// Gets / sets the point
        /// </summary>
        public Point Point { get; set; }

        /// <summary>
        /// Initializes a new instance of the PointEventArgs class.
        /// </summary>
        public PointEventArgs()
        {
        }

    }
}
