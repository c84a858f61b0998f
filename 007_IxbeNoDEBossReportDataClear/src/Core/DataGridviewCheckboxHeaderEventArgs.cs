/*
 * Event data for a click on a checkbox header, carrying the header's checked state, which is false
 * until a handler or the raiser sets it.
 */
using System;
using System.Windows.Forms;
namespace IxbeNo.DE.BossReport.DataClear.Core
{
    /// <summary>  
    /// CheckBox事件的自定义参数.  
    /// </summary>  
    public class DataGridviewCheckboxHeaderEventArgs : EventArgs
    {
        /// <summary>  
        /// CheckBox的状态,依此来实现全部显示或全不显示.  
        /// </summary>  
        public bool CheckedState { get => checkedState; set => checkedState = value; }
        private bool checkedState = false;
    }
}
