/*
 * Draws a check box in the middle of a DataGridView column header and flips its own checked flag
 * when a click lands on it. Paint works out where the box is and stores that place for
 * OnMouseClick to test against. A click then raises OnCheckBoxClicked with the new state and
 * repaints the cell.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace IxbeNo.DE.BossReport.DataClear.Core
{
    /// <summary>  
    /// 带CheckBox的列头单元格,点击CheckBox时触发OnCheckBoxClicked.  
    /// </summary>  
    public class DataGridViewCheckBoxHeaderCell : DataGridViewColumnHeaderCell
    {
        /// <summary>
        /// Changes only through clicks on the box; nothing here reads the state of the rows.
        /// </summary>
        private bool checkedState = false;
        private Rectangle checkBoxBounds;

        /// <summary>  
        /// CheckBox被点击,参数为点击后的状态.  
        /// </summary>  
        public event Action<object, DataGridviewCheckboxHeaderEventArgs> OnCheckBoxClicked;

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates dataGridViewElementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            // The box sits in the middle of the cell; its bounds are kept relative to the cell for
            // the click test.
            int size = 14;
            // Example: a cell at X=200, Y=0 that is 100 wide and 24 high gets its box at X=243,
            // Y=5.
            Rectangle box = new Rectangle(cellBounds.X + (cellBounds.Width - size) / 2, cellBounds.Y + (cellBounds.Height - size) / 2, size, size);
            checkBoxBounds = new Rectangle(box.X - cellBounds.X, box.Y - cellBounds.Y, size, size);
            ControlPaint.DrawCheckBox(graphics, box, checkedState ? ButtonState.Checked : ButtonState.Normal);
        }

        protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
        {
            // Before the first Paint the bounds are an empty rectangle, so no click can hit the
            // box.
            if (checkBoxBounds.Contains(e.Location))
            {
                // The flag flips before the event fires, so handlers receive the state after the
                // click.
                checkedState = !checkedState;
                OnCheckBoxClicked?.Invoke(this, new DataGridviewCheckboxHeaderEventArgs() { CheckedState = checkedState });
                // Invalidating the cell makes Paint run again and draw the new state.
                this.DataGridView?.InvalidateCell(this);
            }
            // Base handling runs for every click, whether or not the box was hit.
            base.OnMouseClick(e);
        }
    }
}
