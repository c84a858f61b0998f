/*
 * Extension methods on a bill plug-in that stop rows of a host entry from pointing at the same
 * object, all driven by one NestedEntryEventArgs. GetSubEntityFilter builds a filter string from
 * the foreign key, the mutex values and the mapped object id of every row. SetCurrentRowKey stores
 * the mapped id of the clicked row in ice.CurrentRowKey. IgnoreChange cancels a value update that
 * breaks the foreign key or mutex rule, or that picks an object another row already uses. Because
 * IgnoreChange compares against CurrentRowKey, SetCurrentRowKey must run on row click for
 * re-picking the current row's own value to pass.
 */
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Linq;
namespace IxbeNo.BD.DE.Business.PlugIn
{
    public static class AbstractBillPlugInExt
    {
        
        /// <summary>
        /// 嵌套表子单据体参数设置
        /// </summary>
        public static string GetSubEntityFilter(this AbstractBillPlugIn plugIn, NestedEntryEventArgs ice, int row = -1)
        {
            // Each clause is added with "and" only when an earlier clause exists, so empty
            // ForeignKey and MutexValue and no rows give an empty string.
            string filter = string.Empty;
            if (!string.IsNullOrEmpty(ice.ForeignKey))
            {
                // ForeignKeyValue goes in unquoted; a key K with value "5" gives "K=5".
                filter = string.Format("{0}={1}", ice.ForeignKey, ice.ForeignKeyValue);
            }
            if (!string.IsNullOrEmpty(ice.MutexValue))
            {
                if (string.IsNullOrEmpty(filter))
                {
                    // MutexValue is inserted as is, so it must already be a list that is valid
                    // inside IN (...).
                    filter = string.Format("{0} not in ({1})", ice.PrimaryKey, ice.MutexValue);
                }
                else
                {
                    filter = string.Format("{0} and {1} not in ({2})", filter, ice.PrimaryKey, ice.MutexValue);
                }
            }

            var entity = plugIn.View.Model.BillBusinessInfo.GetEntity(ice.HostEntry);
            var entryData = plugIn.View.Model.GetEntityDataObject(entity);
            var count = plugIn.View.Model.GetEntryRowCount(ice.HostEntry);
            if (count > 0)
            {
                string ids = "";
                // row is the index to skip; the default of -1 matches no index, so every row is
                // included.
                for (int i = 0; i < count; i++)
                {
                    if (i != row)
                    {
                        var currRow = entryData[i][ice.MapObjKey] as DynamicObject;
                        // A row with an empty mapped field adds 0; rows mapped to 7, nothing and 9
                        // build "7,0,9,", which is trimmed to "7,0,9".
                        ids += (currRow == null ? 0 : Convert.ToInt64(currRow["Id"])).ToString() + ",";
                    }                    
                }
                // ids is empty only when the single row is the skipped one, that is count 1 and
                // row 0.
                if (ids.Length > 0)
                {
                    ids = ids.Substring(0, ids.Length - 1);
                    if (string.IsNullOrEmpty(filter))
                    {
                        // The mutex and row clauses both test ice.PrimaryKey, so the result
                        // excludes both lists together.
                        filter = string.Format(" {0} NOT IN ({1})", ice.PrimaryKey, ids);
                    }
                    else
                    {
                        filter = string.Format(" {0} and {1} NOT IN ({2})", filter, ice.PrimaryKey, ids);
                    }
                }
            }

            return filter;
        }


        /// <summary>
        /// 赋值当前选中行标识
        /// </summary>
        public static void SetCurrentRowKey(this AbstractBillPlugIn plugIn, EntityRowClickEventArgs e, NestedEntryEventArgs ice)
        {
            var entity = plugIn.View.Model.BillBusinessInfo.GetEntity(ice.HostEntry);
            // The key read is the raw id column, MapObjKey + "_ID", of the clicked row only.
            var entryData = plugIn.View.Model.GetEntityDataObject(entity, e.Row);
            if(entryData!=null)
            {
                var key = entryData[ice.MapObjKey+"_ID"].ToString();
                if (key != null)
                {
                    ice.CurrentRowKey = key.ToString();
                }
            }
        }

        /// <summary>
        /// 忽略值修改
        /// </summary>
        public static void IgnoreChange(this AbstractBillPlugIn plugIn, BeforeUpdateValueEventArgs e, NestedEntryEventArgs ice)
        {
            // Only object values are checked; clearing the field (null) always passes.
            var currObj = e.Value as DynamicObject;
            if (currObj == null)
            {
                return;
            }
            var entity = plugIn.View.Model.BillBusinessInfo.GetEntity(ice.HostEntry);
            var entryData = plugIn.View.Model.GetEntityDataObject(entity);
            if(!string.IsNullOrEmpty(ice.ForeignKey))
            {
                // The chosen object's ForeignKey object must have an "ID" equal, as a string, to
                // ForeignKeyValue.
                var foreignField = (e.Value as DynamicObject)[ice.ForeignKey] as DynamicObject;
                if(foreignField == null || foreignField["ID"].ToString() != ice.ForeignKeyValue)
                {
                    e.Cancel = true;
                }
            }
            // No check returns early; once e.Cancel is true a later check never resets it.
            if (!string.IsNullOrEmpty(ice.MutexValue))
            {
                var foreignField = e.Value as DynamicObject;
                // Compares whole ids from the comma-separated list, so "12" does not match a
                // MutexValue of "112".
                if (ice.MutexValue.Split(',').Any(v => v.Trim(' ', '\'') == foreignField["ID"].ToString()))
                {
                    e.Cancel = true;
                }
            }
            // When the chosen object is the one stored as CurrentRowKey the duplicate check is
            // skipped. Otherwise any row of the host entry, including the current one, that maps
            // to this id cancels the change.
            if (currObj["Id"].ToString() != ice.CurrentRowKey)
            {
                var rows = entryData
                    .Where(item => item[ice.MapObjKey + "_ID"].ToString() == currObj["Id"].ToString())
                    .Select(item => item);
                if (rows.Count() > 0)
                {
                    e.Cancel = true;
                }
            }
        }
    }
}
