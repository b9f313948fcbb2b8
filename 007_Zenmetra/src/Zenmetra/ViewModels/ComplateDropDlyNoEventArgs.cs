/*
 * Event data carrying a list of strings, handed in through the constructor and stored as the same
 * list reference.
 */
using System;
using System.Collections.Generic;

namespace Zenmetra.ViewModels
{
    public class ComplateDropDlyNoEventArgs:EventArgs
    {
        public ComplateDropDlyNoEventArgs(List<string> complateDropDlyNos) { ComplateDropDlyNos = complateDropDlyNos; }
        public List<string> ComplateDropDlyNos { get; set; }
    }
}
