/*
 * Adds a checkbox column to a grid whose header cell raises its own click event, so the column
 * header can act as a toggle for every row.
 */
using System;
using System.Windows.Forms;
namespace IxbeNo.DE.BossReport.DataClear.Core
{
    /// <summary>  
    /// 对DataGridView的扩展方法.  
    /// </summary>  
    public static class DataGridViewExtend
    {
        /// <summary>  
        /// 对DataGridView插入CheckBoxClumn,可传入列的位置.  
        /// </summary>  
        /// <param name="dgv"></param>  
        /// <param name="name">Click事中的string参数</param>  
        /// <param name="headerText"></param>  
        /// <param name="index"></param>  
        /// <param name="width"></param>  
        /// <param name="onclick">CheckBox头部被点击的Action.</param>  
        public static void AddCheckBoxColumn(this DataGridView dgv, string name,string headerText, int index, int width, Action<object, DataGridviewCheckboxHeaderEventArgs> onclick)
        {
            DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn = new DataGridViewCheckBoxColumn();
            // The custom header cell replaces the default one so the supplied callback can be
            // attached to its OnCheckBoxClicked event.
            DataGridViewCheckBoxHeaderCell headCell= new DataGridViewCheckBoxHeaderCell();
            dataGridViewCheckBoxColumn.HeaderCell = headCell;
            dataGridViewCheckBoxColumn.Width = width;
            dataGridViewCheckBoxColumn.Name = name;
            dataGridViewCheckBoxColumn.HeaderText = headerText;
            // Turning auto-size off keeps the column at the width passed in.
            dataGridViewCheckBoxColumn.AutoSizeMode= DataGridViewAutoSizeColumnMode.None;
            headCell.OnCheckBoxClicked += onclick; 
            // The column is inserted only after it is fully set up; index must lie between 0 and
            // the current column count.
            dgv.Columns.Insert(index, dataGridViewCheckBoxColumn);
 
        }
    }
}
