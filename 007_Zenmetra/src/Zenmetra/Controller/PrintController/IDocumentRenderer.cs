/*
 * Contract for filling a WPF FlowDocument from a list of OrderInfo records.
 */
using System.Windows.Documents;
using System.Collections.Generic;
using Zenmetra.Models;

namespace Zenmetra.Controller.PrintController
{
    public interface IDocumentRenderer
    {
        void Render(FlowDocument doc, List<OrderInfo> data);
    }
}
