/*
 * Helper for bill plug-ins that keeps one field unique across the rows of an entity. SetNoUniqe
 * reads the entity's rows and checks which event args is non-null. For a value update it reports
 * whether the new value's Number matches another row's. For an F7 selection it narrows the list
 * filter to leave out objects already chosen on other rows. When both args are given updE wins,
 * and when neither is given nothing is checked.
 */
using Kingdee.BOS.Core.Metadata;
using System;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.BD.DE.Business.PlugIn
{
    class Common : object
    {
        /// <summary>
        /// 将校验是否重复的方法，提取到公用类，方便后续服用
        /// </summary>
        /// <param name="View">当前界面对象</param>
        /// <param name="updE">值修改(值改变前)事件的事件参数类</param>
        /// <param name="f7E">F7选择事件(打开F7选择表单之前触发)的事件参数类</param>
        /// <param name="sEntity">精确到行的实体的标识</param>
        /// <param name="sFilterKey">过滤的key字段</param>
        public bool SetNoUniqe(Kingdee.BOS.Core.Bill.IBillView View, BeforeUpdateValueEventArgs updE, BeforeF7SelectEventArgs f7E,
            string sEntity, string sFilterKey)
        {
            // Only the value-update path can set this; the F7 path and the no-args case return
            // false.
            bool isDuplicate = false;
            //获取子单据体实体的数据包
            Entity billEntity = View.Model.BillBusinessInfo.GetEntity(sEntity);

            DynamicObjectCollection rowData = View.Model.GetEntityDataObject(billEntity);
            //获取数据包的行数
            int rowCount = View.Model.GetEntryRowCount(sEntity);

            if (updE != null)
            {
                isDuplicate = updEvent(rowCount, updE, rowData);//值修改事件
            }
            else if (f7E != null)
            {
                f7Event(rowCount, f7E, rowData, sFilterKey);//F7选择事件
            }
            return isDuplicate;
        }

        #region 校验是否有重复-值修改(值改变前)
        /// <summary>
        /// 值修改(值改变前)
        /// </summary>
        /// <param name="rowCount">行数</param>
        /// <param name="updE">值修改(值改变前)事件的事件参数类</param>
        /// <param name="dbc">单据体实体的数据包</param>
        private bool updEvent(int rowCount, BeforeUpdateValueEventArgs updE, DynamicObjectCollection dbc)
        {
            bool isDuplicate = false;
            string FID = "";//根据正确录入的数据记录工种数据的FID
            Dictionary<int, string> dicData = new Dictionary<int, string>();

            DynamicObject dsType = updE.Value as DynamicObject;

            //遍历行
            for (int i = 0; i < rowCount; i++)
            {
                // The edited row is left out, so keeping the same value on it is not a duplicate.
                if (i != updE.Row)//不包括当前行（当前行已经保存）
                {
                    DynamicObject currRow = dbc[i][updE.Key] as DynamicObject;
                    //20160802 修正错误：当行编号为空时抛出异常
                    FID = currRow == null ? "" : Convert.ToString(currRow["Number"]);
                    dicData.Add(i, FID);
                }
            }
            // Matching is by Number, not by id: rows numbered "A01" and "" with a new value "A01"
            // return true.
            string sNewNumber = dsType == null ? "" : dsType["Number"].ToString();
            if (sNewNumber.Length > 0)
            {
                if (dicData.ContainsValue(sNewNumber))//判断缓存中是否有数据等于新录入的值
                {
                    isDuplicate = true;
                } 
            }
            dicData.Clear();
            return isDuplicate;
        }
        #endregion

        #region 设置F7字段过滤条件
        /// <summary>
        /// 过滤F7
        /// </summary>
        /// <param name="rowCount">行数</param>
        /// <param name="f7E">F7选择事件(打开F7选择表单之前触发)的事件参数类</param>
        /// <param name="dbc">分录实体的数据包</param>
        /// <param name="sFilterKey">过滤的key字段</param>
        private void f7Event(int rowCount, BeforeF7SelectEventArgs f7E, DynamicObjectCollection dbc, string sFilterKey)
        {
            string FID = "";

            //遍历行
            for (int i = 0; i < rowCount; i++)
            {
                if (i != f7E.Row)//当前行不匹配
                {
                    DynamicObject currentRow = dbc[i][f7E.FieldKey] as DynamicObject;

                    //找出所有的FID
                    long lFID = currentRow == null ? 0 : Convert.ToInt64(currentRow["Id"]);
                    FID += lFID.ToString() + ",";
                }
            }
            // FID is empty only when there are no rows or the only row is the current one; the
            // filter is then left unchanged.
            if (FID.Length > 0)
            {
                FID = FID.Substring(0, FID.Length - 1);
                // sFilterKey is inserted verbatim; ids 3, 0 and 8 give " <sFilterKey> NOT IN
                // (3,0,8) ".
                string sFilter = string.Format(" " + sFilterKey + " NOT IN ({0}) ", FID);
                // A non-empty filter is joined with AND, so its earlier conditions still hold.
                if (string.IsNullOrEmpty(f7E.ListFilterParameter.Filter))
                {
                    f7E.ListFilterParameter.Filter += sFilter;
                }
                else
                {
                    f7E.ListFilterParameter.Filter = f7E.ListFilterParameter.Filter + " AND " + sFilter;
                }
            }
        }
        #endregion


    }
}
