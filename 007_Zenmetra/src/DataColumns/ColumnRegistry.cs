using System.Collections.Generic;
using Zenmetra.Models;

namespace DataColumns
{
    /// <summary>
    /// Columns the start adds to a table when the table lacks them (table name, columns). The
    /// upgrade tool's steps and the schema already give the tables their newest shape, so no column
    /// is listed yet; one added here is checked and created at every start.
    /// </summary>
    internal static class ColumnRegistry
    {
        internal static readonly Dictionary<string, List<InitColumn>> ColumnsByTable = new Dictionary<string, List<InitColumn>>();
    }
}
