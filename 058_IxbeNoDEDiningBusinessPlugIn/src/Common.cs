/*
 * Keeps a base-data field unique across the rows of one entry entity. SetNoUniqe reads the
 * entity's rows and acts on whichever event argument is non-null. With a value-update argument, it
 * reports whether the chosen item's Number already appears on another row. Otherwise, with an F7
 * argument, it narrows the lookup list so that items used on other rows are excluded. The update
 * argument wins when both are passed, and the F7 path always returns false.
 */
using System;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.ServiceHelper;


namespace IxbeNo.DE.Dining.Business.PlugIn
{
    public class Common : IxbeNo.DE.Common.DECommon
    {
        public bool SetNoUniqe(IBillView View, BeforeUpdateValueEventArgs updE, BeforeF7SelectEventArgs f7E, string sEntity, string sFilterKey)
        {
            bool isDuplicate = false;
            Entity entity = View.Model.BillBusinessInfo.GetEntity(sEntity);
            DynamicObjectCollection c = View.Model.GetEntityDataObject(entity);
            int EntryRowCount = View.Model.GetEntryRowCount(sEntity);

            if (updE != null) isDuplicate = updEvent(EntryRowCount, updE, c);
            else if (f7E != null) f7Event(EntryRowCount, f7E, c, sFilterKey);

            return isDuplicate;
        }

        /// <summary>
        /// 更新值前事件
        /// </summary>
        /// <param name="rowCount"></param>
        /// <param name="updE"></param>
        /// <param name="dbc"></param>
        /// <returns></returns>
        private bool updEvent(int rowCount, BeforeUpdateValueEventArgs updE, DynamicObjectCollection dbc)
        {
            bool isDuplicate = false;
            string tNumber = "";
            Dictionary<int, string> d = new Dictionary<int, string>();
            var dynObj = updE.Value as DynamicObject;

            for (int i = 0; i < rowCount; i++)
            {
                // The row being edited is skipped so that its own current value is never counted
                // as a duplicate of itself.
                if (i != updE.Row)
                {
                    var dynObjItem = dbc[i][updE.Key] as DynamicObject;
                    tNumber = dynObjItem == null ? "" : Convert.ToString(dynObjItem["Number"]);
                    // Keys are row indexes, so each row is added once; only the values are
                    // searched below.
                    d.Add(i, tNumber);
                }
            }

            string tmpNumber = dynObj == null ? "" : dynObj["Number"].ToString(); ;
            // An empty number never counts as a duplicate. Example: rows 0 and 2 hold A01 and B02,
            // and row 1 picks A01, so the result is true.
            if (tmpNumber.Length > 0 && d.ContainsValue(tmpNumber))
            {
                isDuplicate = true;
            }
            d.Clear();

            return isDuplicate;

        }

        /// <summary>
        /// f7数据过滤
        /// </summary>
        /// <param name="rowCount"></param>
        /// <param name="f7E"></param>
        /// <param name="dbc"></param>
        private void f7Event(int rowCount, BeforeF7SelectEventArgs f7E, DynamicObjectCollection dbc, string sFilterKey)
        {
            string str = "";

            for (int i = 0; i < rowCount; i++)
            {
                if (i != f7E.Row)
                {
                    var dynObj = dbc[i][f7E.FieldKey] as DynamicObject;
                    // A row with no value adds Id 0 to the excluded list.
                    long tId = dynObj == null ? 0 : Convert.ToInt64(dynObj["Id"]);
                    str += tId.ToString() + ",";
                }
            }

            if (str.Length > 0)
            {
                // Drops the trailing comma. Example: rows 0 and 2 hold Ids 101 and 205 while row 1
                // opens F7, so str becomes 101,205 and the clause is sFilterKey NOT IN (101,205).
                str = str.Substring(0, str.Length - 1);
                var strFid = string.Format(" " + sFilterKey + " NOT IN ({0}) ", str);
                // An existing list filter is kept and joined with AND; with none, the clause
                // becomes the whole filter. When only one row exists, nothing is collected and the
                // filter is left alone.
                if (string.IsNullOrEmpty(f7E.ListFilterParameter.Filter))
                {
                    f7E.ListFilterParameter.Filter += strFid;
                }
                else
                {
                    f7E.ListFilterParameter.Filter += " AND " + strFid;
                }
            }

        }



    }
}
