/*
 * Print-completion callback receiving the trade numbers as one string plus a PrintMarks result.
 */
using System;

namespace Zenmetra.ViewModels
{
    public delegate void PrintComplateEventHandler(String tradeNos, PrintMarks printMarks);
}
