/*
 * Keeps a base data field from repeating across the rows of a bill entry grid. For typed input it
 * reports whether the entered number already appears in another row. For the F7 list it adds a NOT
 * IN condition with the ids used in the other rows. SetNoUniqe reads the entry data once and
 * passes it to updEvent or f7Event, depending on which event args is not null.
 */
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeNo.DE.Common
{
    [Description("F7选择界面不再显示已选择的资料，或者手输编码引入，当编码在列表中已存在，手输无效公共方法")]
    public class F7FilterHasChosenCommon
    {

        #region 防止引入的时候维护相同的编码
        /// <summary>
        /// 防止引入的时候维护相同的编码
        /// </summary>
        public bool SetNoUniqe(IBillView View, BeforeUpdateValueEventArgs updE, BeforeF7SelectEventArgs f7E, string sEntity, string sFilterKey)
        {
            bool bResult = false;

            Entity entity = View.Model.BillBusinessInfo.GetEntity(sEntity);
            DynamicObjectCollection data = View.Model.GetEntityDataObject(entity);
            int rowCount = View.Model.GetEntryRowCount(sEntity);

            // updE wins when both args are given. The result is true only for a duplicate typed
            // number; the F7 path always returns false.
            if (updE != null)
            {//手写引入
                bResult = updEvent(rowCount, updE, data);
            }
            else if (f7E != null)
            {//列表引入
                f7Event(rowCount, f7E, data, sFilterKey);
            }
            return bResult;
        }

        private bool updEvent(int rowCount, BeforeUpdateValueEventArgs updE, DynamicObjectCollection dbc)
        {
            bool bResult = false;
            string number = "";
            Dictionary<int, string> dic = new Dictionary<int, string>();
            DynamicObject dy = updE.Value as DynamicObject;
            for (int i = 0; i < rowCount; i++)
            {
                if (i != updE.Row)
                {//除自身行数
                    // Rows without a value count as "".
                    DynamicObject dobj = dbc[i][updE.Key] as DynamicObject;
                    number = dobj == null ? "" : Convert.ToString(dobj["Number"]);
                    dic.Add(i, number);
                }
            }
            string newValue = dy == null ? "" : dy["Number"].ToString();
            // An empty new value is never reported, so clearing a field is always allowed.
            // Example: other rows hold A01 and A02; entering A02 returns true.
            if (newValue.Length > 0 && dic.ContainsValue(newValue))
            {
                bResult = true;
            }
            dic.Clear();
            return bResult;
        }

        private void f7Event(int rowCount, BeforeF7SelectEventArgs f7E, DynamicObjectCollection dbc, string sFilterKey)
        {
            string id = "";
            string sFilter;
            for (int i = 0; i < rowCount; i++)
            {
                if (i != f7E.Row)
                {//除自身行数
                    DynamicObject dyn = dbc[i][f7E.FieldKey] as DynamicObject;
                    long dynid = dyn == null ? 0 : Convert.ToInt64(dyn["Id"]);
                    // Empty rows add 0. Example: rows hold 5, the edited row and 9, giving "5,9"
                    // and the condition " FID NOT IN (5,9) " when sFilterKey is FID.
                    id += dynid.ToString() + ",";
                }
            }
            // The length is zero only when the grid has no other row, and then the filter is left
            // unchanged.
            if (id.Length > 0)
            {
                id = id.Substring(0, id.Length - 1);
                sFilter = string.Format(" " + sFilterKey + " NOT IN ({0}) ", id);
                // An existing filter is kept and joined with AND.
                if (string.IsNullOrEmpty(f7E.ListFilterParameter.Filter))
                {
                    f7E.ListFilterParameter.Filter += sFilter;
                }
                else
                {
                    f7E.ListFilterParameter.Filter += " AND " + sFilter;
                }
            }
        }
        #endregion
    }
}
