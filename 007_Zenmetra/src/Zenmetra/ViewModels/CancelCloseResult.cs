/*
 * Holds an index, a result string and a time string, each a get/set property over its own private
 * field, with no checks or conversion.
 */
using System;
using System.Windows;
using DevExpress.Xpf.Grid;
using System.Windows.Controls;
using Zenmetra.Models;

namespace Zenmetra.ViewModels
{
    public class CancelCloseResult {
        private int __Index;
        private string __Result;
        private string __Time;
        public int Index
        {
            get { return __Index; }
            set { __Index = value; }
        }

        public string Result
        {
            get { return __Result; }
            set { __Result = value; }
        }

        /// <summary>
        /// Time is kept as text, so callers do any parsing or formatting.
        /// </summary>
        public string Time
        {
            get { return __Time; }
            set { __Time = value; }
        }

        /// <summary>
        /// Leaves Index at zero and Result and Time null until callers set them.
        /// </summary>
        public CancelCloseResult()
        {
        }
    }
}
