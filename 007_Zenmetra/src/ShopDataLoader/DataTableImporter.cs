/*
 * Reads a cached XML data set from the application root and copies the first row of one named
 * table into a new row with a fixed set of columns. It also builds a per-shop data path from the
 * shop's type and ident. Column names, column types, the file name and the path format all come
 * from the numbered resource lookup, so those strings define the schema.
 */
using System;
using System.Data;
using System.IO;
using Zenmetra.Models;

namespace ShopDataLoader
{
    internal class DataTableImporter
    {
        /// <summary>
        /// Builds an empty row with the cache columns and fills it from the first row of the cached table with the given name.
        /// </summary>
        public static DataRow LoadShopRow(object ts)
        {
            // Callers pass the table name as object, and a non-string argument throws
            // InvalidCastException here.
            string tableName = (string)ts;
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();

            // The file path is joined by plain concatenation, not Path.Combine, so the separator
            // must come from the root path or the resource string.
            ds.ReadXml(PrintTools.PrintCheckHelper.GetRootPath() + LoadResourceString(21442));

            DataTable source = null;
            // The first table whose name matches exactly, case-sensitively, is used.
            foreach (DataTable tmp in ds.Tables)
            {
                if (tmp.TableName == tableName)
                {
                    source = tmp;
                    break;
                }
            }

            DataRow dr = null;
            dt.TableName = tableName;

            // Every column except the one added below shares this resolved type.
            Type textType = Type.GetType(LoadResourceString(21508));
            dt.Columns.Add(LoadResourceString(21484), textType);
            dt.Columns.Add(LoadResourceString(21538), textType);
            dt.Columns.Add(LoadResourceString(21564), textType);
            dt.Columns.Add(LoadResourceString(21586), textType);
            dt.Columns.Add(LoadResourceString(21608), textType);
            dt.Columns.Add(LoadResourceString(21632), textType);
            dt.Columns.Add(LoadResourceString(21656), textType);
            dt.Columns.Add(LoadResourceString(21682), textType);
            dt.Columns.Add(LoadResourceString(21704), textType);
            dt.Columns.Add(LoadResourceString(21732), textType);
            dt.Columns.Add(LoadResourceString(21758), textType);
            dt.Columns.Add(LoadResourceString(21784), textType);
            dt.Columns.Add(LoadResourceString(21806), textType);
            dt.Columns.Add(LoadResourceString(21834), textType);
            dt.Columns.Add(LoadResourceString(21852), Type.GetType(LoadResourceString(21886)));
            dt.Columns.Add(LoadResourceString(21914), textType);
            dt.Columns.Add(LoadResourceString(21936), textType);
            dt.Columns.Add(LoadResourceString(21972), textType);

            // NewRow gives a row with dt's schema that is not added to dt.Rows.
            dr = dt.NewRow();

            // A missing table or an empty one yields the new row with every field still DBNull.
            if (source == null || source.Rows.Count == 0)
            {
                return dr;
            }

            // Only columns present in both tables are copied. Extra source columns are ignored,
            // and target columns the source lacks stay DBNull.
            foreach (DataColumn column in source.Columns)
            {
                if (dt.Columns.Contains(column.ColumnName))
                {
                    dr[column.ColumnName] = source.Rows[0][column.ColumnName];
                }
            }

            return dr;
        }

        public static string GetShopDataPath(object shop)
        {
            ShopInfo info = (ShopInfo)shop;
            string path = Path.Combine(PrintTools.PrintCheckHelper.GetRootPath(), LoadResourceString(21994));
            // The resource format string receives ShopType as argument 0 and ShopIdent as argument
            // 1.
            path = Path.Combine(path, string.Format(LoadResourceString(22020), info.ShopType, info.ShopIdent));
            return path;
        }

        private static string LoadResourceString(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }
    }
}
