/*
 * Edits a delivery-fee calculation rule. The charge type FCALCTYPE (0 or 1) decides which
 * rule-entry columns are shown and which are required, and a save is cancelled when Validate
 * collects any error. Validate checks the header date range, the applicable-organization rows (no
 * duplicates in the bill, no overlap with other saved rules for the same organization over
 * overlapping dates, via a database query), and each rule row's required amounts, its dates
 * against the header range and its overlap with earlier rows. Changing the charge type asks for
 * confirmation and clears the rule rows, and new rule rows take the header's effective and expiry
 * dates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.CentralDistribution.ServiceHelper;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 配送费计算规则 功能扩展
    /// </summary>
    [Description("配送费计算规则插件")]
    public class DeliveryCalcRuleEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// True only while DataChanged writes the old charge type back, so that SetValue does not
        /// bring the confirmation prompt up again.
        /// </summary>
        private bool bChange = false;
        /// <summary>
        /// 计算规则分录标识
        /// </summary>
        private readonly static string ENT_ENTITY = "FEntity";

        #region 初始化加载
        /// <summary>
        /// 服务端数据加载
        /// </summary>
        /// <param name="e"></param>
        public override void LoadData(LoadDataEventArgs e)
        {
            base.LoadData(e);
        }
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Applies the column layout for the loaded charge type, so an existing bill opens with
            // the right columns.
            CalcTypeChanged();
        }
        #endregion

        #region 界面交互
        /// <summary>
        /// 保存前校验
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            // Validate sets e.Cancel itself when it has collected any error.
            Validate(e);
        }
        /// <summary>
        /// 值改变
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            // Returns early during the revert in the No branch below, which would otherwise fire
            // this handler again for the restored value.
            if (bChange)
            {
                return;
            }
            base.DataChanged(e);
            switch (e.Field.Key.ToUpper())
            {
                case "FCALCTYPE":
                    string strErr = "修改[计费类型]，会清空计算规则，请确认是否继续？";
                    // The callback runs after the user answers; Yes discards every rule row
                    // because the row columns mean different things under each charge type, then
                    // re-applies the layout.
                    this.View.ShowMessage(strErr, MessageBoxOptions.YesNo, delegate (MessageBoxResult result)
                    {
                        if (result == MessageBoxResult.Yes)
                        {
                            this.View.Model.DeleteEntryData(ENT_ENTITY);
                            this.CalcTypeChanged();
                        }
                        else
                        {
                            // Restoring the old value raises DataChanged again; the flag makes
                            // that call return at once and is cleared right after.
                            bChange = true;
                            this.View.Model.SetValue("FCALCTYPE", e.OldValue);
                            this.View.UpdateView(ENT_ENTITY);
                            bChange = false;
                        }
                    });
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 获取计费类型
        /// </summary>
        /// <returns></returns>
        private int GetCalcType()
        {
            // -1 stands for no charge type; CalcTypeChanged then uses the default layout and
            // Validate applies neither type-specific check.
            int nCalcType = -1;
            if (this.View.Model.GetValue("FCALCTYPE").ToString() != "")
            {
                nCalcType = Convert.ToInt32(this.View.Model.GetValue("FCALCTYPE"));
            }
            return nCalcType;
        }
        /// <summary>
        /// 计费类型变化处理
        /// </summary>
        private void CalcTypeChanged()
        {
            int nCalcType = GetCalcType();
            if (nCalcType == 0)
            {
                //按商品数量 不显示门店级别和超标准数量时收费
                SetEntityLayout(true);
            }
            else if (nCalcType == 1)
            {
                //按送货点 显示门店级别和超标准数量时收费 不显示续件和续件金额
                SetEntityLayout(false);
            }
            else
            {
                // An empty or unknown charge type gets the same layout as type 0.
                SetEntityLayout(true);
            }
            this.View.UpdateView(ENT_ENTITY);
        }
        /// <summary>
        /// 按商品数量 显示续件和续件金额 其他两列不显示
        /// </summary>
        /// <param name="bBillCount">是否按商品数量</param>
        private void SetEntityLayout(bool bBillCount)
        {
            // true shows continuation quantity and extra cost and hides shop level and
            // over-standard fee; false does the reverse. Hidden columns keep whatever values they
            // hold.
            if (bBillCount)
            {
                this.View.GetControl("FShopLevel").Visible = false;
                this.View.GetControl("FOverFee").Visible = false;
                this.View.GetControl("FContinueNum").Visible = true;
                this.View.GetControl("FAddCost").Visible = true;
            }
            else
            {
                this.View.GetControl("FShopLevel").Visible = true;
                this.View.GetControl("FOverFee").Visible = true;
                this.View.GetControl("FContinueNum").Visible = false;
                this.View.GetControl("FAddCost").Visible = false;
            }
        }
        /// <summary>
        /// 计算规则 新增行后 根据方案的生效失效默认赋值
        /// </summary>
        /// <param name="e"></param>
        public override void AfterCreateNewEntryRow(CreateNewEntryEventArgs e)
        {
            base.AfterCreateNewEntryRow(e);
            // Defaults are filled only when the view's open parameter reports CreateFrom.Default.
            if (this.View.OpenParameter.CreateFrom == CreateFrom.Default)
            {
                //新增则添加默认值
                if (e.Entity.Key.ToUpper() == "FENTITY")
                {
                    DateTime dBegin = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
                    DateTime dEnd = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
                    //计算规则分录
                    EntryEntity childEnty = (EntryEntity)this.Model.BillBusinessInfo.GetEntryEntity("FEntity");
                    if (childEnty == null)
                    {
                        return;
                    }
                    //获取数据包 
                    DynamicObjectCollection dataSource = this.View.Model.GetEntityDataObject(childEnty);
                    // Written into the data package at the new row's index e.Row, so every new
                    // rule row starts with the header's full date span, which the range checks in
                    // Validate accept.
                    dataSource[e.Row]["BeginDateD"] = dBegin;
                    dataSource[e.Row]["EndDateD"] = dEnd;
                }
            }
        }
        #endregion

        #region  合法内容校验
        /// <summary>
        /// 配送费计算规则 数据校验
        /// </summary>
        /// <param name="e"></param>
        public void Validate(BeforeSaveEventArgs e)
        {
            StringBuilder strLog = new StringBuilder();
            //基本信息 时间段校验 开始<结束
            DateTime dBegin = Convert.ToDateTime(this.View.Model.GetValue("FBeginDate"));
            DateTime dEnd = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
            // Equal dates pass; only an effective date later than the expiry date is an error.
            if (DateTime.Compare(dBegin, dEnd) > 0)
            {
                strLog.AppendLine(string.Format("基本信息中，[生效日期]不能大于[失效日期]，请重新输入。"));
            }

            //适用范围 去掉组织为空的数据
            EntryEntity entyAppScope = (EntryEntity)this.Model.BillBusinessInfo.GetEntryEntity("F_JALMEREN_Entity");
            if (entyAppScope == null)
            {
                return;
            }
            DynamicObjectCollection entyAppScopes = this.View.Model.GetEntityDataObject(entyAppScope);
            ArrayList arrOrgs = new ArrayList();
            StringBuilder strOrgNums = new StringBuilder();
            int i = 0;
            // An empty scope is reported and the organization checks below are skipped, but the
            // rule-row checks still run.
            if (entyAppScopes.Count <= 0)
            {
                strLog.AppendLine(string.Format("适用范围-组织信息 不允许为空，请重新输入。"));
            }
            else
            {
                foreach (DynamicObject objAppScopeEntry in entyAppScopes)
                {
                    int nOrgID = Convert.ToInt32(objAppScopeEntry["Org_Id"]);
                    // Rows with no organization (ID 0) are skipped, and i counts only rows with a
                    // positive ID, so the duplicate message numbers follow that count; example:
                    // organizations 5, 0, 5 are reported as rows 1 and 2.
                    if (nOrgID > 0)
                    {
                        if (arrOrgs.Contains(nOrgID))//编码是否重复
                        {
                            strLog.AppendLine(string.Format("适用范围中，第{0}行与第{1}行记录，[组织编码]重复，请重新输入。", arrOrgs.IndexOf(nOrgID) + 1, i + 1));
                        }
                        else
                        {
                            arrOrgs.Add(nOrgID);
                        }
                        if (strOrgNums.Length > 0)
                        {
                            strOrgNums.Append(",");
                        }
                        // The IDs are integers from Convert.ToInt32 and are joined into the
                        // comma-separated list placed into the IN clause below.
                        strOrgNums.Append(nOrgID);
                        i++;
                    }
                }
                if (strOrgNums.Length > 0)
                {
                    //校验所有单据中适用范围是否重复
                    string s_filter = string.Empty;
                    List<SqlParam> sqlParams = new List<SqlParam>();
                    sqlParams.Add(new SqlParam("@LocaleId", KDDbType.Int32, this.Context.UserLocale.LCID));
                    sqlParams.Add(new SqlParam("@BeginDate", KDDbType.DateTime, dBegin));
                    sqlParams.Add(new SqlParam("@EndDate", KDDbType.DateTime, dEnd));
                    // A bill that already has a key excludes its own saved scope rows, so saving
                    // it again does not conflict with itself.
                    if (this.View.Model.GetPKValue() != null)
                    {
                        s_filter += " and DCRR.FID !=@BillId ";
                        sqlParams.Add(new SqlParam("@BillId", KDDbType.Int64, Convert.ToInt64(this.View.Model.GetPKValue())));
                    }
                    //校验时间段是否有交叉情形
                    string strSqlAllRgn = string.Format(@"select DCRR.FORG,DCR.FNumber,DCRL.FName from T_SCMS_DeliveryCalcRuleRge DCRR
left join T_SCMS_DeliveryCalcRule_L DCRL on DCRL.FID=DCRR.FID and DCRL.FLOCALEID=@LocaleId
left join T_SCMS_DeliveryCalcRule DCR on DCR.FID=DCRR.FID
where DCRR.FORG in ({0}) {1} AND FBEGINDATE<=@BeginDate AND FENDDATE>=@BeginDate
union
select DCRR.FORG,DCR.FNumber,DCRL.FName from T_SCMS_DeliveryCalcRuleRge DCRR
left join T_SCMS_DeliveryCalcRule_L DCRL on DCRL.FID=DCRR.FID and DCRL.FLOCALEID=@LocaleId
left join T_SCMS_DeliveryCalcRule DCR on DCR.FID=DCRR.FID
where DCRR.FORG in ({0}) {1} AND FBEGINDATE<=@EndDate AND FENDDATE>=@EndDate 
union
select DCRR.FORG,DCR.FNumber,DCRL.FName from T_SCMS_DeliveryCalcRuleRge DCRR
left join T_SCMS_DeliveryCalcRule_L DCRL on DCRL.FID=DCRR.FID and DCRL.FLOCALEID=@LocaleId
left join T_SCMS_DeliveryCalcRule DCR on DCR.FID=DCRR.FID
where DCRR.FORG in ({0}) {1} AND FBEGINDATE>=@BeginDate AND FENDDATE<=@EndDate 
"
                        , strOrgNums.ToString(), s_filter);
                    DynamicObjectCollection objSutMsg = DBUtils.ExecuteDynamicObject(this.Context, strSqlAllRgn, null, null, CommandType.Text, sqlParams.ToArray());
                    foreach (DynamicObject objSub in objSutMsg)
                    {
                        int nSubOrgID = Convert.ToInt32(objSub["FORG"]);
                        string strSubNum = objSub["FNumber"].ToString();
                        string strSubName = objSub["FName"].ToString();
                        // i restarts and here counts every scope row, including ones without an
                        // organization, so the row number is the on-screen position; every row
                        // holding the conflicting organization is reported.
                        i = 0;
                        foreach (DynamicObject objAppScopeEntry in entyAppScopes)
                        {
                            int nOrgID = Convert.ToInt32(objAppScopeEntry["Org_Id"]);
                            if (nOrgID == nSubOrgID)
                            {
                                strLog.AppendLine(string.Format("适用范围中第{0}行组织信息，在生效期内与方案[{1} - {2}]中适用范围的组织信息重复，请重新输入。", i + 1, strSubNum, strSubName));
                            }
                            i++;
                        }
                    }
                }
            }
            //计算规则
            //序时按从上到下，根据生效日期 需要校验序号没有时间交叉情形
            List<List<object>> arrTimes = new List<List<object>>();
            EntryEntity entity = (EntryEntity)this.Model.BillBusinessInfo.GetEntryEntity("FEntity");
            if (entity == null)
            {
                return;
            }
            DynamicObjectCollection dyCollection = this.View.Model.GetEntityDataObject(entity);
            //按门店级别再校验一次 例如 级别1 序号 0 级别2 序号1 级别2 序号2
            //先遍历序号0 ，取出序号0所有级别为1的开始结束时间arrTimes
            //再遍历序号1，里面的级别 如果没有级别1 则跳过，如果有级别1，则去判断时间段与之前的arrTimes是否有交叉
            int nCalcType = GetCalcType();
            foreach (DynamicObject calcEntry in dyCollection)
            {
                int nSeq = Convert.ToInt32(calcEntry["Seq"]);
                // A blank shop level becomes 0, so under type 1 all blank-level rows are compared
                // with one another.
                int nLevelID = calcEntry["ShopLevel"].ToString().Trim() == "" ? 0 : Convert.ToInt32(calcEntry["ShopLevel"]);
                // Convert.ToDateTime(null) yields DateTime.MinValue; the next two checks replace a
                // missing row date with the header bound, so an open end spans to the header's
                // range.
                DateTime dBeginTime = Convert.ToDateTime(calcEntry["BeginDateD"]);
                DateTime dEndTime = Convert.ToDateTime(calcEntry["EndDateD"]);

                if (calcEntry["BeginDateD"] == null)
                {
                    dBeginTime = dBegin;
                }
                if (calcEntry["EndDateD"] == null)
                {
                    dEndTime = dEnd;
                }

                //规则必录项的判断
                if (Convert.ToInt32(calcEntry["StandardNum"]) == 0)
                {
                    strLog.AppendLine(string.Format("计算规则中，序号为{0}的记录，[标准收费数量]为必录项，不允许为空，请重新输入。", nSeq));
                }
                if (Convert.ToDecimal(calcEntry["StandardAmt"]) == 0)
                {
                    strLog.AppendLine(string.Format("计算规则中，序号为{0}的记录，[标准收费金额]为必录项，不允许为空，请重新输入。", nSeq));
                }

                //按计费类型校验必录项
                if (nCalcType == 0)
                {
                    if (Convert.ToInt32(calcEntry["ContinueNum"]) == 0)
                    {
                        strLog.AppendLine(string.Format("计算规则中，序号为{0}的记录，[每续件]为必录项，不允许为空，请重新输入。", nSeq));
                    }
                    if (Convert.ToDecimal(calcEntry["AddCost"]) == 0)
                    {
                        strLog.AppendLine(string.Format("计算规则中，序号为{0}的记录，[加收金额]为必录项，不允许为空，请重新输入。", nSeq));
                    }
                }
                else if (nCalcType == 1)
                {
                    if (calcEntry["ShopLevel"].ToString() == "")
                    {
                        strLog.AppendLine(string.Format("计算规则中，序号为{0}的记录，[门店级别]为必录项，不允许为空，请重新输入。", nSeq));
                    }
                    if (Convert.ToDecimal(calcEntry["OverFee"]) == 0)
                    {
                        strLog.AppendLine(string.Format("计算规则中，序号为{0}的记录，[超标准数量时收费]为必录项，不允许为空，请重新输入。", nSeq));
                    }
                }

                //生效失效时间判断
                if (calcEntry["BeginDateD"] != null && calcEntry["EndDateD"] == null)
                {
                    //只录入生效时间
                    if (DateTime.Compare(dBeginTime, dBegin) < 0 || DateTime.Compare(dBeginTime, dEnd) > 0)
                    {
                        strLog.AppendLine(string.Format("计算规则中，序号为{0}的记录，[生效日期]超出基本信息中的生效日期范围，请重新输入。", nSeq));
                    }
                }
                else if (calcEntry["BeginDateD"] == null && calcEntry["EndDateD"] != null)
                {
                    //只录入失效时间
                    if (DateTime.Compare(dEndTime, dBegin) < 0 || DateTime.Compare(dEndTime, dEnd) > 0)
                    {
                        strLog.AppendLine(string.Format("计算规则中，序号为{0}的记录，[失效日期]超出基本信息中的生效日期范围，请重新输入。", nSeq));
                    }
                }
                else if (calcEntry["BeginDateD"] != null && calcEntry["EndDateD"] != null)
                {
                    //生效时间必须<=失效时间
                    if (DateTime.Compare(dBeginTime, dEndTime) > 0)
                    {
                        strLog.AppendLine(string.Format("计算规则中，序号为{0}的记录，[生效日期]不能大于[失效日期]，请重新输入。", nSeq));
                    }
                    if (DateTime.Compare(dBeginTime, dBegin) < 0 || DateTime.Compare(dEndTime, dEnd) > 0)
                    {
                        strLog.AppendLine(string.Format("计算规则中，序号为{0}的记录，[生效日期]和[失效日期]超出基本信息中的生效日期范围，请重新输入。", nSeq));
                    }
                }

                bool bHasTime = false;
                foreach (List<object> arrTime in arrTimes)
                {
                    int nTmpSeq = Convert.ToInt32(arrTime[0]);
                    int nTmpLevelID = Convert.ToInt32(arrTime[1]);
                    DateTime dTmpBeginTime = Convert.ToDateTime(arrTime[2]);
                    DateTime dTmpEndTime = Convert.ToDateTime(arrTime[3]);
                    // Inclusive overlap test: ranges sharing even one day conflict; example: days
                    // 1–10 and 10–20 give 20 >= 1 and 10 <= 10, so they conflict.
                    if (DateTime.Compare(dEndTime, dTmpBeginTime) >= 0 && DateTime.Compare(dBeginTime, dTmpEndTime) <= 0)
                    {
                        // Under type 0 any overlap conflicts; under type 1 only rows with the same
                        // shop level; under any other type no overlap is reported.
                        if (nCalcType == 0)
                        {
                            strLog.AppendLine(string.Format("计算规则中，序号{0} 和序号{1} 的[生效日期]范围有冲突，不允许交叉，请重新输入。", nTmpSeq, nSeq));
                            bHasTime = true;
                        }
                        else if (nCalcType == 1 && nTmpLevelID == nLevelID)
                        {
                            strLog.AppendLine(string.Format("计算规则中，序号{0} 和序号{1} 相同的[门店级别]条件下[生效日期]范围有冲突，相同[门店级别]的[生效日期]不允许交叉，请重新输入。", nTmpSeq, nSeq));
                            bHasTime = true;
                        }
                    }
                }
                // A conflicting row is not stored, so later rows are compared only with rows that
                // passed, and one bad row does not set off further messages.
                if (!bHasTime)
                {
                    List<object> arrModels = new List<object>();
                    arrModels.Add(nSeq);
                    arrModels.Add(nLevelID);
                    arrModels.Add(dBeginTime);
                    arrModels.Add(dEndTime);
                    arrTimes.Add(arrModels);
                }
            }

            if (strLog.Length > 0)
            {
                this.View.ShowErrMessage(strLog.ToString());
                // All collected messages appear together in one dialog, and the save stops.
                e.Cancel = true;
            }
        }
        /// <summary>
        /// Reads the key from the bill's data object field "Id".
        /// </summary>
        private long GetBillID()
        {
            DynamicObject dyFile = this.View.Model.DataObject;
            return Convert.ToInt64(dyFile["Id"]);
        }
        #endregion
    }
}
