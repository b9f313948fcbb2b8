/*
 * Writes a list of rule records to a delimited text file: a header row of seven column titles
 * looked up from resources, then one row per rule with seven fields joined by the same separator.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace RulesExport
{
    internal static class RulesFileWriter
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ExportRules(List<Zenmetra.Models.RulesInfo> rules, Object fileName)
        {
            // The cast requires fileName to be a string, and File.Create overwrites any existing
            // file; errors here come before the try, so they reach the caller.
            System.IO.Stream stream = System.IO.File.Create((string)fileName);
            System.IO.StreamWriter writer = new System.IO.StreamWriter(stream, Encoding.GetEncoding(0));
            String header = "";
            string separator = Resources2.ResourceLookup.GetString2(20680);
            try
            {
                // The seven titles match the seven fields written for each rule below, so header
                // and rows line up.
                header = header + Resources2.ResourceLookup.GetString2(72704) + separator +
                Resources2.ResourceLookup.GetString2(72732) + separator +
                Resources2.ResourceLookup.GetString2(72752) + separator +
                Resources2.ResourceLookup.GetString2(72772) + separator +
                Resources2.ResourceLookup.GetString2(72792) + separator +
                Resources2.ResourceLookup.GetString2(72812) + separator +
                Resources2.ResourceLookup.GetString2(72834);
                writer.WriteLine(header);
                string line = "";
                for (int i = 0; i < rules.Count; i++)
                {
                    // Concatenation turns each field into text and a null field into an empty
                    // string, so a rule with only ProvinceName set gives that name followed by six
                    // separators.
                    line = rules[i].ProvinceName + separator +
                        rules[i].CityName + separator +
                        rules[i].AreaName + separator +
                        rules[i].FormName + separator +
                        rules[i].Priority + separator +
                        rules[i].NoSendAdd + separator +
                        rules[i].DeleteStatus;
                    writer.WriteLine(line);
                }
                writer.Close();
                stream.Close();
            }
            catch
            {
            }
            finally
            {
                writer.Close();
                stream.Close();
            }
        }
    }
}
