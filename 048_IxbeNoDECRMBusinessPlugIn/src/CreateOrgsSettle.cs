/*
 * Carries forward stored-value and consumption balances for each selected organization over a date
 * range. Leaving the first wizard step downward checks the dates and the org selection, then
 * DoAction runs. DoAction loads each org's latest carry row, takes one network control per org and
 * processes only when every org got one. For each org it checks continuity with the previous carry
 * and looks for unapproved journal rows, then inserts a new T_CRM_ORGSSTORECONSCARRY row and ends
 * the controls. The isbBusiness field stops a second run in the same form while one is in
 * progress, and a button opens the DE_CRM_OrgsSettle list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Globalization;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Authentication;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args.WizardForm;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.NetworkCtrl;
using Kingdee.BOS.Log;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.DynamicForm.PlugIn.WizardForm;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Resource;
using System.ComponentModel;
using IxbeNo.DE.CRM.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Bill.PlugIn.Args;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("创建组织间结算清单")]
    public class CreateOrgsSettle : AbstractWizardFormPlugIn
    {
        const string ONEWIZAID = "FWizard0";
        const string TWOWIZAID = "FWizard1";
        private const string FFINISH = "FFINISH";
        private string GUIDStr = "";
        /// <summary>
        /// Set true while DoAgreeBalanceCarry runs and reset once it ends, so a repeat request in
        /// the meantime only shows a notice.
        /// </summary>
        private Boolean isbBusiness = false;
        private List<long> orgIdList;
        DateTime EstimateTime = DateTime.Now;
        private DateTime minDate = new DateTime().AddYears(1969);

        public override void ButtonClick(Kingdee.BOS.Core.DynamicForm.PlugIn.Args.ButtonClickEventArgs e)
        {
            switch (e.Key.ToUpperInvariant())
            {
                // Opens the DE_CRM_OrgsSettle list modally under a fresh page id, with
                // IsIsolationOrg set to false.
                case "FORGSBALANCELINK": 
                    ListShowParameter parameter = new ListShowParameter();
                    parameter.FormId = "DE_CRM_OrgsSettle";  //单据标识
                    parameter.OpenStyle.ShowType = ShowType.Modal; //单据形态
                    parameter.PageId = SequentialGuid.NewGuid().ToString();
                    parameter.IsIsolationOrg = false;
                    this.View.ShowForm((DynamicFormShowParameter)parameter);
                    break;
            }
        }

        public override void WizardStepChanging(WizardStepChangingEventArgs e)
        {
            // Only leaving FWizard0 in the Down direction does any work. FWizard1, other keys,
            // upward moves and a null old step all return without cancelling.
            if (e.OldWizardStep == null)
                return;
            string key = e.OldWizardStep.Key;
            if (key != "FWizard0")
            {
                if (key != "FWizard1")
                    return;
            }
            else
            {
                if (e.UpDownEnum != WizardDirection.Down)
                    return;
                else
                {
                    DateTime startDate = Convert.ToDateTime(this.View.Model.GetValue("FStartDate"));
                    DateTime FEndDate = Convert.ToDateTime(this.View.Model.GetValue("FEndDate"));
                    // Equal dates pass, so a one-day range is allowed.
                    if (startDate > FEndDate)
                    {
                        this.View.ShowErrMessage("起始日期必须小于或等于截止日期", "", MessageBoxType.Advise);
                        e.Cancel = true;
                        return;
                    }

                    var orgList = new List<string>();
                    DynamicObjectCollection settleOrgs = this.View.Model.DataObject["FOrganization"] as DynamicObjectCollection;
                    // Org ids are read as strings from FOrganization_Id. GetInFilter later
                    // converts them to Int64 for the SQL.
                    orgList = settleOrgs.Select(o => Convert.ToString(o["FOrganization_Id"])).ToList(); ;
                    if (orgList.Count < 1)
                    {
                        this.View.ShowMessage("请先选择未成功处理过的组织", MessageBoxType.Advise);
                        e.Cancel = true;
                        return;
                    }
                    DoAction(orgList);
                    return;
                }
            }
        
        }

        //获取结算数据
        private DataTable GetBalanceCarryData(List<string> orgIdList)
        {
            StringBuilder str = new StringBuilder();
            // Returns one row per selected org that has approved ('C') journal rows. Each row
            // gives the org number, the org name in the user's LCID, and the org's latest carry
            // row, taken as the one with the largest FENDDATE. FBALANCE falls back to 0 when the
            // org has never been carried. Orgs without approved journal rows return no row, so
            // they are never processed.
            str.AppendLine(" SELECT distinct(A.FORGID) OrgID,C.FNUMBER FORGNO,D.FNAME FORGNAME,E.FSTARDATE,E.FENDDATE,ISNULL(E.FBALANCE,0) FBALANCE ");
            str.AppendLine(" FROM T_CRM_CARDJOURNALACCOUNT A ");
            str.AppendLine(" INNER JOIN T_ORG_ORGANIZATIONS C ON A.FORGID=C.FORGID ");
            str.AppendLine(" INNER JOIN T_ORG_ORGANIZATIONS_L D ON A.FORGID=D.FORGID AND D.FLOCALEID={0} ");
            str.AppendLine(" LEFT JOIN (SELECT T.FORGID,T.FBALANCE,T.FSTARDATE,T.FENDDATE ");
            str.AppendLine("     FROM T_CRM_ORGSSTORECONSCARRY T ");
            str.AppendLine("     INNER JOIN (SELECT FORGID,MAX(FENDDATE) FENDDATE ");
            str.AppendLine("         FROM T_CRM_ORGSSTORECONSCARRY ");
            str.AppendLine("         GROUP BY FORGID) M ");
            str.AppendLine("     ON T.FORGID=M.FORGID AND T.FENDDATE=M.FENDDATE ");
            str.AppendLine(" ) E ON A.FORGID=E.FORGID ");
            str.AppendLine(" WHERE A.FDOCUMENTSTATUS = 'C'");
            str.AppendLine(" AND {1}");
            str.AppendLine(" ORDER BY C.FNUMBER,A.FORGID");
            return DBServiceHelper.ExecuteDataSet(this.Context, string.Format(str.ToString(), Context.UserLocale.LCID, GetInFilter(" C.FORGID", orgIdList))).Tables[0];
        }

        private void DoAction(List<string> orgNOs)
        {
            DataTable doList = new DataTable();
            doList = GetBalanceCarryData(orgNOs);
            this.DoAgreeBalanceCarry(orgNOs, doList);
        }

        private List<StoredConsCarryResult> DoAgreeBalanceCarry(List<string> orgNOs, DataTable doList)
        {
            // A missing start or end value leaves DateTime.MinValue.
            DateTime startDate = DateTime.MinValue;
            DateTime endDate = DateTime.MinValue;
            object objStart = this.Model.GetValue("FStartDate");
            object objEnd = this.Model.GetValue("FEndDate");
            if (objStart != null)
            {
                startDate = DateTime.Parse(objStart.ToString());
            }
            if (objEnd != null)
            {
                endDate = DateTime.Parse(objEnd.ToString());
            }
            if (isbBusiness)
            {
                this.View.ShowMessage(ResManager.LoadKDString("上次提交未执行完毕，请稍后再试", "004023030002134", SubSystemType.PI), MessageBoxType.Notice);
                return null;
            }
            isbBusiness = true;
            List<StoredConsCarryResult> balanceCarryRes = null;
            // Starts one network control per org. On the first failure it stops early and returns
            // only the controls taken so far.
            List<Kingdee.BOS.Core.NetworkCtrl.NetworkCtrlResult> ctrlResults = this.BatchStartNetCtl(orgNOs);
            // Processing runs only when every org got its control. A partial list fails the count
            // check, so no org is processed.
            if (ctrlResults != null && ctrlResults.Count == orgNOs.Count)
            {
                try
                {
                    balanceCarryRes = ProcessAgreeBalanceCarry(doList, startDate, endDate);
                    this.View.ShowMessage(string.Format(ResManager.LoadKDString("执行成功", "004023030002137", SubSystemType.PI), MessageBoxType.Notice), MessageBoxType.Notice);

                }
                catch (Exception ex)
                {
                    // Exceptions from processing are shown as a message, so the controls below are
                    // still ended and the flag is still reset.
                    this.View.ShowErrMessage(ex.Message, string.Format(ResManager.LoadKDString("执行失败", "004023030002137", SubSystemType.PI), MessageBoxType.Notice), MessageBoxType.Notice);
                }
            }

            // Runs whether or not processing happened, passing whatever controls were started.
            NetworkCtrlServiceHelper.BatchCommitNetCtrl(this.Context, ctrlResults);
            this.isbBusiness = false;
            return balanceCarryRes;

        }

        //处理结算数据
        private List<StoredConsCarryResult> ProcessAgreeBalanceCarry(DataTable doList, DateTime StartDate, DateTime EndDate)
        {
            #region
            var doResult = new List<StoredConsCarryResult>();
            StringBuilder strSql = new StringBuilder();
            int i = 0;
            foreach (DataRow orgItem in doList.Rows)
            {
                #region
                // An org with a previous carry is processed only when its latest FENDDATE equals
                // StartDate exactly, time included. Both a later and an earlier end date skip the
                // org with a notice. An org with no previous carry has an empty FENDDATE and goes
                // straight on.
                if (orgItem["FENDDATE"]!=null && !string.IsNullOrEmpty(orgItem["FENDDATE"].ToString()))
                {
                    if (Convert.ToDateTime(orgItem["FENDDATE"]) > StartDate)
                    {
                        this.View.ShowMessage(string.Format(ResManager.LoadKDString("结算日期范围包含了上次已做过结算的日期范围，请确认！", "004023030002137", SubSystemType.PI), MessageBoxType.Notice), MessageBoxType.Notice);
                        continue;
                    }
                    else if (Convert.ToDateTime(orgItem["FENDDATE"]) < StartDate)
                    {
                        this.View.ShowMessage(string.Format(ResManager.LoadKDString("开始结算日期大于上次结算结束日期，请确认！", "004023030002137", SubSystemType.PI), MessageBoxType.Notice), MessageBoxType.Notice);
                        continue;
                    }
                }
                #endregion
                
                //判断时间范围内是否有未审核单据
                strSql.Remove(0, strSql.Length);
                strSql.AppendLine(" SELECT * FROM T_CRM_CARDJOURNALACCOUNT");
                strSql.AppendLine(" WHERE FDOCUMENTSTATUS<>'C'");
                strSql.AppendLine(" AND FORGID={2}");
                // The upper bound is EndDate plus one day with <. For example, with the end date
                // at midnight, rows up to the next midnight are included, so the whole end day
                // counts.
                strSql.AppendLine(" AND FDATE >= '{0}' AND FDATE <'{1}'");
                // The dates are formatted as ISO 8601 text with the invariant culture into the
                // SQL text.
                DataTable dt = DBServiceHelper.ExecuteDataSet(this.Context, string.Format(strSql.ToString(), StartDate.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture), EndDate.AddDays(1).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture), Convert.ToInt64(orgItem["OrgID"]))).Tables[0];
                //如果有未审核单据，则不处理该组织
                if(dt.Rows.Count>0)
                {
                    // One unapproved journal row in the range is enough to skip the org, and the
                    // other orgs carry on.
                    this.View.ShowMessage(string.Format(ResManager.LoadKDString("储值或消费单据中存在未审核未作废的单据", "004023030002137", SubSystemType.PI), MessageBoxType.Notice), MessageBoxType.Notice);
                    continue;
                }
                strSql.Remove(0, strSql.Length);
                strSql.AppendLine(" INSERT INTO T_CRM_ORGSSTORECONSCARRY([FORGID],[FID],[fdocumentstatus],[FBILLNO],[FSTARDATE],[FENDDATE],[FCARRYUSERID],[FBeginBelance],[FStoreAmount],[FConsumeAmount],[FOPERATETIME],[FBALANCE],[FGIVEBALANCE],[FGETBALANCE]) ");
                // FID and FBILLNO both become the largest existing FID plus 1, or 100001 when the
                // table is empty. FBALANCE is the begin balance {4} plus stored minus consumed.
                // FGIVEBALANCE keeps that balance when it is zero or more, and FGETBALANCE holds
                // its negation when it is negative. For example, begin 500, stored 200 and
                // consumed 900 gives a balance of -200, FGIVEBALANCE 0 and FGETBALANCE 200.
                strSql.AppendLine(" SELECT distinct(A.FORGID),ISNULL((SELECT max(FID) FROM T_CRM_ORGSSTORECONSCARRY),100000)+1,'C',ISNULL((SELECT max(FID) FROM T_CRM_ORGSSTORECONSCARRY),100000)+1,'{0}','{1}',{3},{4},ISNULL(B.FStoreAmount,0),ISNULL(C.FConsumeAmount,0),GETDATE(),{4}+ISNULL(B.FStoreAmount,0)-ISNULL(C.FConsumeAmount,0),");
                strSql.AppendLine(" CASE WHEN ({4}+ISNULL(B.FStoreAmount,0)-ISNULL(C.FConsumeAmount,0)) >=0  THEN ({4}+ISNULL(B.FStoreAmount,0)-ISNULL(C.FConsumeAmount,0)) ELSE 0 END,(CASE WHEN ({4}+ISNULL(B.FStoreAmount,0)-ISNULL(C.FConsumeAmount,0)) <0  THEN 0-({4}+ISNULL(B.FStoreAmount,0)-ISNULL(C.FConsumeAmount,0)) ELSE 0 END)");
                strSql.AppendLine(" FROM T_CRM_CARDJOURNALACCOUNT A");
                // Stored amounts are summed from FOPType 'A' rows and consumed amounts from 'B'
                // rows, per org, within the same half-open date range. ISNULL turns an org with no
                // such rows into 0.
                strSql.AppendLine(" LEFT JOIN (SELECT FORGID,SUM(FREALFILLINGAMOUNT) AS FStoreAmount ");
                strSql.AppendLine("     FROM T_CRM_CARDJOURNALACCOUNT");
                strSql.AppendLine("     WHERE FDATE >= '{0}' AND FDATE < '{1}' AND FOPType='A'");
                strSql.AppendLine("     GROUP BY FORGID) B");
                strSql.AppendLine(" ON A.FORGID=B.FORGID");
                strSql.AppendLine(" LEFT JOIN (SELECT FORGID,SUM(FRELCONSUMEAMOUNT) AS FConsumeAmount");
                strSql.AppendLine("     FROM T_CRM_CARDJOURNALACCOUNT WHERE FDATE >= '{0}' AND FDATE < '{1}' AND FOPType='B'");
                strSql.AppendLine("     GROUP BY FORGID) C");
                strSql.AppendLine(" ON A.FORGID=C.FORGID");
                strSql.AppendLine(" WHERE A.FORGID={2}");
                // The begin balance {4} is the FBALANCE from GetBalanceCarryData, and {3} is the
                // current user id as FCARRYUSERID.
                i = DBServiceHelper.Execute(this.Context, string.Format(strSql.ToString(), StartDate.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture), EndDate.AddDays(1).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture), Convert.ToInt64(orgItem["OrgID"]), Context.UserId, Convert.ToDecimal(orgItem["FBALANCE"])));
                //更新当前组织余额
                if (i > 0)
                {
                    strSql.Remove(0, strSql.Length);
                    // Rereads the org's newest carry row, ordered by FENDDATE, and writes its
                    // FBALANCE back into the in-memory DataTable row only.
                    strSql.AppendLine("SELECT TOP 1 FSTARDATE,FENDDATE,FBALANCE FROM T_CRM_ORGSSTORECONSCARRY WHERE FORGID='{0}' ORDER BY FENDDATE DESC");
                    DataTable dtTemp = DBServiceHelper.ExecuteDataSet(this.Context, string.Format(strSql.ToString(), Convert.ToInt64(orgItem["OrgID"]))).Tables[0];
                    orgItem["FBALANCE"] = Convert.ToDecimal(dtTemp.Rows[0]["FBALANCE"]);
                }

            }
            #endregion
            // Nothing is ever added to doResult, so the list comes back empty.
            return doResult;
        }

        //批量启动网络控制
        private List<NetworkCtrlResult> BatchStartNetCtl(List<string> orgNos)
        {

            #region 批量启动网络控制
            if (orgNos == null)
                return null;
            Kingdee.BOS.Core.NetworkCtrl.NetworkCtrlObject ctrlObject = null;
            List<Kingdee.BOS.Core.NetworkCtrl.NetworkCtrlResult> ctrlResults = null;
            for (int i = 0; i < orgNos.Count; i++)
            {
                // Each control object is keyed by the class name plus the org id, under
                // NetworkCtrlType.MoveCardBalanceCarry. Two runs for the same org therefore use
                // the same key.
                ctrlObject = Kingdee.BOS.ServiceHelper.NetworkCtrlServiceHelper.AddNetCtrlObj(Context, new LocaleValue(this.GetType().Name, 2052), this.GetType().Name, this.GetType().Name + orgNos[i], NetworkCtrlType.MoveCardBalanceCarry, null, " ", true, true);
                // Registers the new object through AddMutexNetCtrlObj, with its own id passed on
                // both sides.
                Kingdee.BOS.ServiceHelper.NetworkCtrlServiceHelper.AddMutexNetCtrlObj(this.Context, ctrlObject.Id, ctrlObject.Id);
                Kingdee.BOS.Core.NetworkCtrl.NetWorkRunTimeParam runTimeCtrlParam = new Kingdee.BOS.Core.NetworkCtrl.NetWorkRunTimeParam();
                Kingdee.BOS.Core.NetworkCtrl.NetworkCtrlResult ctrlResult = Kingdee.BOS.ServiceHelper.NetworkCtrlServiceHelper.BeginNetCtrl(Context, ctrlObject, runTimeCtrlParam);
                if (ctrlResult.StartSuccess)
                {
                    if (ctrlResults == null)
                        ctrlResults = new List<Kingdee.BOS.Core.NetworkCtrl.NetworkCtrlResult>();
                    ctrlResults.Add(ctrlResult);
                }
                else
                {
                    // Names the org id that could not be controlled. The list returned is shorter
                    // than orgNos, which the caller's count check catches.
                    this.View.ShowErrMessage(string.Format(ResManager.LoadKDString("网络冲突：组织编码[{0}]正处于结算，不允许操作！", "004023030002149", SubSystemType.PI), orgNos[i]), "", MessageBoxType.Notice);
                    return ctrlResults;
                }
            }
            return ctrlResults;
            #endregion

        }

        //构建IN过滤条件
        private string GetInFilter(string key, List<string> valList)
        {
            if (valList != null && valList.Count >= 1)
                return string.Format(" {0} in ({1})", key, string.Join(",", valList.Select(v => Convert.ToInt64(v))));
            else
                return string.Format(" {0} = -1 ", key);
        }
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // FStartDate starts one month before now, passed as a culture-formatted short date
            // string.
            this.View.Model.SetValue("FStartDate",DateTime.Now.AddMonths(-1).ToShortDateString());
        }

        private List<long> GetFIDList()
        {
            List<long> newOrgIDList = new List<long>();
            DataTable dt = new DataTable();
            dt = IxbeNo.DE.CentralDistribution.ServiceHelper.UnitsApplyGoodsServiceHelper.GetFIDListByGUID(this.Context, GUIDStr);
            foreach (DataRow dr in dt.Rows)
            {
                // Each FID is unboxed straight to long, which throws unless the column holds Int64
                // values.
                newOrgIDList.Add((long)dr["FID"]);
            }
            return newOrgIDList;
        }
    }
}
