/*
 * Describes a table field item by its table definition and by observable collections of columns
 * and rows.
 */
using System.Collections.ObjectModel;

namespace Zenmetra.ViewModels
{
    public class HotTable : HotFieldItem
    {
        /// <summary>
        /// 表格定义
        /// </summary>
        public TableType TableType { get; set; }

        /// <summary>
        /// 表格列
        /// </summary>
        public ObservableCollection<HotColumn> Colums { get; set; }

        /// <summary>
        /// 表格行
        /// </summary>
        public ObservableCollection<HotRow> Rows { get; set; }

        /// <summary>
        /// Leaves Colums and Rows null until a caller assigns them.
        /// </summary>
        public HotTable()
        {

        }
    }
}
