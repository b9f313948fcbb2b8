/*
 * Reads typed values from cells of an NPOI HSSF row. Each typed getter takes the cell's text from
 * GetCellText, returns a fixed default when that text is empty, and otherwise converts the text
 * with Convert.
 */
using NPOI.HSSF.UserModel;
using System;

namespace App.Excel
{
    internal class ExcelCellReader
    {
        /// <summary>
        /// 获取指定单元格的文本
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        internal static string GetCellText(object row, int index)
        {
            // A negative index gives empty text, so each typed getter falls back to its
            // empty-value default instead of reading a cell.
            if (index < 0)
            {
                return "";
            }

            // The row must be an HSSFRow, or the cast throws; a missing cell reads as empty text.
            var cell = (HSSFCell)((HSSFRow)row).GetCell(index);
            return cell == null ? "" : cell.ToString();
        }

        /// <summary>
        /// 获取指定格式的时间，不适合获取空值
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        internal static DateTime GetCellDate(object row, int index)
        {
            string s = GetCellText(row, index);
            if (s.Length == 0)
            {
                // An empty cell yields ConstInfo.MySqlMaxDate, while non-empty text that is not a
                // date throws a FormatException.
                return Zenmetra.Models.ConstInfo.MySqlMaxDate;
            }
            return Convert.ToDateTime(s);
        }

        /// <summary>
        ///  获取指定格式的数字，空值获取0
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        internal static double GetCellDouble(object row, int index)
        {
            string s = GetCellText(row, index);
            if (s.Length == 0)
            {
                return 0d;
            }
            return Convert.ToDouble(s);
        }

        /// <summary>
        /// 获取指定单元格的int值
        /// </summary>
        /// <param name="row"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        internal static int GetCellInt(object row, int index)
        {
            string s = GetCellText(row, index);
            if (s.Length == 0)
            {
                return 0;
            }
            // The text is parsed as a float and then truncated toward zero, so "3.7" gives 3,
            // "-2.5" gives -2, and "12.0" gives 12.
            return (int)Convert.ToSingle(s);
        }
    }
}
