/*
 * Fills a flow document's order table from a list of orders. The row group named rowsArea gives
 * its first row as a template. That row is kept, any other rows are dropped, and one row of seven
 * cells is appended per order. Each cell reuses the style of the template's first cell.
 */
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows;
using Zenmetra.Models;

namespace Zenmetra.Controller.PrintController
{
    public class OrderDocumentRenderer : IDocumentRenderer
    {

        public void Render(FlowDocument doc, List<OrderInfo> data)
        {
            var orderRowGroup = doc.FindName("rowsArea") as TableRowGroup;

            // The document must hold a TableRowGroup named rowsArea with at least one row, or
            // these lines throw.
            var rowTemplate = orderRowGroup.Rows[0];

            // Clearing before re-adding the template means a second render replaces the earlier
            // order rows rather than adding more after them.
            orderRowGroup.Rows.Clear();
            orderRowGroup.Rows.Add(rowTemplate);


            //常用的style
            var cellStyle = rowTemplate.Cells[0].Style;

            foreach (var r in data)
            {
                var row = new TableRow();
                var newCell = new TableCell(new Paragraph(new Run(r.OrderId.ToString())));
                newCell.Style = cellStyle;
                row.Cells.Add(newCell);

                newCell = new TableCell(new Paragraph(new Run(r.ItemName)));
                newCell.Style = cellStyle;
                row.Cells.Add(newCell);

                newCell = new TableCell(new Paragraph(new Run(r.ItemCode)));
                newCell.Style = cellStyle;
                row.Cells.Add(newCell);

                newCell = new TableCell(new Paragraph(new Run(r.DealCount.ToString())));
                newCell.Style = cellStyle;
                row.Cells.Add(newCell);

                newCell = new TableCell(new Paragraph(new Run(r.DealPrice.ToString())));
                newCell.Style = cellStyle;
                row.Cells.Add(newCell);

                // Line amount is count times price: a count of 3 at price 20 gives 60.
                newCell = new TableCell(new Paragraph(new Run((r.DealCount * r.DealPrice).ToString())));
                newCell.Style = cellStyle;
                row.Cells.Add(newCell);

                // The seventh column is left blank for every order.
                newCell = new TableCell(new Paragraph(new Run("")));
                newCell.Style = cellStyle;
                row.Cells.Add(newCell);


                orderRowGroup.Rows.Add(row);
            }


        }
    }
}
