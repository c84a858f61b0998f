/*
 * A form plugin for entering initial credit accounts per organization and department. After
 * binding, it reloads the FEntity grid from the service. It blocks deleting rows whose status is
 * 1. Before saving, it validates the grid: rows with status 0 must have an organization, a credit
 * amount above zero, a remaining amount of zero or more and a date. No two rows may share an
 * organization and department pair. At least one status-0 row must exist. A successful DONOTHING
 * operation refreshes the view.
 */
using System;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Common;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using System.ComponentModel;
using IxbeNo.DE.Mobile.ServiceHelper;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.App;
using IxbeNo.DE.ServiceHelper;


namespace IxbeNo.DE.Mobile.Business.PlugIn.Order
{
    [Description("信用账户初始化插件")]
    public class CreditAccountInit : AbstractDynamicFormPlugIn
    {
        #region 属性 
        /// <summary>
        /// This entry key is shared by loading, the delete check and save validation, so all three
        /// read the same grid.
        /// </summary>
        private string ENT_NAME = "FEntity";
        #endregion

        #region 表单事件
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            //绑定数据
            BindData();
        }

        #region 绑定数据
        /// <summary>
        /// 绑定数据
        /// </summary>
        private void BindData()
        {
            // Rows come from the service, and their columns are mapped below onto grid fields
            // (FORGID to FORG, FDEPTID to FDEPT).
            DynamicObjectCollection dyObjects = CreditAccountInitServiceHelper.GetEntryData(this.Context);
            this.View.Model.BeginIniti();
            // The grid is emptied first, so the new row created for result i lands at index i, and
            // the load replaces the grid rather than appending to it.
            this.View.Model.DeleteEntryData(ENT_NAME);
            for (int i = 0; i < dyObjects.Count; i++)
            {
                this.View.Model.CreateNewEntryRow(ENT_NAME);
                this.View.Model.SetValue("FID", dyObjects[i]["FID"], i);
                this.View.Model.SetValue("FORG", dyObjects[i]["FORGID"], i);
                this.View.Model.SetValue("FDEPT", dyObjects[i]["FDEPTID"], i);
                this.View.Model.SetValue("FCREDITAMOUNT", dyObjects[i]["FCREDITAMOUNT"], i);        
                this.View.Model.SetValue("FREMAININGAMOUNT", dyObjects[i]["FREMAININGAMOUNT"], i);        
                this.View.Model.SetValue("FDATE", dyObjects[i]["FDATE"], i);
                // The status is stored as text, and Validate later compares it with the string
                // "0".
                this.View.Model.SetValue("FStatus", dyObjects[i]["FStatus"].ToString(), i);
            }
            this.View.Model.EndIniti();
            this.View.UpdateView(ENT_NAME);
        }
        #endregion
        #endregion

        #region 菜单事件
        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            base.EntryBarItemClick(e);

            // Only BTNDEL is handled. Other entry bar items pass through unchanged.
            switch (e.BarItemKey.ToUpper())
            {
                case "BTNDEL":
                    ForbiddenDeleteEntry(e);
                    break;
                default:
                    break;
            }

        }
        #region 禁止删除
        /// <summary>
        /// 禁止删除
        /// </summary>
        /// <param name="e"></param>
        private void ForbiddenDeleteEntry(BarItemClickEventArgs e)
        {
            // A message line is collected for each selected row with FSTATUS 1, and any such line
            // cancels the whole delete. Example: rows with SEQ 2 and 5 are selected and row 5 has
            // status 1, so nothing is deleted and only SEQ 5 is reported.
            StringBuilder sb = new StringBuilder();
            EntryEntity entryEntity = this.View.BusinessInfo.GetEntryEntity(this.ENT_NAME);
            DynamicObjectCollection objs = this.View.Model.GetEntityDataObject(entryEntity);
            // The selected indexes point into the entity data collection read on the line above.
            int[] selectedRowsIndex = this.View.GetControl<EntryGrid>(entryEntity.Key).GetSelectedRows();
            if (selectedRowsIndex.Count() > 0)
            {
                foreach (int index in selectedRowsIndex)
                {
                    DynamicObject dyObject = objs[index];
                    int seq = Convert.ToInt32(dyObject["SEQ"]);
                    int fStatus = Convert.ToInt32(dyObject["FSTATUS"]);
                    if (fStatus == 1)
                    {
                        sb.AppendLine(string.Format("序号 {0} 的记录已初始化，不允许删除！", seq));
                    }
                }
            }
            if (sb.Length > 0)
            {
                e.Cancel = true;
                this.View.ShowErrMessage(sb.ToString());
            }
        }
        #endregion
        #endregion

        #region 操作事件
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            base.AfterDoOperation(e);
            // Only the DONOTHING operation is acted on, and only when it succeeds.
            switch (e.Operation.Operation.ToUpper())
            {
                case "DONOTHING":
                    if (e.OperationResult.IsSuccess)
                    {
                        this.View.Refresh();
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region 按钮事件
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // Unlike the other switches in this class, this key is compared without upper-casing,
            // so it must match btnSave exactly.
            switch (e.BarItemKey)
            {
                case "btnSave":
                    BeforeSave(e);
                    break;
                default:
                    break;
            }
        }

        #region 基础资料选择
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            // FOrg and FDEPT get the same settings, with both IsShowApproved and IsShowUsed
            // cleared. The field key is compared exactly.
            if (e.BaseDataFieldKey.Equals("FOrg"))
            {
                e.IsShowApproved = false;
                e.IsShowUsed = false;
            }
            else if (e.BaseDataFieldKey.Equals("FDEPT"))
            {
                e.IsShowApproved = false;
                e.IsShowUsed = false;
            }
        }
        #endregion

        #region 保存前验证
        /// <summary>
        /// 保存前验证
        /// </summary>
        /// <param name="e"></param>
        private void BeforeSave(BarItemClickEventArgs e)
        {
            // The grid rows are validated as a whole. A failure cancels the save click and shows
            // the first problem found.
            Entity entity = this.View.Model.BillBusinessInfo.GetEntity(this.ENT_NAME);//单据体
            DynamicObjectCollection dyObjects = this.View.Model.GetEntityDataObject(entity);
            string strMessage = string.Empty;
            if (!Validate(dyObjects, ref strMessage))
            {
                e.Cancel = true;
                this.View.ShowErrMessage(strMessage);
            }
        }
        #endregion
        
        #region  自定义

        #region 验证
        /// <summary>
        /// Stops at the first failing row and returns false with strMessage set. index is
        /// zero-based, and messages show index + 1 as the row number.
        /// </summary>
        private bool Validate(DynamicObjectCollection dyObjects, ref string strMessage)
        {
            int index = 0;
            bool hasRowToSave = false;
            System.Collections.ArrayList orgDeptKeys = new System.Collections.ArrayList();
            foreach (DynamicObject dyObject in dyObjects)
            {
                // Status "0" marks a row that has not been initialized yet. Only such rows must
                // pass the required-field checks, and at least one of them must exist.
                if (dyObject["FStatus"].ToString() == "0")
                {
                    hasRowToSave = true;
                }
                DynamicObject org = dyObject["FORG"] as DynamicObject;
                if (dyObject["FStatus"].ToString() == "0")
                {
                    if (org == null)
                    {
                        strMessage = string.Format("序号{0} 的[组织]未填写，[组织]为必录项，请重新填写。", index + 1);
                        return false;
                    }

                    // A missing or zero credit amount is rejected, and so is a negative one. The
                    // remaining amount below may be zero, but not negative or missing.
                    decimal fCreditAmount = 0;
                    if (dyObject["FCREDITAMOUNT"] != null)
                    {
                        fCreditAmount = Convert.ToDecimal(dyObject["FCREDITAMOUNT"]);
                    }
                    if (dyObject["FCREDITAMOUNT"] == null || fCreditAmount <= 0)
                    {
                        strMessage = string.Format("序号{0} 的[初始信用额度]要求填写大于零的数，请重新填写。", index + 1);
                        return false;
                    }
                    
                    decimal fRemainingAmount = 0;
                    if (dyObject["FREMAININGAMOUNT"] != null)
                    {
                        fRemainingAmount = Convert.ToDecimal(dyObject["FREMAININGAMOUNT"]);
                    }
                    if (dyObject["FREMAININGAMOUNT"] == null || fRemainingAmount < 0)
                    {
                        strMessage = string.Format("序号{0} 的[初始剩余额度]要求填写大于等于零的数，请重新填写。", index + 1);
                        return false;
                    }
                    if (dyObject["FDATE"] == null)
                    {
                        strMessage = string.Format("序号{0} 的[日期]未填写，[日期]为必录项，请重新填写。", index + 1);
                        return false;
                    }
                }
                
                #region 校验组织和部门不允许重复
                // The duplicate check runs for every row, whatever its status, so a new row cannot
                // repeat an organization and department pair that is already initialized.
                string orgNum = string.Empty;
                string orgName = string.Empty;
                if (org != null)
                {
                    orgNum = org["Number"].ToString();
                    orgName = org["Name"].ToString();
                }
                // Convert.ToInt32 turns a null id into 0, so rows without a department share the
                // key "orgId-0". Two such rows for the same organization collide.
                int orgNum_ID = Convert.ToInt32(dyObject["FORG_ID"]);

                int deptNum_ID = Convert.ToInt32(dyObject["FDEPT_ID"]);
                DynamicObject dept = dyObject["FDEPT"] as DynamicObject;
                string deptNum = string.Empty;
                string deptName = string.Empty;
                if (dept != null)
                {
                    deptNum = dept["Number"].ToString();
                    deptName = dept["Name"].ToString();
                }
                // Each row either adds its key or returns, so a key's position in the list equals
                // its row's index. Example: rows 1 and 3 both have key 100-0. IndexOf gives 0, and
                // the message names rows 1 and 3.
                if (!orgDeptKeys.Contains(string.Format("{0}-{1}", orgNum_ID, deptNum_ID)))
                {
                    orgDeptKeys.Add(string.Format("{0}-{1}", orgNum_ID, deptNum_ID));
                }
                else
                {
                    // The department part of the message is left out when the department id is 0.
                    strMessage = string.Format("组织和部门不允许重复，序号{0} 和序号{1} 的 组织[{2} - {3}] {4}重复，请重新输入。", orgDeptKeys.IndexOf(string.Format("{0}-{1}", orgNum_ID, deptNum_ID)) + 1, index + 1, orgNum, orgName, deptNum_ID == 0 ? "" : string.Format("部门[{0}-{1}] ", deptNum, deptName));
                    return false;
                }
                #endregion
                index++;
            }
            // Even when every row is valid, the save is refused if none of them has status 0.
            if (!hasRowToSave)
            {
                strMessage = string.Format("没有需要保存的记录，请输入新的记录。", index + 1);
                return false;
            }
            return true;
        }

        #endregion
        #endregion
        #endregion
    }
}
