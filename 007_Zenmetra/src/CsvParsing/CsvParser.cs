/*
 * Splits CSV text into rows of string fields in one character scan, tracking whether it is inside
 * quotes and at a field start. Rows end only at a carriage return, optionally followed by a line
 * feed; a bare line feed outside quotes stays in the field.
 */
using System.Collections.Generic;
using System.Text;

namespace CsvParsing
{
    internal class CsvParser
    {
        /// <summary>
        /// Returns null for null input; any non-string argument fails at the cast.
        /// </summary>
        internal static string[][] ParseCsv(object text)
        {
            if (text == null)
            {
                return null;
            }

            string source = (string)text;
            List<string[]> rows = new List<string[]>();
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool inQuotes = false;
            bool fieldStart = true;
            // Index just past the last row break, or -1 if there is none; the final check uses it
            // to avoid an empty trailing row.
            int rowEnd = -1;

            for (int n = 0; n < source.Length; n++)
            {
                char ch = source[n];
                if (inQuotes)
                {
                    if (ch != '"')
                    {
                        field.Append(ch);
                    }
                    else if (n < source.Length - 1 && source[n + 1] == '"')
                    {
                        field.Append('"');
                        n++;
                    }
                    else
                    {
                        inQuotes = false;
                    }
                }
                else if (ch == '\r')
                {
                    if (field.Length > 0 || fieldStart)
                    {
                        fields.Add(field.ToString());
                        field.Remove(0, field.Length);
                    }
                    rows.Add(fields.ToArray());
                    fields.Clear();
                    fieldStart = true;
                    if (n < source.Length - 1 && source[n + 1] == '\n')
                    {
                        n++;
                    }
                    rowEnd = n + 1;
                }
                else if (ch == '"')
                {
                    // A quote opens quoting only at a field start; anywhere else it is kept as
                    // literal text.
                    if (fieldStart)
                    {
                        inQuotes = true;
                    }
                    else
                    {
                        field.Append(ch);
                    }
                }
                else if (ch == ',')
                {
                    fields.Add(field.ToString());
                    field.Remove(0, field.Length);
                    fieldStart = true;
                }
                else
                {
                    fieldStart = false;
                    field.Append(ch);
                }
            }

            // Keeps a trailing empty field unless the input ended right after a row break: "a,"
            // gives ["a",""], "a\r\n" gives ["a"], and empty input gives one row holding one empty
            // field.
            if (field.Length > 0 || (fieldStart && rowEnd != source.Length))
            {
                fields.Add(field.ToString());
            }
            if (fields.Count > 0)
            {
                rows.Add(fields.ToArray());
            }
            return rows.ToArray();
        }
    }
}
