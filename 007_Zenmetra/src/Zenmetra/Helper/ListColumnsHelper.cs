/*
 * Restores a grid's saved column layout from an XML file named after the list when the helper is
 * built, and writes the layout back to that same file when SaveLayout is called.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Grid;
using System.IO;
using Zenmetra.Utility;
using System.Windows;
using DevExpress.Xpf.Core;
using Zenmetra.Helper;

namespace Zenmetra.Helper
{
    public class ListColumnsHelper
    {

        private string path;

        private  GridControl control;

        internal ListColumnsHelper(GridControl gridControl, string listName)
        {
            control = gridControl;
            if (string.IsNullOrEmpty(listName))
            {
                listName = control.Name;
            }
            // For listName "Orders" this gives ColPath\Orders.xml; the path is kept even when the
            // file is missing, so a later SaveLayout can create it.
            path = Path.Combine(SysConfig.ColPath, listName + ".xml");
            if (!File.Exists(path))
            {
                return;
            }
            TableView view = gridControl.View as TableView;
            List<FormatConditionBase> list = null;
            if (view != null)
            {
                // The conditions are copied before the restore so that, afterwards, each copy with
                // no match on field name, expression and predefined format name can be added back.
                list = view.FormatConditions.ToList();
               
            }

            try
            {
                control.RestoreLayoutFromXml(path);
                if (list != null && list.Count > 0)
                {
                    foreach(var item in list){
                        if(view.FormatConditions.FirstOrDefault(o=>o.FieldName==item.FieldName&&o.Expression==item.Expression&&o.PredefinedFormatName==item.PredefinedFormatName)==null)
                        {
                            view.AddFormatCondition(item);
                        }
                    }
                }
            }
            catch
            {
                try
                {
                    // Removing a layout file that failed to load makes the next helper for this
                    // list keep the grid's current layout.
                    File.Delete(path);
                }
                catch
                {
                }
            }
        }

        internal void SaveLayout()
        {
            control.SaveLayoutToXml(path);
        }
    }
}
