/*
 * Edits a card level-change scheme whose FEntity rows each hold a target card type, a level, a
 * total score and a period in days. Before saving, and on the save, submit, approve and unforbid
 * toolbar actions, it rejects duplicate levels, duplicate target card types, and rows with a
 * missing card type or a score or period that is not positive. Un-auditing is blocked once the
 * scheme number appears in t_Crm_CardLvlUpLog or while the scheme is enabled. Enabling is blocked
 * while another enabled scheme of the same up/down type exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using System.ComponentModel;
using System.Data;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Log;
using IxbeNo.DE.CRM.ServiceHelper;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 会员卡升级单（自动的表单插件）
    /// </summary>
    [Description("会员卡自动升级表单插件")]
    public class CRMCardLvlUpEdit : AbstractBillPlugIn
    {

        /// <summary>
        /// Only forwards to the base class.
        /// </summary>
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e); 
        }

        /// <summary>
        /// 加载完数据，设置单据体
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            // 隐藏提按钮
            this.View.GetMainBarItem("tbAllocates").Visible = false;
            // tbAllocates, tbCancelAllocates and tbAllocateInquires are hidden on every data bind,
            // for new and existing bills alike.
            this.View.GetMainBarItem("tbCancelAllocates").Visible = false;
            this.View.GetMainBarItem("tbAllocateInquires").Visible = false;
        }

        public override void AfterCreateNewData(EventArgs e)
        {
            base.AfterCreateNewData(e);
            // A new scheme is created and used by the organization the user is logged into.
            this.View.Model.SetValue("FCreateOrgId", this.Context.CurrentOrganizationInfo.ID);
            this.View.Model.SetValue("FUseOrgId", this.Context.CurrentOrganizationInfo.ID);
        }

        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            //优先级、目标卡类别是否存在重复
            if (!CheckRepeat("FLEVEL") || !CheckRepeat("FCARDTYPEID"))
            {
                // The || short-circuits, so when levels repeat the card type check is skipped and
                // only one kind of message shows.
                e.Cancel = true;
                return;
            }

            //检查是否存在为空的必填项
            if (!CheckNull()) {
                // The required-field checks run only after both duplicate checks have passed.
                e.Cancel = true;
                return;
            }

            // The base save runs only when every check has passed.
            base.BeforeSave(e);
        }

        /// <summary>
        /// 在单据工具栏中的按钮被点击后触发
        /// 已提交，已审核，审核不通过，再提交
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            string strMsg = string.Empty;
            string strNumber = string.Empty;
            string strSql = string.Empty;
            // FEnable is read on every click but used only by the un-audit branch, where 1 blocks
            // the action.
            long iEnable = Convert.ToInt32(View.Model.GetValue("FEnable")); // 是否启用

            switch (e.BarItemKey.ToLower())
            {
                // These actions run the same checks as BeforeSave before the base click handler,
                // so a save is validated here and again in BeforeSave.
                case "tbsplitapprove": //暂存审批
                case "tbapprove": //审批
                case "tbunforbid": //反禁用
                case "tbsubmit":  //提交
                case "tbsplitsubmit":  //暂存提交
                case "tbsplitsave": //暂存
                case "tbsave":  //保存
                    //优先级、目标卡类别是否存在重复
                    if (!CheckRepeat("FLEVEL") || !CheckRepeat("FCARDTYPEID"))
                    {
                        e.Cancel = true;
                        return;
                    }

                    //检查是否存在为空的必填项
                    if (!CheckNull())
                    {
                        e.Cancel = true;
                        return;
                    }

                    break;
                case "tbreject": //反审核
                    strNumber = Convert.ToString(this.View.Model.GetValue("FNumber"));
                    // Any log row with this scheme number blocks un-auditing, whatever the enable
                    // flag says.
                    strSql = @"/*dialect*/select fid from t_Crm_CardLvlUpLog where fnumber = @FNumber ;";
                    Logger.Info("CY_CRMCardLvlUpEdit_tbreject", strSql.ToString());
                    DynamicObjectCollection lst = DBUtils.ExecuteDynamicObject(this.Context, strSql, null, null, CommandType.Text, new SqlParam("@FNumber", KDDbType.String, strNumber));
                    if (lst.Count > 0)
                    {
                        strMsg = "该方案已启用，不允许反审核操作！";
                        // strMsg has no placeholder, so Format returns it unchanged.
                        this.View.ShowErrMessage(string.Format(strMsg, strNumber));
                        e.Cancel = true;
                        return;
                    }
                    else
                    {
                        // With no log rows, a scheme whose FEnable is 1 is still blocked until it
                        // is disabled.
                        if (iEnable == 1)
                        {
                            strMsg = "该方案已启用，请先停用此方案再进行反审核操作！";
                            this.View.ShowErrMessage(string.Format(strMsg, strNumber));
                            e.Cancel = true;
                            return;
                        }
                    }
                    break;
                case "tbstart": // 启用
                    try
                    {
                        long iUpDownType = Convert.ToInt32(View.Model.GetValue("FUpDownType")); // 类型
                        // Looks for any enabled scheme in status 'C' with the same up/down type as
                        // this bill; the type is written into the SQL as a number.
                        strSql = string.Format("/*dialect*/select FNUMBER,FENABLE,FUPDOWNTYPE,FDOCUMENTSTATUS from t_Crm_CardLvlUp where FENABLE = 1 and FUPDOWNTYPE = {0} and FDOCUMENTSTATUS = 'C' ;", iUpDownType);
                        Logger.Info("CY_CRMCardLvlUpEdit", strSql.ToString());
                        DynamicObjectCollection dyc = DBUtils.ExecuteDynamicObject(this.Context, strSql);
                        if (dyc.Count > 0)
                        {
                            // Only the first match is reported, by its number.
                            DynamicObject dy = dyc[0];
                            strNumber = Convert.ToString(dy["FNUMBER"]);
                            // 0 升级类型  1 降级类型
                            if (iUpDownType == 0)
                            {
                                strMsg = "已启用编号为'{0}'的升级方案:请先停用已启用方案";
                            }
                            else
                            {
                                strMsg = "已启用编号为'{0}'的降级方案:请先停用已启用方案";
                            }
                            this.View.ShowErrMessage(string.Format(strMsg, strNumber));
                            e.Cancel = true;
                            return;
                        }
                    }
                    catch (Exception ee)
                    {
                        // If the check throws, the error is shown but the click is not cancelled,
                        // so base.BarItemClick still runs.
                        this.View.ShowErrMessage(string.Format(ResManager.LoadKDString("审核操作失败，请联系管理员！", "016028000000590", SubSystemType.BASE), ee.Message));
                    }
                    break;
                default:
                    break;
            }
            // Reached for every key not cancelled above, including keys not listed in the switch.
            base.BarItemClick(e);
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
        }

        /// <summary>
        /// 新增行后，设置优先级
        /// </summary>
        /// <param name="e"></param>
        public override void AfterCreateNewEntryRow(CreateNewEntryEventArgs e)
        {
            base.AfterCreateNewEntryRow(e);
            switch (e.Entity.Key)
            {
                case "FEntity":
                    // Only rows added to FEntity get an automatic level.
                    SetPriorityId(e.Row);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 增加优先级
        /// </summary>
        /// <param name="iRow">当前行</param>
        private void SetPriorityId(int iRow)
        {
            // The first row (index 0) keeps its default level.
            if (iRow > 0)
            {
                Entity entity = this.Model.BusinessInfo.GetEntity("FEntity");
                DynamicObjectCollection collection = (DynamicObjectCollection)this.Model.GetEntityDataObject(entity);
                IEnumerable<object> priorityIdList = collection
                    .AsEnumerable<DynamicObject>()
                    .Select(p => p["FLEVEL"]);
                // The maximum is taken over every row's raw FLEVEL value, the new row included.
                // For example, levels 1, 2 and 5 plus a new row at index 3 whose default level is
                // lower give a maximum of 5, so the new row gets 6.
                int iMaxPriorityId = Convert.ToInt32(priorityIdList.Max());
                this.View.Model.SetValue("FLEVEL", iMaxPriorityId + 1, iRow);
            }
        }

        /// <summary>
        /// 同步优先级
        /// </summary>
        /// <param name="iRuleType">规则类型</param>
        /// <param name="iPriorityId">优先级</param>
        private void SyncPriorityIdByRuleType(long iPriorityId, long iRuleType)
        {
            // Every FEntity row whose FLEVEL equals iRuleType has its FLEVEL set to iPriorityId.
            int iRowCount = this.Model.GetEntryRowCount("FEntity");

            //开始初始化
            this.Model.BeginIniti();

            for (int i = 0; i < iRowCount; i++)
            {
                int iRt = Convert.ToInt32(this.Model.GetValue("FLEVEL", i));

                //如果同一规则类型，则改变其优先级
                if (iRt == iRuleType)
                {
                    this.View.Model.SetValue("FLEVEL", iPriorityId, i);
                }
            }

            //结束初始化
            this.Model.EndIniti();
        }

        /// <summary>
        /// 优先级是否有重复
        /// </summary>
        /// <param name="iPriorityId">优先级</param>
        /// <param name="iRow">当前行</param>
        /// <param name="iOldPriorityId">旧优先级</param>
        /// <returns></returns>
        private bool CheckPriorityId(string iPriorityId, int iRow, string iOldPriorityId, string FieldKey)
        {
            //检查优先级有重复
            bool bPriority = true;
            // Scans every row except iRow and stops at the first one whose FieldKey value, as a
            // string, equals iPriorityId; the message reports a level clash for FLEVEL and a card
            // type clash for any other key.
            int iRowCount = this.Model.GetEntryRowCount("FEntity");
            string strNumber = "";
            string strMsg = "目标卡类别有重复，不允许！";
            for (int r = 0; r < iRowCount; r++)
            {
                strNumber = Convert.ToString(this.View.Model.GetValue(FieldKey, r));

                if (strNumber == iPriorityId && r != iRow)
                {
                    if (FieldKey.Equals("FLEVEL")) {
                        strMsg = "优先级有重复，不允许！";
                    }
                    this.View.ShowErrMessage(strMsg);
                    bPriority = false;

                    break;
                }
            }

            return bPriority;
        }

        /// <summary>
        /// 指定列是否存在重复，返回false表示存在重复
        /// </summary>
        /// <param name="checkColumn">检查的列</param>
        /// <returns></returns>
        private bool CheckRepeat(string checkColumn)
        {
            // Compares every pair of rows (r, s) with s after r, so n rows take n(n-1)/2
            // comparisons.
            bool bFlag = true;
            int iRowCount = this.Model.GetEntryRowCount("FEntity");
            string strValue = "";
            string strCompare = "";
            string strMsg = "目标卡类别有重复，不允许！";
            DynamicObject dyObject = null;
            if (checkColumn.Equals("FLEVEL"))
            {
                strMsg = "优先级有重复，不允许！";
            }
            for (int r = 0; r < iRowCount; r++)
            {
                strValue = "";
                if (checkColumn.Equals("FLEVEL"))
                {
                    // Levels are compared by their string form; other columns are compared by the
                    // Id of the referenced object, which stays empty when nothing is selected.
                    strValue = this.View.Model.GetValue(checkColumn, r).ToString();
                }
                else
                {
                    dyObject = this.View.Model.GetValue(checkColumn, r) as DynamicObject;
                    if (dyObject != null)
                    {
                        strValue = dyObject["Id"].ToString();
                    }
                }

                for (int s = r + 1; s < iRowCount; s++)
                {
                    strCompare = "";
                    if (checkColumn.Equals("FLEVEL"))
                    {
                        strCompare = this.View.Model.GetValue(checkColumn, s).ToString();
                    }
                    else
                    {
                        dyObject = this.View.Model.GetValue(checkColumn, s) as DynamicObject;
                        if (dyObject != null)
                        {
                            strCompare = dyObject["Id"].ToString();
                        }
                    }

                    // Empty values never count as duplicates, so two rows without a card type pass
                    // here and are caught by CheckNull.
                    if (!StringUtils.IsEmpty(strValue) && !StringUtils.IsEmpty(strCompare) && strValue.Equals(strCompare))
                    {
                        this.View.ShowErrMessage(strMsg);
                        bFlag = false;
                        // The break leaves only the inner loop, so the scan goes on: levels 1, 1,
                        // 1 match at rows 0 and 1 and again at rows 1 and 2, which shows the
                        // message twice.
                        break;
                    }
                }
            }

            return bFlag;
        }

        /// <summary>
        /// 必填项是否存在为空的，返回false表示必填项存在为空的
        /// </summary>
        /// <returns></returns>
        private bool CheckNull()
        {
            // Rows are checked in order and the first failing rule stops the scan, so at most one
            // message shows.
            bool bFlag = true;

            int iRowCount = this.Model.GetEntryRowCount("FEntity");

            string strId = "";
            string strMsg = "";
            DynamicObject dyObject = null;
            int iTotalDays = 0;
            decimal fTotalScore = 0;
            for (int r = 0; r < iRowCount; r++)
            {
                //卡类别
                strId = "";
                // A row fails first when no target card type is selected.
                dyObject = this.View.Model.GetValue("FCARDTYPEID", r) as DynamicObject;
                if (dyObject != null) {
                    strId = dyObject["Id"].ToString();
                }
                if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(strId))
                {
                    strMsg = "目标卡类别字段不允许为空！";
                    this.View.ShowErrMessage(strMsg);

                    bFlag = false;
                    break;
                }

                //总积分
                fTotalScore = Convert.ToDecimal(this.View.Model.GetValue("FTOTALSCORE", r));
                // A blank score converts to 0 and fails this check, as does any negative value.
                if (fTotalScore <= 0)
                {
                    strMsg = "值必须大于0！";
                    this.View.ShowErrMessage(strMsg);

                    bFlag = false;
                    break;
                }

                //统计周期
                iTotalDays = Convert.ToInt32(this.View.Model.GetValue("FTOTALDAYS", r));
                // The period in days must also be positive; a blank value converts to 0 and fails.
                if (iTotalDays <= 0)
                {
                    strMsg = "统计周期必须大于0！";
                    this.View.ShowErrMessage(strMsg);

                    bFlag = false;
                    break;
                }
            }

            return bFlag;
        }
    }
}
