/*
 * Backs a batch form where each entry row pairs an organization with a default stock and a default
 * delivery organization, and pushes those pairs to material data. OnLoad fills the FEntity grid
 * from a service query and records the indexes of disabled organizations in disableRow.
 * AfterBindData later reads that set to paint those rows red, so the colouring depends on loading
 * running before binding. The save and update toolbar commands check permissions, then
 * CheckEntryRequired, then call the service helper; update calls UpdateMatl only after the save
 * result reports success. F7 lookups exclude values already used in other rows through SetNoUniqe
 * and f7Event, and the stock batch button fills the other rows from the first row's stock number.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Common;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.CentralDistribution.ServiceHelper;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("批量更新物料动态表单")]
    public class UpdateOrgMatlInfoEdit : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Zero-based entry row indexes filled in OnLoad and read by AfterBindData; nothing else in
        /// the class changes it, so it reflects the rows as they were loaded.
        /// </summary>
        private HashSet<int> disableRow = new HashSet<int>();//禁用组织行的索引
        /// <summary>
        ///  加载自动带出数据
        /// </summary>
        /// <param name="e"></param>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            DataTable dt = UpdateOrgMatlInfoServiceHelper.GetJALMERENUpdateOrgMatlInfo(this.Context);
            // A null table returns before the grid is cleared, so the form keeps whatever entry
            // rows it started with.
            if (dt == null)
            {
                return;
            }
            string entity = "FEntity";
            // n follows the grid row index: because the grid is emptied first, table row k becomes
            // grid row k, and SetValue targets the row just created.
            int n = 0;
            OperateResultCollection result = new OperateResultCollection();
            disableRow = new HashSet<int>();
            // Clearing first is what lets CreateNewEntryRow append at index n; without it the
            // loaded rows would sit after any existing ones and SetValue would write to the wrong
            // rows.
            View.Model.DeleteEntryData(entity);
            foreach (DataRow row in dt.Rows)
            {
                View.Model.CreateNewEntryRow(entity);
                View.Model.SetValue("FOrgID", row["FORGID"], n);
                View.Model.SetValue("FStock", row["FStock"], n);
                View.Model.SetValue("FDeliveryOrg", row["FDeliveryOrg"], n);
                if (row["orgForbidStatus"].ToString() == "B")
                {
                    //禁用状态，设置组织行为红色并禁用
                    disableRow.Add(n);
                    // Passes n + 1 because the message shows a one-based sequence number; e.g. the
                    // third table row (n = 2) is reported as row 3.
                    AddCheckMsg(result, n + 1, row["orgNumber"].ToString(), row["orgName"].ToString());
                }
                n++;
            }
            // All disabled organizations are reported together in one dialog, shown only when at
            // least one was found.
            if (result.Any())
                View.ShowOperateResult(result, "BOS_BatchTips");  
         }

        /// <summary>
        /// F7弹出前，Disable相关
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            // F7弹出就过滤掉禁用组织
            if (e.BaseDataFieldKey == "FOrgId")
            {
                // Both flags are cleared only for the FOrgId key; other base data fields keep the
                // framework defaults.
                e.IsShowApproved = false;
                e.IsShowUsed = false;
            }
        }

        /// <summary>
        /// 绑定数据后事件，设置红色行
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            EntryGrid entryGrid = View.GetControl<EntryGrid>("FEntity");
            // Each recorded index gets the same red foreground on all three columns; an index is
            // painted only if OnLoad added it earlier.
            foreach (int rowIndex in disableRow)
            {
                entryGrid.SetForecolor("FOrgId", "#FF0000", rowIndex);
                entryGrid.SetForecolor("FStock", "#FF0000", rowIndex);
                entryGrid.SetForecolor("FDeliveryOrg", "#FF0000", rowIndex);
            }
        }

        /// <summary>
        /// tbSave saves the grid, and tbUpdate saves and then updates materials. Both need the
        /// tbSave permission, tbUpdate also needs its own, and both need a passing
        /// CheckEntryRequired before any service call. A failed permission check cancels the click,
        /// while a failed required check just returns because it has already shown its own dialog.
        /// </summary>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey) 
            {
                case "tbSave":
                    if (!DECommon.CheckCustomBarItemHasPermission(this.View, e.BarItemKey))
                    {
                        this.View.ShowMessage("您没有“批量更新物料”的“修改”权限！");
                        e.Cancel = true;
                        return;
                    }
                    if (!CheckEntryRequired()) return;
                    this.View.ShowOperateResult( UpdateOrgMatlInfoServiceHelper.Save(Context,View.Model.DataObject), "BOS_BatchTips");
                    break;
                case "tbUpdate": 
                    // Update begins with a save, so the save permission is required before the
                    // update permission is even checked.
                    if (!DECommon.CheckCustomBarItemHasPermission(this.View, "tbSave"))
                    {
                        this.View.ShowMessage("您没有“批量更新物料”的“修改”权限！");
                        e.Cancel = true;
                        return;
                    }
                    if (!DECommon.CheckCustomBarItemHasPermission(this.View, e.BarItemKey))
                    {
                        this.View.ShowMessage("您没有“批量更新物料”的“更新物料”权限！");
                        e.Cancel = true;
                        return;
                    }
                    if (!CheckEntryRequired()) return;
                    // 更新物料业务
                    OperateResultCollection updateResult = UpdateOrgMatlInfoServiceHelper.Save(Context, View.Model.DataObject);
                    // UpdateMatl runs only when Save returned at least one result and the first of
                    // them succeeded; with an empty collection or a failed first result, the save
                    // results are shown and UpdateMatl is not called.
                    if (updateResult.Count > 0 && updateResult[0].SuccessStatus)
                    {
                        this.View.ShowOperateResult(UpdateOrgMatlInfoServiceHelper.UpdateMatl(Context), "BOS_BatchTips");
                    }
                    else
                        this.View.ShowOperateResult(updateResult, "BOS_BatchTips");
                    
                    break;
                 default:
                    break;
            }
        }

        /// <summary>
        /// 通用的F7特殊过滤
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            // Uppercasing lets the case labels match however the field key is cased in metadata.
            string fieldKey = e.FieldKey.ToUpper();
            switch (fieldKey)
            {
                case "FORGID":
                    // Passing null for the update args makes SetNoUniqe take the F7 branch.
                    SetNoUniqe(null, e, "FEntity", "FORGID");
                    break;
                case "FSTOCK":
                    // The filter column differs from the field key: f7Event reads the other rows'
                    // values by e.FieldKey, but it writes the NOT IN clause against FSTOCKID.
                    SetNoUniqe(null, e, "FEntity","FSTOCKID");
                    break;
                default:
                    break;
            }

        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key)
            {
                // Only an organization change reacts; setting the stock to "0" on the same row
                // keeps a stock chosen under the previous organization from staying on the row.
                case "FOrgId":
                    // 修改组织，取消上一次的仓库
                    if (e.NewValue!= e.OldValue)
                        View.Model.SetValue("FStock", "0",e.Row);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 行按钮点击
        /// </summary>
        /// <param name="e"></param>
        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);
            string fieldKey = this.View.Model.GetEntryCurrentFieldKey("FEntity");
            // Batch fill is allowed only while the focused column is FDELIVERYORG, compared in
            // uppercase exactly as GetEntryCurrentFieldKey returns it.
            if (e.BarItemKey == "tbBatchEntry" && fieldKey!= "FDELIVERYORG")
            {
                e.Cancel = true;
                this.View.ShowWarnningMessage("仅允许批量填充默认配送组织！");
                return;
            }
            if (e.BarItemKey == "tbBatchStock")
            {
                // 获取仓库分录
                DynamicObjectCollection orgCol = View.Model.DataObject["JALMEREN_OrgStockInfo"] as DynamicObjectCollection;
                // Copying needs a source row plus at least one target row, so with zero or one row
                // there is nothing to fill.
                if (orgCol.Count <= 1) return;
                // 基于第一行的仓库。获取该仓库或编码类似的仓库
                DynamicObject stock = orgCol[0]["FStock"] as DynamicObject;
                // An empty stock on the first row clears the stock on every other row instead of
                // copying it.
                if (null == stock)
                {
                    for (int i = 1; i < orgCol.Count; i++)
                    {
                        View.Model.SetValue("FStock", "0", i);
                    }
                    return;
                } 
                string stockCode = stock["Number"].ToString();
                // Collects the organization id of every row, including the first, so that
                // GetBDStock can return the stocks it finds for that number across all of these
                // organizations.
                List<int> orgIds = new List<int>();
                foreach (DynamicObject itemO in orgCol)
                {
                    orgIds.Add(Convert.ToInt32(itemO["FOrgId_Id"].ToString()));
                }
                DataTable stockTable = UpdateOrgMatlInfoServiceHelper.GetBDStock(Context, stockCode, orgIds);
                // Row 0 is the source and is skipped. For each later row, every stock row whose
                // FUSEORGID equals that row's organization id is assigned in turn, so the last
                // match in the table wins. A row with no match keeps its previous stock.
                for (int i = 1; i < orgCol.Count; i++)
                {
                    foreach (DataRow row in stockTable.Rows)
                    {
                        if (orgCol[i]["FOrgId_Id"].ToString() == row["FUSEORGID"].ToString())
                        {
                            // 赋值
                            View.Model.SetValue("FStock", row["FSTOCKID"], i);
                        }
                    }
                }
            }
        }

        #region 方法
        /// <summary>
        /// 必填检查
        /// </summary>
        private bool CheckEntryRequired()
        {
            DynamicObjectCollection dyc = View.Model.DataObject["JALMEREN_OrgStockInfo"] as DynamicObjectCollection;
            int index = 0;
            // Every row is checked for all three fields and every gap is collected before one
            // dialog is shown; e.g. row 2 missing both stock and delivery organization yields two
            // messages numbered 2.
            OperateResultCollection result = new OperateResultCollection();
            foreach (DynamicObject item in dyc)
            {
                if (item["FOrgID"] == null)
                {
                    AddCheckMsg(result, index + 1, "组织");
                }
                if (item["FStock"] == null)
                {
                    AddCheckMsg(result, index + 1, "默认仓库");
                }
                if (item["FDeliveryOrg"] == null)
                {
                    AddCheckMsg(result, index + 1, "默认配送组织");
                }
                index++;
            }
            // An empty entry collection produces no messages and passes; false is returned only
            // after the dialog has been shown.
            if (result.Count > 0)
            {
                View.ShowOperateResult(result, "BOS_BatchTips"); 
                return false;
            }
            else return true;
        }

        /// <summary>
        /// 添加禁用组织提示信息
        /// </summary>
        /// <param name="opResultCol"></param>
        /// <param name="index">行号</param>
        /// <param name="orgNumber"></param>
        /// <param name="orgName"></param>
        private void AddCheckMsg(OperateResultCollection opResultCol, int index, string orgNumber,string orgName)
        {
            // Both overloads add a failed OperateResult with PKValue "check", so the batch tips
            // dialog lists it as an error; this overload formats the disabled-organization text
            // from the row number, organization number and name.
            OperateResult result = new OperateResult();
            result.PKValue = "check";
            result.Message = string.Format("序号{0}行，组织【{1}】{2}被禁用！", index, orgNumber, orgName);
            result.Name = "数据异常";
            result.SuccessStatus = false;
            opResultCol.Add(result);
        }


        /// <summary>
        /// 添加必录字段未填提示信息
        /// </summary>
        /// <param name="opResultCol"></param>
        /// <param name="index">行号</param>
        /// <param name="field">字段名</param>
        private void AddCheckMsg(OperateResultCollection opResultCol, int index,string field)
        {
            // Same failed-result shape as the other overload, but with the required-field message
            // for the given one-based row and field label.
            OperateResult result = new OperateResult();
            result.PKValue = "check";
            result.Message = string.Format("序号{0}行，{1}未填！", index, field);
            result.Name = "字段必录";
            result.SuccessStatus = false;
            opResultCol.Add(result);
        }

        /// <summary>
        /// 通用的设置F7字段唯一性，传入UpdE与F7E是因为两个事件带入的分录行索引有所区别
        /// </summary>
        /// <param name="sEntity"></param>
        /// <param name="sFilterKey"></param>
        public bool SetNoUniqe(BeforeUpdateValueEventArgs updE, BeforeF7SelectEventArgs f7E, string sEntity, string sFilterKey)
        {
            // Uses whichever args object is non-null, and the update args win if both are passed.
            // Only the update path can set the duplicate flag; the F7 path only edits the lookup
            // filter and returns false.
            bool isRepeat = false;
            Entity entity = View.Model.BillBusinessInfo.GetEntity(sEntity);
            // 拿到当前分录界面上数据
            DynamicObjectCollection dbc = View.Model.GetEntityDataObject(entity);
            //分录行总数
            int rowCount = View.Model.GetEntryRowCount(sEntity);

            if (null != updE)
            {
                isRepeat = updEvent(rowCount, updE, dbc);
            }
            else if (null != f7E)
            {
                f7Event(rowCount, f7E, dbc, sFilterKey);
            }
            return isRepeat;
        }

        /// <summary>
        /// Reports whether the incoming value's Number already appears in the same field on another
        /// row. The numbers of all other rows go into dicData, with empty cells stored as "", and
        /// an empty incoming number never counts as a repeat. Example: rows 0 and 1 hold A01 and
        /// B02; editing row 2 to A01 returns true, while editing row 0 to A01 returns false because
        /// row 0 itself is skipped.
        /// </summary>
        private bool updEvent(int rowCount,
                            BeforeUpdateValueEventArgs updE,
                            DynamicObjectCollection dbc)
        {
            bool repeat = false;
            //存储每一数据行中的编码
            string dataNumber = "";
            //存储其他数据行中的编码
            Dictionary<int, string> dicData = new Dictionary<int, string>();
            DynamicObject valueOb = updE.Value as DynamicObject;
            for (int i = 0; i < rowCount; i++)
            {
                if (i != updE.Row)
                {
                    DynamicObject currDO =
                        dbc[i][updE.Key] as DynamicObject;
                    dataNumber = (null == currDO) ? "" : Convert.ToString(currDO["Number"]);
                    dicData.Add(i, dataNumber);
                }
            }
            // 取值
            string strCurrData = (null == valueOb) ? "" : valueOb["Number"].ToString();
            // 判断重复
            if (strCurrData.Length > 0 && dicData.ContainsValue(strCurrData))
            {
                repeat = true;
            }
            // 释放
            dicData.Clear();
            return repeat;
        }


        /// <summary>
        /// Builds a NOT IN clause from the Id of each other row's value in the looked-up field.
        /// Empty cells contribute Id 0. Example: rows holding Ids 101, 0 and 205 with the lookup on
        /// row 1 give curr "101,205" and the clause FORGID NOT IN (101,205). With a single row,
        /// curr stays empty and no clause is added.
        /// </summary>
        private void f7Event(int rowCount,
                            BeforeF7SelectEventArgs f7E,
                             DynamicObjectCollection dbc,
                             string sFilterKey)
        {
            //存放界面每一行可供过滤条件的值
            string curr = "";
            for (int n = 0; n < rowCount; n++)
            {
                if (n != f7E.Row)
                {
                    DynamicObject currDO = dbc[n][f7E.FieldKey] as DynamicObject;
                    long currID = (null == currDO) ? 0 : (Convert.ToInt64(currDO["Id"]));
                    curr += currID.ToString() + ",";
                }
            }
            if (curr.Length > 0)
            {
                // 去掉末尾的","
                curr = curr.Substring(0, curr.Length - 1);

                // The clause is appended, joined with AND when a filter already exists, so earlier
                // conditions on the lookup list are kept.
                string filterStr = string.Format(" " + sFilterKey + " NOT IN ({0}) ", curr);
                //判断原有的过滤字符串中是否已经有条件
                if (string.IsNullOrEmpty(f7E.ListFilterParameter.Filter))
                {
                    f7E.ListFilterParameter.Filter += filterStr;
                }
                else
                {
                    f7E.ListFilterParameter.Filter += " AND " + filterStr;
                }
            }
        }
        #endregion
    }
}
