/*
 * Event data carrying a single string, set through its property after construction.
 */
using System;

namespace Zenmetra.ViewModels
{
    public class DropDlyNoEventArgs:EventArgs
    {
        public string ComplateDropDlyNo { get; set; }
    }
}
