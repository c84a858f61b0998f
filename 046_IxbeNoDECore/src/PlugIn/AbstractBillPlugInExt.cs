/*
 * Extension methods for a bill plug-in that keep the rows picked into a nested entry consistent.
 * GetSubEntityFilter builds the filter for rows that may still be picked. SetCurrentRowKey records
 * the mapped id of the clicked row in the shared NestedEntryEventArgs. IgnoreChange cancels a
 * value update that breaks the foreign key, mutex or duplicate rules, using the CurrentRowKey set
 * beforehand by SetCurrentRowKey so the clicked row may keep its own value. The remaining methods
 * read entry rows, reject empty sub-entries and hide the main toolbar.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Linq;

namespace IxbeNo.DE.Core.PlugIn
{
    public static class AbstractBillPlugInExt
    {
        /// <summary>
        /// 获取子单据体的过滤条件
        /// </summary>
        /// <param name="plugIn"></param>
        /// <param name="ice"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public static String GetSubEntityFilter(this AbstractBillPlugIn plugIn, NestedEntryEventArgs ice, int row = -1)
        {
            // Only rows whose document status is C are offered; each further condition is appended
            // with and.
            String filter = "FDOCUMENTSTATUS='C'";

            if (!String.IsNullOrEmpty(ice.ForeignKey))
                filter = String.Format("{0} and {1}={2}", filter, ice.ForeignKey, ice.ForeignKeyValue);

            if (!String.IsNullOrEmpty(ice.MutexValue))
                filter = String.Format("{0} and {1} not in ({2})", filter, ice.PrimaryKey, ice.MutexValue);

            int count = plugIn.View.Model.GetEntryRowCount(ice.HostEntry);

            var entity = plugIn.View.Model.BillBusinessInfo.GetEntity(ice.HostEntry);
            var dyc = plugIn.View.Model.GetEntityDataObject(entity);

            // Collects the mapped ids of every row except the one at index row, where -1 skips
            // none; a row with nothing mapped adds 0. For example, ForeignKey FShopId with value
            // 5, MutexValue 1,2, PrimaryKey FID and rows mapping 7, 8 and 9 with row 1 give "
            // FDOCUMENTSTATUS='C' and FShopId=5 and FID not in (1,2) and FID NOT IN (7,9)".
            if (count > 0)
            {
                string strIDs = "";
                for (int i = 0; i < count; i++)
                {
                    if (i != row)
                    {
                        var mappedObj = dyc[i][ice.MapObjKey] as DynamicObject;
                        strIDs = strIDs + (mappedObj == null ? 0 : Convert.ToInt64(mappedObj["Id"])) + ",";
                    }

                }

                if (strIDs.Length > 0)
                {
                    // Drops the trailing comma left by the loop.
                    strIDs = strIDs.Substring(0, strIDs.Length - 1);

                    if (String.IsNullOrEmpty(filter))
                        filter = String.Format(" {0} NOT IN ({1})", ice.PrimaryKey, strIDs);
                    else
                        filter = String.Format(" {0} and {1} NOT IN ({2})", filter, ice.PrimaryKey, strIDs);

                }

            }

            return filter;
        }

        public static void SetCurrentRowKey(this AbstractBillPlugIn plugIn, EntityRowClickEventArgs e, NestedEntryEventArgs ice)
        {
            var entity = plugIn.View.Model.BillBusinessInfo.GetEntity(ice.HostEntry);

            var curObj = plugIn.View.Model.GetEntityDataObject(entity, e.Row);

            // Stores the clicked row's mapped id as text, which IgnoreChange compares new
            // selections against.
            if (curObj != null && curObj[ice.MapObjKey + "_ID"].ToString() != null)
                ice.CurrentRowKey = curObj[ice.MapObjKey + "_ID"].ToString();
        }

        /// <summary>
        /// 控制单据头的某些信息不能修改，避免破坏数据
        /// </summary>
        /// <param name="plugIn"></param>
        public static void IgnoreChange(this AbstractBillPlugIn plugIn, BeforeUpdateValueEventArgs e, NestedEntryEventArgs ice)
        {
            if (e.Value == null)
            {
                return;//添加行时会触发表单事件
            }
            var currObj = e.Value as DynamicObject;
            //本单的所有明细
            DynamicObjectCollection coll = plugIn.GetEntryItems(ice.HostEntry);

            // Each check below only sets Cancel, so any one failing rejects the value while the
            // later checks still run.
            if (!String.IsNullOrEmpty(ice.ForeignKey))
            {
                var foreignKeyObj = (e.Value as DynamicObject)[ice.ForeignKey] as DynamicObject;
                if (foreignKeyObj == null || foreignKeyObj["ID"].ToString() != ice.ForeignKeyValue)
                {
                    e.Cancel = true;
                }
            }
            if (!String.IsNullOrEmpty(ice.MutexValue))
            {
                var mutexObj = (e.Value as DynamicObject);
                // Whole ids of the comma-separated list are compared, so id 1 does not match an
                // entry of 12.
                if (ice.MutexValue.Split(',').Any(v => v.Trim(' ', '\'') == mutexObj["ID"].ToString()))
                {
                    e.Cancel = true;
                }

            }
            // Picking the id already held by the current row is allowed; any other id already
            // mapped by a row of the host entry is rejected. For example, with rows mapping 7 and
            // 9 and a current key of 7, choosing 9 is cancelled and choosing 7 is kept.
            if (currObj["Id"].ToString() != ice.CurrentRowKey)
            {
                var foodDiscObj = from item in coll where item[ice.MapObjKey + "_ID"].ToString() == currObj["Id"].ToString() select item;
                if (foodDiscObj.Select(item => item).Count() > 0)
                {
                    e.Cancel = true;
                }
            }

        }

        public static DynamicObjectCollection GetEntryItems(this AbstractBillPlugIn plugIn, String entryKey)
        {
            var entity = plugIn.View.Model.BillBusinessInfo.GetEntity(entryKey);

            var coll = plugIn.View.Model.GetEntityDataObject(entity);

            return coll;
        }

        public static DynamicObject GetEntryItem(this AbstractBillPlugIn plugIn, String entryKey, int rowIndex)
        {
            // Finds the entity through View.BusinessInfo, while GetEntryItems goes through
            // Model.BillBusinessInfo.
            return plugIn.Model.GetEntityDataObject(plugIn.View.BusinessInfo.GetEntity(entryKey), rowIndex);
        }

        /// <summary>
        /// 检查某一行某一列子单据体不能为空
        /// </summary>
        /// <param name="plugIn"></param>
        /// <param name="entryItems"></param>
        /// <param name="subEntryObjName"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public static bool CheckSubEntryNull(this AbstractBillPlugIn plugIn, DynamicObjectCollection entryItems, String subEntryObjName, String errorMessage)
        {
            // subEntryObjName must name a sub-entry collection on every row. The first row whose
            // collection is empty shows the message and makes the result true, while an empty
            // entryItems returns false.
            var foodDiscObj = entryItems.FirstOrDefault(foodDisc => (foodDisc[subEntryObjName] as DynamicObjectCollection).Count == 0);
            if (foodDiscObj != null)
            {
                plugIn.View.ShowErrMessage(errorMessage);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 隐藏工具栏，用移动端扫码平台单据维护无需保存功能
        /// </summary>
        /// <param name="plugIn"></param>
        public static void HideToolBar(this AbstractBillPlugIn plugIn)
        {
            var formAp = plugIn.View.OpenParameter.FormMetaData.GetLayoutInfo().GetFormAppearance(); //加载窗体的外观  
            var barItems = formAp.Menu.GetTopLevelBarItems().Values;
            // Only top-level items and their direct children are hidden, and the item list is read
            // from the form metadata layout.
            foreach (var item in barItems)
            {
                plugIn.View.GetMainBarItem(item.Key).Visible = false;
                foreach (var subItem in item.GetChildren())
                {
                    plugIn.View.GetMainBarItem(subItem.Key).Visible = false;
                }
            }
        }
    }
}
