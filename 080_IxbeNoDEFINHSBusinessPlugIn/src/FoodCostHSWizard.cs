/*
 * Runs a multi-step wizard that checks and then calculates food cost for one accounting system, a
 * set of accounting organizations and a set of accounting policies in a single year and period.
 * Moving Next from the first step validates the header in OneWizaidCheck, which builds the
 * stockInPara JSON. GetCalParameters then turns that JSON into parameterList, with one
 * FoodAcctgParameters per organization-policy pair. FoodAcctgCheck runs the server checks and
 * fills the check grid. Moving Next from the second step runs the calculation under a network
 * mutex and writes an operation log. The report button and the row detail button read fields that
 * only a successful first step sets, and field change events keep system, organizations, policies
 * and year/period consistent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

using Kingdee.BOS.Core.Log;
using Kingdee.BOS.Core.NetworkCtrl;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Util;

using IxbeNo.DE.Common.BusinessEntity.FIN;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.FIN.HS.ServiceHelper;
using IxbeNo.FIN.Business.PlugIn;
using IxbeNo.FIN.Core;
using IxbeNo.FIN.ServiceHelper;

using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DependencyRules;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.FIN.HS.Business.PlugIn
{
    /// <summary>
    /// 食本核算
    /// </summary>
    public class FoodCostHSWizard : AbstractCYWizardFormPlugIn
    {

        /// <summary>
        /// Holds the results of the latest check run for every parameter set together.
        /// FoodAcctgCheck clears and refills it, and EntryButtonCellClick finds one row's entry by
        /// accounting ID and check item.
        /// </summary>
        private List<FoodAcctgCheckResult> checkResults = new List<FoodAcctgCheckResult>();
        #region 属性
        #region 会计政策
        //会计系统
        private const string FACCTGSYSID = "FAcctgSysId";
        //核算组织
        private const string FACCTGORGID = "FFinOrgID";
        //会计政策
        private const string FACCTPOLICYID = "FACCTPOLICYID";

        // 实体标识
        protected const string FCHECKENTITY = "FCheckEntity";
        #endregion
        /// <summary>
        /// 第一步骤按钮Key
        /// </summary>
        private const string ONEWIZAID = "FWizard0";

        /// <summary>
        ///第二步骤按钮Key
        /// </summary>
        private const string TWOWIZAID = "FWizard1";

        /// <summary>
        ///第三步骤按钮Key
        /// </summary>
        private const string THREEWIZAID = "FWizard2";

        #region 向导确定取消

        // 按钮标识
        protected const string BTN_CANCELKEY = "FCancel";
        /// <summary>
        /// WizardStepChanging enables and disables the Previous and Next buttons by these keys
        /// after a check fails or the user steps back.
        /// </summary>
        protected const string BTN_PREVIOUSKEY = "FPrevious";
        protected const string BTN_NEXTKEY = "FNext";
        protected const string BTN_FINISHKEY = "FFinish";

        private const string FFINISH = "FFINISH";
        #endregion
        #region 默认账簿
        /// <summary>
        ///主核算组织
        /// </summary>
        private const string FMAINORGID = "FMainOrgID";

        /// <summary>
        /// 是否默认账簿
        /// </summary>
        private const string FISDEFAULT = "FISDefault";
        #endregion

        private List<Kingdee.BOS.Core.NetworkCtrl.NetworkCtrlResult> lstResult = new List<Kingdee.BOS.Core.NetworkCtrl.NetworkCtrlResult>();
        /// <summary>
        /// Set by OneWizaidCheck from the chosen system. GetStockInPara copies it into the
        /// parameters, and ReportParam passes it to the report.
        /// </summary>
        private long acctSystemID;
        /// <summary>
        /// finOrgID and acctPolicyId hold the single default ID that GetMutiSelectBaseDataDefaultId
        /// picks from each multi-select. They are used only to fill the report parameters.
        /// </summary>
        private long finOrgID;
        private long acctPolicyId;
        /// <summary>
        /// Copied into stockInPara as isDefaultAcctSystem, and from there into each parameter set's
        /// DefaultAcctSystem.
        /// </summary>
        private long defaultAcctSystemID;
        /// <summary>
        ///核算参数
        /// </summary>
        private JSONObject stockInPara;

        /// <summary>
        /// Built when step one moves Next, with one entry per organization-policy pair.
        /// FoodAcctgCheck and WizardCalFoodCost both iterate it, so it must be rebuilt whenever the
        /// selections change.
        /// </summary>
        private List<IxbeNo.DE.Core.FIN.FoodAcctgParameters> parameterList;
        #endregion

        #region 系统事件
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="e"></param>
        public override void OnInitialize(InitializeEventArgs e)
        {
            // The rule on FBillHead calls SetAcctYearPeriod on header entity changes. That method
            // fills defaults only while no accounting system is chosen.
            base.OnInitialize(e);
            //提供默认会计年度会计期间
            this.View.RuleContainer.AddPluginRule("FBillHead", RaiseEventType.EntityChanged, SetAcctYearPeriod);
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            // Keys are compared in upper case. FACCTPOLICYID is already upper case and can be used
            // as a case label directly, while the system and organization keys are written as
            // literals because their constants are mixed case.
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FACCTGSYSID":
                    this.AcctgSysF7Select(e);
                    break;
                case "FFINORGID":
                    this.AcctgOrgF7Select(e);
                    break;
                case FACCTPOLICYID:
                    this.AcctgPolicyF7Select(e);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 编辑框按编码设置表单属性之前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            base.BeforeSetItemValueByNumber(e);
            // The filter stays empty for other fields, or when a builder returns empty (for
            // example, no system chosen). In that case e.Filter is left unchanged.
            string filter = string.Empty;
            switch (e.BaseDataFieldKey.ToUpperInvariant())
            {
                case "FACCTGSYSID":
                    filter = GetSysFiterString();
                    break;
                case "FFINORGID":
                    filter = GetOrgFiterString();
                    break;
                case FACCTPOLICYID:
                    filter = GetPolicyFiterString();
                    break;
                default:
                    break;
            }

            if (!string.IsNullOrEmpty(filter))
            {
                e.Filter = filter;
            }
        }

        /// <summary>
        /// 创建新单据时触发
        /// </summary>
        /// <param name="e">事件参数</param>
        public override void AfterCreateNewData(EventArgs e)
        {
            base.AfterCreateNewData(e);
            DynamicObject obj = null;

            try
            {
                // Loads the parameters this user last saved for this form and puts a copy in as
                // the model data. This restores the previous wizard selections, which step one
                // saves on Next.
                obj = UserParamterServiceHelper.Load(this.Context, this.View.Model.BusinessInfo, this.Context.UserId, this.View.Model.BusinessInfo.GetForm().Id);
                this.View.Model.DataObject = ObjectUtils.CreateCopy(obj) as DynamicObject;
                // Any exception while loading is swallowed. The form keeps its new blank data and
                // the year/period defaulting here is skipped.
                SetCurYearPeriod();   //设置默认的会计年，会计期
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        ///数据改变事件
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpperInvariant())
            {
                // Organizations are filtered by system, so changing the system empties the
                // organization selection.
                case "FACCTGSYSID":
                    //清空核算组织
                    this.Model.SetValue(FACCTGORGID, null);
                    break;
                case "FFINORGID":
                    // Replaces the policy selection with each selected organization's default
                    // policy for the current system, without duplicates. With no organizations
                    // left, the policy list becomes empty.
                    this.Model.SetValue(FACCTPOLICYID, GetDefaultAcctPolicyIdList().ToArray());

                    break;
                // A new policy selection can change the current open period, so year and period
                // are looked up again.
                case FACCTPOLICYID:
                    //变更当前会计期
                    SetCurYearPeriod();
                    break;
                default:
                    // Other fields need no follow-up handling.
                    return;
            }
        }

        /// <summary>
        /// 向导步骤改变时 显示自定义控件
        /// </summary>
        /// <param name="e"></param>
        public override void WizardStepChanging(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.WizardForm.WizardStepChangingEventArgs e)
        {
            base.WizardStepChanging(e);
            // The first display of the wizard has no previous step, so there is nothing to
            // validate.
            if (e.OldWizardStep == null)
            {
                return;
            }

            switch (e.OldWizardStep.Key)
            {
                //第一步骤
                case ONEWIZAID:
                    // Moving Next from step one does four things in order: validate the header,
                    // clear the old check rows, save the selections as user parameters, then build
                    // the parameters and run the checks.
                    if (e.UpDownEnum == Kingdee.BOS.Core.DynamicForm.PlugIn.WizardFormPageUpDownEnum.Next)
                    {
                        if (!OneWizaidCheck())
                        {
                            e.Cancel = true;
                            return;
                        }
                        ((DynamicObjectCollection)this.Model.DataObject[FCHECKENTITY]).Clear();

                        // Saving here lets AfterCreateNewData restore these selections the next
                        // time the form opens.
                        UserParamterServiceHelper.Save(
    this.Context, this.View.BusinessInfo, this.View.Model.DataObject, this.View.Model.BusinessInfo.GetForm().Id, this.Context.UserId);

                        // 检查时用到的相关信息
                        parameterList = GetCalParameters();
                        
                        // When a check fails, Next is disabled and Previous enabled. The step
                        // change itself is not cancelled, so the wizard still moves on and shows
                        // the check rows with their detail links.
                        if (!FoodAcctgCheck())
                        {
                            // 检查不通过
                            (this.View.GetControl(BTN_NEXTKEY) as Button).Enabled = false;
                            (this.View.GetControl(BTN_PREVIOUSKEY) as Button).Enabled = true;
                            return;
                        }
                    }
                    else
                    {
                        (this.View.GetControl(BTN_NEXTKEY) as Button).Enabled = true;
                        // Stepping back from step one re-enables Next, which a failed check may
                        // have disabled.
                        return;
                    }
                    break;
                case TWOWIZAID:
                    //第二步骤下一步

                    if (e.UpDownEnum == Kingdee.BOS.Core.DynamicForm.PlugIn.WizardFormPageUpDownEnum.Next)
                    {
                        // Any exception from the calculation comes back as a KDException thrown by
                        // DoActionUnderNetworkControl.
                        DoActionUnderNetworkControl();
                    }
                    else //第二步骤上一步
                    {

                        (this.View.GetControl(BTN_NEXTKEY) as Button).Enabled = true;
                        // Stepping back to step one re-enables Next so the user can check again.
                        return;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Needs stockInPara, which OneWizaidCheck builds, and reads the same keys GetStockInPara
        /// writes. Each lstPara entry becomes a FoodAcctgParameters combining shared values
        /// (system, bill types, zero-price flag) with pair values. The period dates, accounting ID
        /// and numbers are then looked up.
        /// </summary>
        private List<IxbeNo.DE.Core.FIN.FoodAcctgParameters> GetCalParameters()
        {
            List<IxbeNo.DE.Core.FIN.FoodAcctgParameters> parameterList = new List<IxbeNo.DE.Core.FIN.FoodAcctgParameters>();
            
            long acctSystemId = stockInPara.GetLong("acctSystemID");
            long isDefaultAcctSystem = stockInPara.GetLong("isDefaultAcctSystem");
            // A comma-separated list of quoted bill form keys from GetAcctBillTypeList, for
            // example "'STK_MisDelivery','STK_StockCountLoss'". It is an empty string when no bill
            // type box is ticked.
            string acctBillTypeList = stockInPara.GetString("acctBillTypeList").ToString();
            List<JSONObject> lstPara = stockInPara.Get("lstPara") as List<JSONObject>;

            foreach (JSONObject p in lstPara)
            {
                IxbeNo.DE.Core.FIN.FoodAcctgParameters parameters = new IxbeNo.DE.Core.FIN.FoodAcctgParameters();
                parameters.AcctSystemID = acctSystemId;
                parameters.DefaultAcctSystem = isDefaultAcctSystem;
                parameters.FinOrgID = p.GetLong("finOrgId");
                parameters.AcctPolicyId = p.GetLong("acctPolicyId");
                parameters.CurYear = p.GetInt("curYear");
                parameters.CurPeriod = p.GetInt("curPeriod");
                parameters.IsDefaultAcctPolicy = p.GetBool("isDefaultAcctPolicy");
                parameters.DefaultAcctPolicyId = p.GetLong("defaultAcctPolicyId");
                parameters.IsHistory = p.GetBool("isHistory");
                parameters.AcctBillType = acctBillTypeList;
                // Reads the calendar row for this policy, year and period, and uses the first
                // row's start and end dates. When no row exists, the KDException aborts building
                // the parameters and with it the step change.
                DynamicObjectCollection dynObjColl = IxbeNo.DE.FIN.ServiceHelper.CommonServiceHelper.GetPeriodDate(this.Context, parameters.AcctPolicyId, parameters.CurYear, parameters.CurPeriod);
                //可能数据不存在，获取当前会计日历
                if (dynObjColl == null || dynObjColl.Count == 0)
                {
                    throw new KDException(string.Empty, "获取不到当前会计日历！");
                }

                // 核算期间
                parameters.PeriodStartDate = DateTime.Parse(dynObjColl[0]["FPERIODSTARTDATE"].ToString());
                // The period dates are set before GetAcctgId is called, because the whole
                // parameter object is passed to the service.
                parameters.PeriodEndDate = DateTime.Parse(dynObjColl[0]["FPERIODENDDATE"].ToString());

                // 核算ID
                parameters.AcctgId = GetAcctgId(parameters);

                // 生成结果校验用到的核算组织和会计政策编码
                parameters.FinOrgNumber = CommonBusinessUtils.GetSingleValueById(this.Context,
                    (DynamicObjectCollection)this.View.Model.DataObject[FACCTGORGID], FACCTGORGID, p.GetLong("finOrgId"), "Number");
                // Numbers are looked up in the form's multi-select collections. SetCheckResult
                // uses them to label each check row.
                parameters.AcctPolicyNumber = CommonBusinessUtils.GetSingleValueById(this.Context,
                    (DynamicObjectCollection)this.View.Model.DataObject[FACCTPOLICYID], FACCTPOLICYID, p.GetLong("acctPolicyId"), "Number");
                //设置零售价核算金额为0
                parameters.SetZeroPrice = this.stockInPara.GetBool("setZeroPrice");
                parameterList.Add(parameters);
            }

            return parameterList;
        }

        /// <summary>
        /// Asks the service for the accounting ID that matches the filled parameter set. This ID
        /// groups the check results and the grid rows.
        /// </summary>
        private int GetAcctgId(IxbeNo.DE.Core.FIN.FoodAcctgParameters acctgParameters)
        {
           return FoodAcctgServiceHelper.GetCurrentAcctgId(this.Context, acctgParameters);
        }

        #endregion

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            switch (e.Key.ToUpperInvariant())
            {
                // Opens the food cost report as a modal move report. It uses the system,
                // organization and policy IDs that OneWizaidCheck stores.
                case "FBTNCOSTREPORT":
                    this.View.ShowForm(this.ReportParam("JALMEREN_HS_FoodCostReport", true));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 刷新界面数据
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Each bind re-reads the current open period, replacing whatever year and period the
            // form held.
            SetCurYearPeriod();
        }

        /// <summary>
        /// 行按钮点击事件
        /// </summary>
        public override void EntryButtonCellClick(EntryButtonCellClickEventArgs e)
        {
            base.EntryButtonCellClick(e);

            // A negative row index refers to no grid row, so nothing is opened.
            if (e.Row < 0)
            {
                return;
            }
            DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
            showParameter.FormId = "JALMEREN_FIN_FoodAcctgErrorInfo";

            // SetCheckResult writes FCHECKITEM and FACCTGID into each row. Together they pick the
            // matching entry from checkResults.
            int checkItemId = this.View.Model.GetValue<int>("FCHECKITEM", e.Row, 0);
            // 核算ID
            int acctgId = this.View.Model.GetValue<int>("FACCTGID", e.Row, 0);

            // The first result matching both the accounting ID and the check item is passed whole
            // to the error form as a complex parameter. Its IDs are also passed as strings.
            var result = checkResults.Where(p => p.AcctgId == acctgId).ToList().Where(p => p.CheckItem == checkItemId).FirstOrDefault();

            showParameter.CustomComplexParams.Add("ErrorInfo", result);
            showParameter.CustomParams.Add("AcctgId", result.AcctgId.ToString());

            showParameter.CustomParams.Add("CheckItem", checkItemId.ToString());
            showParameter.ParentPageId = this.View.PageId;
            // 以模态方式打开
            showParameter.OpenStyle.ShowType = ShowType.Modal;

            this.View.ShowForm(showParameter);
        }

        #region 自定义方法
        #region 核算组织和会计政策
        /// <summary>
        /// 获取核算组织绑定得默认会计政策
        /// </summary>
        /// <returns></returns>
        private List<long> GetDefaultAcctPolicyIdList()
        {
            // For each selected organization, gets the default policy for the current system and
            // keeps each policy once. For example, organizations 101 and 102 that both default to
            // policy 5 give [5], and no organizations gives an empty list.
            List<long> lstDefaultAcctPolicyId = new List<long>();

            long acctSystemId = GetAcctgSysId();

            // 核算组织列表
            List<long> lstAcctOrgId = GetAcctOrgList();

            if (lstAcctOrgId.Count > 0)
            {
                long acctPolicyId;
                foreach (long acctOrgId in lstAcctOrgId)
                {
                    acctPolicyId = CommonServiceHelper.GetDefaultAccountPolicyID(this.Context, acctOrgId, acctSystemId);
                    if (!lstDefaultAcctPolicyId.Contains(acctPolicyId))
                    {
                        lstDefaultAcctPolicyId.Add(acctPolicyId);
                    }
                }
            }

            return lstDefaultAcctPolicyId;
        }

        #endregion

        /// <summary>
        /// 获取选中组织最新期间
        /// </summary>
        private void SetCurYearPeriod()
        {
            // Year and period are cleared first, so any early return below leaves them blank
            // instead of stale.
            this.View.Model.SetValue("FYear", null);
            this.View.Model.SetValue("FPeriod", null);

            // 核算体系
            long acctSystemId = GetAcctgSysId();
            if (acctSystemId == 0)
            {
                return;
            }

            // 核算组织
            List<long> lstAcctOrgId = GetAcctOrgList();
            if (lstAcctOrgId == null || lstAcctOrgId.Count == 0)
            {
                return;
            }

            // 会计政策
            List<long> lstAcctPolicyId = GetAcctPolicyList();
            if (lstAcctPolicyId == null || lstAcctPolicyId.Count == 0)
            {
                return;
            }

            // Only the first organization and the first policy are used. Organizations [101, 102]
            // with policies [7, 8] show the current period of 101 under policy 7.
            long finOrgId = lstAcctOrgId.FirstOrDefault();
            long acctPolicyId = lstAcctPolicyId.FirstOrDefault();

            string reportType = "HS";
            // The "HS" type is passed so the service returns the period for this module.
            JSONObject curYearPeriod = CommonServiceHelper.GetSystemCurYearPeriod(this.Context, acctSystemId, finOrgId, acctPolicyId, reportType);

            // A null reply leaves year and period blank after the clearing above.
            if (curYearPeriod != null)
            {
                int year = curYearPeriod.GetInt("CurYear");
                int period = curYearPeriod.GetInt("CurPeriod");

                // 设置会计年度
                this.View.Model.SetValue("FYear", year.ToString());

                // 设置会计期间
                this.View.Model.SetValue("FPeriod", period.ToString());
            }
        }

        /// <summary>
        /// 获取核算组织ID集合
        /// </summary>
        /// <returns></returns>
        protected List<long> GetAcctOrgList()
        {
            // Returns the organization IDs in the order the multi-select holds them.
            return GetRefEntityIdList(FACCTGORGID);
        }

        /// <summary>
        /// 获取会计政策ID集合
        /// </summary>
        /// <returns></returns>
        protected List<long> GetAcctPolicyList()
        {
            return GetRefEntityIdList(FACCTPOLICYID);
        }

        /// <summary>
        /// 获取会计体系ID
        /// </summary>
        /// <returns></returns>
        protected long GetAcctgSysId()
        {
            // Returns 0 when no system is chosen. Every caller here treats 0 as "not selected".
            DynamicObject baseDataObj = this.View.Model.GetValue(FACCTGSYSID) as DynamicObject;
            if (baseDataObj == null)
            {
                return 0;
            }

            return Convert.ToInt64(baseDataObj["Id"]);
        }

        protected List<long> GetRefEntityIdList(string fieldKey)
        {
            // Each multi-select row stores the referenced base data object under the same field
            // key. The loop reads that object's Id and skips null rows.
            DynamicProperty Property = this.View.BusinessInfo.GetField(fieldKey).DynamicProperty;
            DynamicObjectCollection dyColl = Property.GetValue<DynamicObjectCollection>(this.View.Model.DataObject);
            List<long> lstBaseDataId = new List<long>();

            foreach (DynamicObject refEntityObj in dyColl)
            {
                if (refEntityObj != null)
                {
                    lstBaseDataId.Add(Convert.ToInt64(((DynamicObject)refEntityObj[fieldKey])["Id"]));
                }
            }

            return lstBaseDataId;
        }
        #endregion

        #region 内部方法

        #region 下一步操作
        /// <summary>
        /// 第一步检查
        /// </summary>
        /// <returns></returns>
        private bool OneWizaidCheck()
        {
            // Checks run in order: system, organizations, policies, matching organization-policy
            // pairs, year, period, and then whether initialisation has ended for each pair. The
            // first failure shows a message and returns false. Only full success stores the
            // default IDs and builds stockInPara.
            acctSystemID = GetAcctgSysId();
            bool isMainAcct = CommonServiceHelper.IsMainAcctSystem(this.Context, acctSystemID);
            // defaultAcctSystemID is 1 when the chosen system is a main accounting system and 0
            // otherwise.
            if (isMainAcct)
            {
                defaultAcctSystemID = 1;
            }
            else
            {
                defaultAcctSystemID = 0;
            }
            if (acctSystemID == 0)
            {
                this.View.ShowErrMessage(ResManager.LoadKDString("请选择核算体系！", "003043000000712"), ResManager.LoadKDString("请选择核算体系！", "003043000000712"), MessageBoxType.Notice);
                return false;
            }

            //核算组织
            List<string> lstAcctOrg = CommonBusinessUtils.GetMutiSelectBaseDataList(this.Context,
                (DynamicObjectCollection)this.View.Model.DataObject[FACCTGORGID], FACCTGORGID, "Id");
            if (lstAcctOrg == null || lstAcctOrg.Count == 0)
            {
                this.View.ShowErrMessage(ResManager.LoadKDString("请选择核算组织！", "003043000000715"), ResManager.LoadKDString("请选择核算组织！", "003043000000715"), MessageBoxType.Notice);
                return false;
            }
            List<string> lstAcctPolicy = CommonBusinessUtils.GetMutiSelectBaseDataList(this.Context,
                (DynamicObjectCollection)this.View.Model.DataObject[FACCTPOLICYID], FACCTPOLICYID, "Id");

            if (lstAcctPolicy == null || lstAcctPolicy.Count == 0)
            {
                this.View.ShowMessage(ResManager.LoadKDString("请选择会计政策！", "016046000000734", SubSystemType.SCM));
                return false;
            }

            // Each returned JSON holds a finOrgId and an acctPolicyIds string list with the
            // selected policies that apply to that organization in this system. An empty reply
            // means no selected pair matches.
            List<JSONObject> objReturnList = CommonBusinessUtils.GetFinOrgAcctPolicyIds(this.Context, acctSystemID, lstAcctOrg, lstAcctPolicy);

            if (objReturnList == null || objReturnList.Count == 0)
            {
                this.View.ShowMessage(ResManager.LoadKDString("所选核算组织和会计政策不匹配，请重新选择！", "016046000000735", SubSystemType.SCM));
                return false;
            }

            //会计年
            int year = 0; //会计年
            // TryParse leaves 0 when parsing fails, and the check below then rejects it. GetValue
            // returning null gives an empty string, which also fails the parse.
            int.TryParse(Convert.ToString(this.View.Model.GetValue("FYEAR")), out year);
            // Zero or negative years are rejected along with unparsable text.
            if (year <= 0)
            {
                this.View.ShowMessage(ResManager.LoadKDString("请输入正确的会计年度格式！", "016046000000736", SubSystemType.SCM));
                return false;
            }

            //会计期间
            int period = 0; //会计期间
            // The period must parse to a positive number. Any further range limit is left to the
            // services.
            int.TryParse(View.Model.GetValue("FPERIOD").ToString(), out period);
            if (period <= 0)
            {
                this.View.ShowMessage(ResManager.LoadKDString("请输入正确的会计期间格式！", "016046000000737", SubSystemType.SCM));
                return false;
            }

            //检查是否存在有非结账的会计期间
            string acctSysNum = ((DynamicObject)this.View.Model.DataObject[FACCTGSYSID])["Number"].ToString();
            string curPeriodMessgas = "";
            StringBuilder sbMessages = new StringBuilder();
            // Messages from every failing pair are gathered and shown together, so the user sees
            // all pairs that have not ended initialisation in one message.
            foreach (JSONObject org in objReturnList)
            {
                if (org != null)
                {
                    long orgId = org.GetLong("finOrgId");  //核算组织ID
                    string orgNum = CommonBusinessUtils.GetSingleValueById(this.Context,
        (DynamicObjectCollection)this.View.Model.DataObject[FACCTGORGID], FACCTGORGID, orgId, "Number");
                    List<string> lstPolicy = org.Get("acctPolicyIds") as List<string>;

                    foreach (string acctPolicy in lstPolicy)
                    {
                        string acctPolicyNum = CommonBusinessUtils.GetSingleValueById(this.Context,
        (DynamicObjectCollection)this.View.Model.DataObject[FACCTPOLICYID], FACCTPOLICYID, Convert.ToInt64(acctPolicy), "Number");
                        bool checkInitial = CommonBusinessUtils.CheckIsEndInitial(this.Context, acctSystemID, orgId, Convert.ToInt64(acctPolicy),
                             acctSysNum, orgNum, acctPolicyNum, out curPeriodMessgas);
                        if (!checkInitial)
                        {
                            sbMessages.AppendLine(curPeriodMessgas);
                        }

                    }
                }
            }
            if (sbMessages.Length > 0)
            {
                this.View.ShowMessage(sbMessages.ToString());
                return false;
            }


            // The default IDs picked from the multi-selects are kept only for the report
            // parameters in ReportParam.
            acctPolicyId = CommonBusinessUtils.GetMutiSelectBaseDataDefaultId(this.Context,
                (DynamicObjectCollection)this.View.Model.DataObject[FACCTPOLICYID], FACCTPOLICYID);
            finOrgID = CommonBusinessUtils.GetMutiSelectBaseDataDefaultId(this.Context,
                (DynamicObjectCollection)this.View.Model.DataObject[FACCTGORGID], FACCTGORGID);
            // Only the matched pairs from objReturnList go into the parameters. Selected
            // combinations that do not match are dropped.
            GetStockInPara(objReturnList, lstAcctPolicy);

            return true;
        }
        /// <summary>
        /// 获取核算参数
        /// </summary>
        /// <param name="lstReturn"></param>
        /// <param name="lstAcctPolicyId"></param>
        private void GetStockInPara(List<JSONObject> lstReturn, List<string> lstAcctPolicyId)
        {
            // Builds the JSON with these keys: acctSystemID, isDefaultAcctSystem, lstPara (one
            // object per pair), lstAcctPolicyId, acctBillTypeList and setZeroPrice.
            // GetCalParameters reads them by name, so the two must stay in step.
            this.stockInPara = new JSONObject();
            this.stockInPara.Add("acctSystemID", this.acctSystemID);
            this.stockInPara.Add("isDefaultAcctSystem", this.defaultAcctSystemID);
            JSONObject objModel = null;
            List<JSONObject> lstPara = new List<JSONObject>();
            int curYear = 0;
            int curPeriod = 0;
            bool isHistory = false;
            foreach (JSONObject p in lstReturn)
            {
                if (p != null)
                {
                    // 核算组织
                    long orgId = p.GetLong("finOrgId");

                    // 当前核算组织绑定的账簿
                    long defaultAcctPolicyId = CommonServiceHelper.GetDefaultAccountPolicyID(this.Context, orgId, this.acctSystemID);

                    // 用户选择的账簿
                    List<string> lstAcctPolicyIds = p.Get("acctPolicyIds") as List<string>;

                    foreach (string acctPolicyId in lstAcctPolicyIds)
                    {
                        long policyId = Convert.ToInt64(acctPolicyId);
                        //会计年
                        curYear = Convert.ToInt32(this.View.Model.GetValue("FYear"));

                        //会计期间
                        curPeriod = Convert.ToInt32(this.View.Model.GetValue("FPeriod"));

                        //会计年
                        int curOrgYear;
                        // 会计期间
                        int curOrgPeriod;

                        // 获取当前会计年和会计期间
                        CommonBusinessUtils.GetSystemCurYearPeriod(this.Context, acctSystemID, orgId, policyId, out curOrgYear, out curOrgPeriod);
                        if (curYear == curOrgYear && curPeriod == curOrgPeriod)
                        {
                            // 核算期间
                            isHistory = false;
                        }
                        else
                        {
                            isHistory = true;
                        }

                        // 是否默认账簿
                        bool isDefaultAcctPolicy = false;
                        // A pair is marked as the default policy when its policy ID equals the
                        // organization's default policy ID.
                        if (defaultAcctPolicyId == policyId)
                        {
                            isDefaultAcctPolicy = true;
                        }

                        objModel = new JSONObject();
                        objModel.Add("finOrgId", orgId);
                        objModel.Add("acctPolicyId", policyId);
                        objModel.Add("curYear", curYear);
                        objModel.Add("curPeriod", curPeriod);
                        objModel.Add("isDefaultAcctPolicy", isDefaultAcctPolicy);
                        objModel.Add("defaultAcctPolicyId", defaultAcctPolicyId);
                        objModel.Add("isHistory", isHistory);

                        // Each pair gets its own JSON object, even when several pairs share one
                        // organization.
                        lstPara.Add(objModel);
                    }
                }
            }


            this.stockInPara.Add("lstPara", lstPara);
            this.stockInPara.Add("lstAcctPolicyId", lstAcctPolicyId);
            this.stockInPara.Add("acctBillTypeList", GetAcctBillTypeList());
            this.stockInPara.Add("setZeroPrice", GetSetZeroPrice());
        }
        private bool GetSetZeroPrice()
        {
            // The zero-price checkbox value goes into stockInPara and then into every parameter
            // set's SetZeroPrice.
            return Convert.ToBoolean(this.View.Model.GetValue("FIsSetZeroPrice"));
        }

        private string GetAcctBillTypeList()
        {
            // Each ticked checkbox adds its bill form key in single quotes, and the keys are
            // joined with commas. Ticking FMisDelivery and FStockCountGain gives
            // "'STK_MisDelivery','STK_StockCountGain'". The order is fixed by these checks, not by
            // the order the boxes were ticked.
            List<string> list = new List<string>();
            if (Convert.ToBoolean(this.View.Model.GetValue("FSPMatcust")))
            {
                list.Add(string.Format("'{0}'", SPMatcust));
            }
            if (Convert.ToBoolean(this.View.Model.GetValue("FSPPickMtrl")))
            {
                list.Add(string.Format("'{0}'", SPPickMtrl));
            }
            if (Convert.ToBoolean(this.View.Model.GetValue("FDamageOutStock")))
            {
                list.Add(string.Format("'{0}'", DamageOutStock));
            }
            if (Convert.ToBoolean(this.View.Model.GetValue("FMisDelivery")))
            {
                list.Add(string.Format("'{0}'", MisDelivery));
            }
            if (Convert.ToBoolean(this.View.Model.GetValue("FStockCountLoss")))
            {
                list.Add(string.Format("'{0}'", StockCountLoss));
            }
            if (Convert.ToBoolean(this.View.Model.GetValue("FStockCountGain")))
            {
                list.Add(string.Format("'{0}'", StockCountGain));
            }
            return string.Join(",", list);
        }

        /// <summary>
        /// Bill form keys that GetAcctBillTypeList can put into acctBillTypeList.
        /// </summary>
        private const string SPMatcust = "DE_SP_MATCUST";
        private const string SPPickMtrl = "SP_PickMtrl";
        private const string DamageOutStock = "DE_SCMH_DamageOutStock";
        private const string MisDelivery = "STK_MisDelivery";
        private const string StockCountGain = "STK_StockCountGain";
        private const string StockCountLoss = "STK_StockCountLoss";
        /// <summary>
        /// 向导计算食本
        /// </summary>
        private void WizardCalFoodCost()
        {
            // Runs the calculation once per parameter set, in list order. An exception stops the
            // remaining sets and reaches DoActionUnderNetworkControl, which logs the failure.
            foreach (IxbeNo.DE.Core.FIN.FoodAcctgParameters para in this.parameterList)
            {
                
                FoodAcctgServiceHelper.WizardCalFoodCost(this.Context, para);
            }
        }

        /// <summary>
        /// 检查食本
        /// </summary>
        /// <returns></returns>
        private bool CheckCustFoodCostCard()
        {
            return FoodCostHSServiceHelper.CheckCustFoodCostCard(this.Context, this.stockInPara);
        }

        /// <summary>
        /// 报表参数
        /// </summary>
        /// <returns></returns>
        private DynamicFormShowParameter ReportParam(string reportFromKey, bool isMoveReport = false)
        {

            // 会计年
            string year = View.Model.GetValue("FYear").ToString();
            // 会计期间
            string period = View.Model.GetValue("FPeriod").ToString();

            DynamicFormShowParameter showParameter;

            // 是否动态表单
            if (isMoveReport)
            {
                // A move report gets its filter hidden and the move report form type. Otherwise a
                // system report parameter with the filter hidden is built.
                showParameter = new MoveReportShowParameter();
                (showParameter as MoveReportShowParameter).IsShowFilter = false;
                (showParameter as MoveReportShowParameter).FormType = FormConst.FORMTYPE_MOVEREPORT;
            }
            else
            {
                showParameter = new SysReportShowParameter();
                (showParameter as SysReportShowParameter).IsShowFilter = false;
            }

            showParameter.FormId = reportFromKey;

            // 以模态方式打开
            showParameter.OpenStyle.ShowType = ShowType.Modal;
            // The same year and period are sent as both begin and end, so the report covers just
            // the single wizard period. Organization number and name are looked up for finOrgID in
            // the selected organizations.
            showParameter.CustomParams.Add("ACCTGSYSTEMID", acctSystemID.ToString());
            showParameter.CustomParams.Add("ACCTGORGID", finOrgID.ToString());
            showParameter.CustomParams.Add("ACCTPOLICYID", acctPolicyId.ToString());
            showParameter.CustomParams.Add("BeginYear", year);
            showParameter.CustomParams.Add("EndYear", year);
            showParameter.CustomParams.Add("BeginPeriod", period);
            showParameter.CustomParams.Add("EndPeriod", period);
            showParameter.CustomParams.Add("ACCTGORGNumber", CommonBusinessUtils.GetSingleValueById(this.Context,
    (DynamicObjectCollection)this.View.Model.DataObject[FACCTGORGID], FACCTGORGID, finOrgID, "Number"));
            showParameter.CustomParams.Add("ACCTGORGName", CommonBusinessUtils.GetSingleValueById(this.Context,
(DynamicObjectCollection)this.View.Model.DataObject[FACCTGORGID], FACCTGORGID, finOrgID, "Name"));

            return showParameter;
        }

        /// <summary>
        /// 食本计算操作处理
        /// </summary>
        private void DoActionUnderNetworkControl()
        {
            // The food cost form metadata serves as both the current form and the only member of
            // the mutex list. Two runs of this calculation therefore exclude each other through
            // network control.
            List<FormMetadata> lstMetadata = new List<FormMetadata>();
            //检查并发的计算参数
            //初始化参数
            NetworkCtrlResult result = new NetworkCtrlResult();
            FormMetadata curMeta = (FormMetadata)MetaDataServiceHelper.Load(this.Context, "DE_FIN_FoodCostHS", true);
            lstMetadata.Add((FormMetadata)MetaDataServiceHelper.Load(this.Context, "DE_FIN_FoodCostHS", true));
            try
            {
                result = NetControlServiceHelper.GetMutexFormNetCtlResult(this.Context, curMeta, lstMetadata);
                // If the lock is not obtained, a warning is shown and nothing is calculated or
                // logged.
                if (!result.StartSuccess)
                {
                    this.View.ShowWarnningMessage(result.Message);
                    return;
                }

                WizardCalFoodCost();
                // Success is logged only after all parameter sets are calculated.
                WriteLog(true);
            }
            catch (Exception ex)
            {
                WriteLog(false);
                // A failure is logged first, then rethrown as a KDException carrying the original
                // message, so the wizard step change sees the error.
                throw new KDException(ResManager.LoadKDString("操作不成功!", "003006000001954"), ex.Message);
            }
            finally
            {
                //运行完了，把控制参数取消
                NetControlServiceHelper.CommitNetCtrl(this.Context, result);
            }
        }

        /// <summary>
        /// 写核算日志
        /// </summary>
        /// <param name="isSuccessfully"></param>
        private void WriteLog(bool isSuccessfully)
        {
            // 写日志
            LogObject logObject = new LogObject();

            // Logs one entry per calculation run under the food cost form ID and the opening
            // subsystem. Only the description differs between success and failure.
            logObject.Environment = OperatingEnvironment.MPP;
            logObject.OperateName = ResManager.LoadKDString("核算", "003043000000751");
            logObject.ObjectTypeId = "DE_FIN_FoodCostHS";
            logObject.SubSystemId = this.View.OpenParameter.SubSystemId;
            if (isSuccessfully)
            {
                logObject.Description = ResManager.LoadKDString("核算成功", "003043000000271");
            }
            else
            {
                logObject.Description = ResManager.LoadKDString("核算不成功", "003043000000271");
            }

            LogServiceHelper.WriteLog(this.Context, logObject);
        }

        #endregion


        /// <summary>
        /// 会计体系F7过滤
        /// </summary>
        private void AcctgSysF7Select(BeforeF7SelectEventArgs e)
        {
            // Only system records with document status 'C' and forbid status 'A' are offered.
            e.ListFilterParameter.Filter = GetSysFiterString();
        }

        /// <summary>
        /// 核算组织F7过滤
        /// </summary>
        private void AcctgOrgF7Select(BeforeF7SelectEventArgs e)
        {
            // An empty filter means no system is chosen, and GetOrgFiterString has already told
            // the user. The lookup is then cancelled.
            string filter = GetOrgFiterString();
            if (string.IsNullOrWhiteSpace(filter))
            {
                e.Cancel = true;
            }

            e.ListFilterParameter.Filter = filter;
        }

        /// <summary>
        /// 会计政策F7过滤
        /// </summary>
        /// <param name="e"></param>
        private void AcctgPolicyF7Select(BeforeF7SelectEventArgs e)
        {
            string filter = GetPolicyFiterString();
            if (string.IsNullOrWhiteSpace(filter))
            {
                e.Cancel = true;
            }

            // 会计体系
            long acctgSysId = GetAcctgSysId();
            // 核算组织
            List<long> acctOrgIds = GetAcctOrgList();
            //转化为核算组织过滤条件
            string acctOrgIdsFilter = string.Join(",", acctOrgIds);
            if (acctgSysId > 0)
            {
                // When a system is chosen, e.Cancel is reassigned from CheckHaveAcctPolicy for the
                // selected organizations, so this result decides whether the list opens.
                e.Cancel = !BaseFunction.CheckHaveAcctPolicy(this.Context, acctgSysId, acctOrgIdsFilter, this.View, true);
            }

            e.ListFilterParameter.Filter = filter;
        }

        /// <summary>
        /// 获取会计体系过滤条件
        /// </summary>
        /// <returns>会计体系过滤条件字符串</returns>
        protected virtual string GetSysFiterString()
        {
            return "FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' ";
        }

        /// <summary>
        /// 获取核算组织过滤条件
        /// </summary>
        /// <returns>核算组织过滤条件字符串</returns>
        protected virtual string GetOrgFiterString()
        {
            // 会计体系ID
            long acctgSysId = GetAcctgSysId();
            // An empty string returned here makes the F7 lookup cancel, and makes
            // BeforeSetItemValueByNumber leave its filter unchanged.
            if (acctgSysId == 0)
            {
                this.View.ShowMessage(ResManager.LoadKDString("请先选择核算体系！", "003043000000544", SubSystemType.SCM));
                return string.Empty;
            }

            // The organization filter is built from the system and a fixed identifier list that
            // the platform helper checks against.
            return BaseFunction.GetAcctOrgFilter(this.Context,
                                                this.View,
                                                acctgSysId,
                                                true,
                                                new List<string>() { "8c58ee3c2a7f4de8a1bd481ce37f10a3" });
        }

        /// <summary>
        /// 获取会计政策过滤条件
        /// </summary>
        /// <returns>会计政策过滤条件字符串</returns>
        protected virtual string GetPolicyFiterString()
        {
            // 会计体系
            long acctgSysId = GetAcctgSysId();
            // Returns empty silently when no system is chosen, and with a message when no
            // organizations are chosen. Callers treat empty as a reason to cancel.
            if (acctgSysId == 0)
            {
                return "";
            }

            List<long> acctOrgIds = GetAcctOrgList();
            if (acctOrgIds.Count == 0)
            {
                this.View.ShowMessage(ResManager.LoadKDString("请选择核算组织！", "003192000009333", SubSystemType.SCM));
                return "";
            }

            // 转化为核算组织过滤条件
            string acctOrgIdsFilter = string.Join(",", acctOrgIds);

            return BaseFunction.GetAcctPolicyFilterByAcctRange(this.Context, acctgSysId, acctOrgIdsFilter, true);
        }


        /// <summary>
        /// 设置默认会计年、会计期间
        /// </summary>
        private void SetAcctYearPeriod(DynamicObject obj, object row)
        {
            // Acts only while no system is chosen. After a system is set, later header changes
            // leave system, organization and policy alone.
            long acctSystemId = GetAcctgSysId();
            // 未选择会计体系下，默认带出会计年和会计期
            if (acctSystemId == 0)
            {
                // 设置默认会计体系信息
                SetDefaultAcctData();

                SetCurYearPeriod();//带出会计年会计期
            }

        }
        /// <summary>
        /// 设置默认的会计体系（必须使用本位币核算）、核算
        /// </summary>
        private void SetDefaultAcctData()
        {
            // 默认使用本位币核算会计体系
            long acctSystemId = CommonServiceHelper.GetDefaultAccountSystemID(this.Context);
            // Sets the platform's default accounting system before any organization is chosen, so
            // the organization filter has a system to work from.
            this.View.Model.SetValue(FACCTGSYSID, acctSystemId);

            // 当前登录部门所在组织
            long curOrgId = 0;
            // Without multi-organization mode the current organization is used. Otherwise it is
            // mapped to its main organization. A result of 0 stops here and leaves only the system
            // filled.
            if (!this.Context.IsMultiOrg)
            {
                curOrgId = this.Context.CurrentOrganizationInfo.ID;
            }
            else
            {
                curOrgId = CommonServiceHelper.GetMainOrgIDBySubOrgID(this.View.Context, this.Context.CurrentOrganizationInfo.ID);
            }

            if (curOrgId == 0)
            {
                return;
            }

            //权限控制
            if (!BaseFunction.IsAuthorizePermission(this.Context, this.View.OpenParameter.SubSystemId, this.View.BillBusinessInfo.GetForm().Id, "8c58ee3c2a7f4de8a1bd481ce37f10a3", curOrgId))
            {
                return;
            }

            // 核算组织
            this.Model.SetValue(FACCTGORGID, new string[] { curOrgId.ToString() });

            // 核算组织绑定财务组织的主账簿
            long defaultAcctPolicy = CommonServiceHelper.GetDefaultAccountPolicyID(this.Context, curOrgId, acctSystemId);

            // 当前核算组织已截止初始化（月结档案启用）的会计政策，从中获取会计政策默认值
            List<long> acctPolicyIdList = this.GetInitedAcctPolicyIdList(acctSystemId, curOrgId.ToString());
            // The default policy is filled only if initialisation has ended for it under this
            // organization. Otherwise the policy field stays empty and SetCurYearPeriod returns
            // without a period.
            if (acctPolicyIdList == null || acctPolicyIdList.Count == 0)
            {
                return;
            }

            if (!acctPolicyIdList.Contains(defaultAcctPolicy))
            {
                return;
            }

            //设置默认会计政策
            this.Model.SetValue(FACCTPOLICYID, new string[] { defaultAcctPolicy.ToString() });
        }
        /// <summary>
        /// 获取当前核算组织启用了期初的会计政策ID集合
        /// </summary>
        /// <param name="acctSystemId">会计体系ID</param>
        /// <param name="acctOrgIds">核算组织Id串（逗号分隔）</param>
        /// <returns>会计政策ID集合</returns>
        private List<long> GetInitedAcctPolicyIdList(long acctSystemId, string acctOrgIds)
        {
            // Queries policies whose initialisation has ended for the "HS" module and maps their
            // FAcctPolicyID values to longs. The caller here passes a single organization ID as
            // the string.
            DynamicObjectCollection dyObjColl = CommonServiceHelper.GetEndInitedPolicy(this.View.Context, acctSystemId, acctOrgIds, "HS");
            List<long> lstAcctPolicyId = dyObjColl.Select(o => Convert.ToInt64(o["FAcctPolicyID"])).ToList();

            return lstAcctPolicyId;
        }
        #endregion

        #region 检查功能

        /// <summary>
        /// 食本检查
        /// </summary>
        /// <returns></returns>
        private bool FoodAcctgCheck()
        {
            // Results from earlier runs are cleared, then each parameter set's checks append to
            // the shared list through the service.
            checkResults.Clear();
            foreach (var parameters in this.parameterList)
            {
                IxbeNo.DE.FIN.HS.ServiceHelper.FoodAcctgCheckServiceHelper.ExecuteCheck(this.Context, parameters, checkResults);
            }

            foreach (var foodAcctgParameters in parameterList)
            {
                // Grid rows are added per parameter set, using only the results that carry that
                // set's accounting ID.
                var results = checkResults.Where(p => p.AcctgId == foodAcctgParameters.AcctgId).ToList();
                SetCheckResult(results, foodAcctgParameters);
            }
            // The step passes unless some result is Fail. Other non-Success results still get a
            // detail link in the grid but do not block Next.
            return !checkResults.Any(p => p.CheckResult == IxbeNo.DE.Common.BusinessEntity.FIN.FoodAcctgCheckResultEnum.Fail);
        }
        private void SetCheckResult(List<IxbeNo.DE.Common.BusinessEntity.FIN.FoodAcctgCheckResult> results, IxbeNo.DE.Core.FIN.FoodAcctgParameters foodAcctgParameters)
        {
            // Rows are appended without clearing the grid, because WizardStepChanging clears
            // FCheckEntity before the check run. BeginIniti and EndIniti bracket the additions so
            // the grid is redrawn once.
            DynamicObjectType dynamicObjType = this.View.Model.BusinessInfo.GetEntity(FCHECKENTITY).DynamicObjectType;
            //关闭界面重绘
            this.View.Model.BeginIniti();
            Entity entity = this.View.Model.BusinessInfo.GetEntity(FCHECKENTITY);
            DynamicObjectCollection queryResult = entity.DynamicProperty.GetValue<DynamicObjectCollection>(this.View.Model.DataObject);

            foreach (var result in results)
            {
                DynamicObject rowData = new DynamicObject(dynamicObjType);
                queryResult.Add(rowData);
                if (result.CheckResult != IxbeNo.DE.Common.BusinessEntity.FIN.FoodAcctgCheckResultEnum.Success)
                {
                    // Only non-Success rows get the detail text, which EntryButtonCellClick uses
                    // to open the error form.
                    rowData["FShowReslut"] = ResManager.LoadKDString("明细", "003192000009337", SubSystemType.MFG);
                }
                rowData["CheckItem"] = result.CheckItem;
                rowData["FACCTGID"] = result.AcctgId;
                rowData["FCheckResult"] = (int)result.CheckResult;

                // The description names the organization and policy numbers of the set the result
                // belongs to.
                rowData["FDescription"] =
                    string.Format("核算组织[({0})]会计政策[[{1})]", foodAcctgParameters.FinOrgNumber, foodAcctgParameters.AcctPolicyNumber);
            }

            //重新绘制
            this.View.Model.EndIniti();
            // The grid is refreshed once after all rows for this parameter set are in place.
            View.UpdateView(FCHECKENTITY);


        }
        #endregion
    }
}
