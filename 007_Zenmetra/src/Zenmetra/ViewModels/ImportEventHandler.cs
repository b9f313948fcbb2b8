/*
 * Import callback carrying column mappings, template name, source, title row index, sheet name and
 * a CSV flag.
 */
using Zenmetra.ViewModels.Models;
using System.Collections.Generic;

namespace Zenmetra.ViewModels
{
    public delegate void ImportEventHandler(List<ComBoxEditData> cols, string templateName, string from, int titleRowIndex, string sheetName, bool isCsv);
}
