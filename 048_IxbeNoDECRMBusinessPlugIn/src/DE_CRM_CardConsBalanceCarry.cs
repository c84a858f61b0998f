/*
 * Carries stored-value card balances forward per organization up to a chosen date, or reverses
 * each organization's latest carry, depending on how the form is opened. OnInitialize reads the
 * "Direct" open parameter to pick the mode. CreateNewData, or DataChanged when the org range
 * changes, fills the action grid with each permitted organization's newest row from
 * T_CRM_STORECONSCARRY. The action button runs DoAction, then DoAgreeBalanceCarry, which locks
 * every selected organization before ProcessAgreeBalanceCarry inserts or deletes carry rows.
 * Results are merged by organization into opResults, which RefreshCarrySuccessFlag,
 * ShowErrTypeInfo and ShowErrInfo read to update rows, write logs and fill the error panes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Log;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.QueryElement;
using Kingdee.BOS.Core.NetworkCtrl;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Common.BusinessEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.App.Data;
using System.Transactions;

using IxbeNo.DE.CRM.ServiceHelper;
using System.Collections;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm.Operation;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// Form plugin whose state lives in the instance fields below, so it persists between the
    /// events of one open view; every database statement is built with string.Format and run
    /// through DBServiceHelper.
    /// </summary>
    [Description("会员储值消费结算余额结转列表插件")]
    public class DE_CRM_CardConsBalanceCarry : AbstractDynamicFormPlugIn
    {
        #region 变量
        // 错误类型
        protected enum ErrType
        {
            CarryDateErr = 3,       // 结转日期在财务结转之前
            FinCarryDate = 5,       // 存货核算或财务模块已经结束初始化操作。
            Minus = 1000,           // 分组统计100个错误，每个错误类型间隔。
            NoInit = 4,             // 启用账套未进行初始化操作。若财务已经启用，未初始化，同样报该错误。
            None = -1,              // 无错误
            UnCarry = 10,           // 从未做过结转，无法进行反结转。
            ExcuteErr = 11,         // 执行数据库错误时失败
            Carried = 20,           // 已经做过结转。
            UnAuditBill = 100,      // 存在未审核的储值或消费单
            NoOrg = 1,              // 未进行组织分配
            OrgStatusErr = 99,      // 组织状态已经不可用
            StartDateErr = 2,       // 启用期间在财务结转之后
            UnAuditStkCountBill = 500,// 存在未审核的盘点单
        }
        /// <summary>
        /// Key of the action grid. Its row collection is read from the data object under the
        /// property name "EntityAction", which is a different name from this key.
        /// </summary>
        private const String ActionEntityKey = "FEntityAction";         // 执行列表
        /// <summary>
        /// Detail grid, filled by RefreshErrEntity for the organization and error type that are
        /// currently selected.
        /// </summary>
        private const String ErrDetailEntityKey = "FEntityErrInfo";     // 错误明细
        /// <summary>
        /// Error-type grid. ShowErrTypeInfo puts at most one row in it for the current
        /// organization.
        /// </summary>
        private const String ErrTypeEntityKey = "FEntityErrType";       // 错误分类
        private Dictionary<String, Boolean> ignoreCheckInfo = new Dictionary<string, bool>();   // 校验条件
        /// <summary>
        /// Kept in step with the split panel by ShowErrGrid; the tbErrDetail button uses it to
        /// toggle the panel.
        /// </summary>
        private Boolean bShowErr = false;         // 当前是否显示错误信息
        /// <summary>
        /// Set just before network locks are requested and cleared after they are committed, so a
        /// second click during a run only shows a message.
        /// </summary>
        private Boolean isbBusiness = false;      // 当前是否正在处理执行结转命令(防止快速重复点击导致重复业务操作)
        /// <summary>
        /// Until the first action click, EntityRowClick ignores row clicks, because there are no
        /// results to show yet.
        /// </summary>
        private Boolean isClicked = false;        // 是否已经执行过结转或反结转
        /// <summary>
        /// True only when the "Direct" open parameter equals "O" (any case). It switches
        /// ProcessAgreeBalanceCarry to its delete branch and selects which permission item is used.
        /// </summary>
        private Boolean isForwardCarry = false;   // 是否反结转
        /// <summary>
        /// Null until CreateNewData looks up permitted organizations, and replaced whenever
        /// FOrgRange changes. A null or empty list means no rows are loaded.
        /// </summary>
        private List<Int64> orgIdList = null;     // 管理组织ID范围
        /// <summary>
        /// Holds one entry per OrgID across clicks. MergeOperateResult replaces an organization's
        /// entry, so only its latest run remains.
        /// </summary>
        private List<StoredConsCarryResult> opResults = new List<StoredConsCarryResult>();// 执行结果
        /// <summary>
        /// DateTime.MinValue is the start of year 1; adding 1969 years gives the start of 1970. It
        /// is the lower bound of the first carry's date window and, in reverse mode, a marker
        /// meaning the row was never carried.
        /// </summary>
        private DateTime minDate = DateTime.MinValue.AddYears(1969);
        #endregion

        #region 界面事件
        /// <summary>
        /// In reverse mode the carry date is hidden because reversing deletes the latest carry row
        /// and needs no date.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);

            this.View.GetControl<DateEdit>("FCARRYDATE").Visible = !this.isForwardCarry;
            this.ShowHideErrTabDetail(null, ErrType.None);
        }

        /// <summary>
        /// Dispatches the three toolbar buttons; any other key falls through to do nothing.
        /// </summary>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            String barKey = e.BarItemKey;
            switch (barKey)
            {
                case "tbAction":		//执行（结转、反结转）
                    {
                        // isClicked is set even when DoAction stopped early (no selection, no
                        // date), so row clicks start showing the error panes.
                        this.DoAction();
                        this.isClicked = true;
                        return;
                    }
                case "tbErrDetail":		//查看详细
                    {
                        // If the panel is hidden, it is rebuilt from the current results, which
                        // also shows it; if it is shown, it is hidden.
                        if (!bShowErr)
                        {
                            this.ShowErrTypeInfo();
                        }
                        else
                        {
                            this.ShowErrGrid(false);
                        }
                        return;
                    }
                case "tbExit":
                    {
                        this.View.Close();
                        return;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// 网络控制、批量启动
        /// </summary>
        /// <param name="orgNos">编码</param>
        private List<NetworkCtrlResult> BatchStartNetCtl(List<String> orgNos)
        {
            // Returns null for null input or when the first organization cannot be locked. On a
            // later failure it returns only the locks already started, so the caller's count check
            // fails.
            List<NetworkCtrlResult> ret = null;
            if (orgNos == null)
            {
                return ret;
            }

            NetworkCtrlObject netObj = null;

            for (int i = 0; i < orgNos.Count; i++)
            {
                // The control object's key is the class name plus the organization number, so each
                // organization gets its own lock key.
                netObj = NetworkCtrlServiceHelper.AddNetCtrlObj(this.Context, new LocaleValue(this.GetType().Name, 2052),
                                                                this.GetType().Name, this.GetType().Name + orgNos[i], NetworkCtrlType.CloseSystem, null, " ", true, true);

                // Registers the object as mutually exclusive with itself, so a second BeginNetCtrl
                // on the same organization key is refused while the first is held.
                NetworkCtrlServiceHelper.AddMutexNetCtrlObj(this.Context, netObj.Id, netObj.Id);

                NetWorkRunTimeParam netRunTimeParam = new NetWorkRunTimeParam();
                NetworkCtrlResult netCtrlResult = NetworkCtrlServiceHelper.BeginNetCtrl(this.Context, netObj, netRunTimeParam);
                if (netCtrlResult.StartSuccess)
                {
                    if (ret == null)
                    {
                        ret = new List<NetworkCtrlResult>();
                    }
                    ret.Add(netCtrlResult);
                }
                else
                {
                    // Names the first organization that could not be locked and stops requesting
                    // locks for the remaining organizations.
                    this.View.ShowErrMessage(string.Format(ResManager.LoadKDString("网络冲突：组织编码[{0}]正处于结转或反结转，不允许操作！", "004023030002149", SubSystemType.BOS), orgNos[i]));
                    return ret;
                }
            }
            return ret;
        }

        /// <summary>
        /// Empties only the in-memory rows of the named grid and redraws it; no database rows are
        /// touched.
        /// </summary>
        private void ClearEntity(String entityKey)
        {
            Entity entryEntity = this.View.BusinessInfo.GetEntryEntity(entityKey);
            DynamicObjectType objectType = entryEntity.DynamicObjectType;
            DynamicObjectCollection objs = this.Model.GetEntityDataObject(entryEntity);
            objs.Clear();
            this.View.UpdateView(entityKey);
        }

        /// <summary>
        /// Builds the form data by hand: the header with today's date as the default carry date,
        /// plus one checked action row per permitted organization.
        /// </summary>
        public override void CreateNewData(BizDataEventArgs e)
        {
            // 单据主体实体
            DynamicObjectType dotBill = this.Model.BillBusinessInfo.GetDynamicObjectType();
            // The second entity of the form is taken as the action grid. LoadEntityActionData
            // relies on the same index.
            Entity entryAction = this.View.BusinessInfo.Entrys[1];

            DynamicObjectType dotMix = entryAction.DynamicObjectType;
            DynamicObject doBill = new DynamicObject(dotBill);
            doBill["CarryDate"] = DateTime.Now.Date;

            // Rows added to this collection belong to doBill, so they reach the view through
            // e.BizDataObject.
            DynamicObjectCollection doc = entryAction.DynamicProperty.GetValue<DynamicObjectCollection>(doBill);

            // 过滤权限
            BusinessObject myBizObj = new BusinessObject()
            {
                Id = "DE_CRM_CardConsBalanceCarry",
                PermissionControl = 1,
                SubSystemId = "4a323a2291194326b8434f2a5f7036e4"
            };

            // 如果当前不是重复点击会运行下述语句
            if (orgIdList == null)
            {
                // The lookup uses a different permission item for each mode. It runs only while
                // orgIdList is still null, so a range already chosen through FOrgRange is kept.
                orgIdList = PermissionServiceHelper.GetPermissionOrg(this.Context, myBizObj, isForwardCarry ? "55e56c3764b93a" : "49d9251468c44c7d828ab813aeb722ca");
            }

            // Without permitted organizations the form still opens, with the date set and an empty
            // grid.
            if (orgIdList == null || orgIdList.Count < 1)
            {
                e.BizDataObject = doBill;
                return;
            }

            DataTable dt = GetBalanceCarryData(orgIdList);
            int seq = 0;
            DynamicObject obj;
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    obj = new DynamicObject(dotMix);
                    // Every organization starts selected, so a click right after opening processes
                    // all listed organizations.
                    obj["Check"] = true;
                    obj["OrgNo"] = dr["FORGNO"].ToString();
                    obj["OrgName"] = dr["FORGNAME"].ToString();
                    obj["OrgID"] = dr["FORGID"].ToString();
                    // The LEFT JOIN in GetBalanceCarryData leaves FCARRYDATE as DBNull for an
                    // organization never carried. DBNull prints as an empty string, so
                    // LastCarryDate becomes null, which ProcessAgreeBalanceCarry treats as a first
                    // carry.
                    if (dr["FCARRYDATE"] == null || String.IsNullOrEmpty(dr["FCARRYDATE"].ToString()))
                    {
                        obj["LastCarryDate"] = null;
                    }
                    else
                    {
                        obj["LastCarryDate"] = Convert.ToDateTime(dr["FCARRYDATE"]);
                    }
                    // The query already turns missing balances into 0 with ISNULL, so these
                    // columns normally arrive as numbers written as text.
                    obj["Balance"] = dr["FBALANCE"] == null || String.IsNullOrEmpty(dr["FBALANCE"].ToString()) ? "" : dr["FBALANCE"].ToString();
                    obj["PresentBalance"] = dr["FPRESENTBALANCE"] == null || String.IsNullOrEmpty(dr["FPRESENTBALANCE"].ToString()) ? "" : dr["FPRESENTBALANCE"].ToString();
                    obj["TotalBalance"] = dr["FTOTALBALANCE"] == null || String.IsNullOrEmpty(dr["FTOTALBALANCE"].ToString()) ? "" : dr["FTOTALBALANCE"].ToString();
                    obj["Result"] = "";
                    obj["RetFlag"] = false;
                    obj["Seq"] = seq++;

                    doc.Add(obj);
                }
                e.BizDataObject = doBill;
            }
            else
            {
                e.BizDataObject = doBill;
            }
        }

        /// <summary>
        /// Returns one row per organization in the list: its number, its name in the user's
        /// language, and its newest carry date and balances.
        /// </summary>
        private DataTable GetBalanceCarryData(List<Int64> orgIdList)
        {
            StringBuilder sf = new StringBuilder();

            // DISTINCT collapses the many journal rows of an organization into a single row.
            sf.AppendLine(" SELECT distinct(A.FORGID),C.FNUMBER FORGNO,D.FNAME FORGNAME,E.FCARRYDATE,ISNULL(E.FBALANCE,0) FBALANCE,ISNULL(E.FPRESENTBALANCE,0) FPRESENTBALANCE,ISNULL(E.FTOTALBALANCE,0) FTOTALBALANCE");
            sf.AppendLine(" FROM T_CRM_CARDJOURNALACCOUNT A");
            sf.AppendLine(" INNER JOIN T_ORG_ORGANIZATIONS C ON A.FORGID=C.FORGID");
            sf.AppendLine(" INNER JOIN T_ORG_ORGANIZATIONS_L D ON A.FORGID=D.FORGID AND D.FLOCALEID={0}");
            // Subquery E keeps each organization's row at its maximum FCARRYDATE. Organizations
            // with no carry get a NULL date and 0 balances.
            sf.AppendLine(" LEFT JOIN (SELECT T.FORGID,T.FCARRYDATE,T.FBALANCE,T.FPRESENTBALANCE,T.FTOTALBALANCE");
            sf.AppendLine("     FROM T_CRM_STORECONSCARRY T");
            sf.AppendLine("     INNER JOIN (SELECT FORGID,MAX(FCARRYDATE) FCARRYDATE");
            sf.AppendLine("         FROM T_CRM_STORECONSCARRY");
            sf.AppendLine("         GROUP BY FORGID) M");
            sf.AppendLine("     ON T.FORGID=M.FORGID AND T.FCARRYDATE=M.FCARRYDATE");
            sf.AppendLine(" ) E ON A.FORGID=E.FORGID");
            // Only organizations with at least one journal row in status 'C' are listed.
            sf.AppendLine(" WHERE A.FDOCUMENTSTATUS = 'C'");
            sf.AppendLine(" AND {1}");
            sf.AppendLine(" ORDER BY C.FNUMBER,A.FORGID");

            // {0} is the user's locale id for the name join, and {1} is the organization filter.
            // For example, ids 11 and 12 give " C.FORGID in (11,12)".
            DataSet ds = DBServiceHelper.ExecuteDataSet(base.Context, string.Format(sf.ToString(), base.Context.UserLocale.LCID, this.GetInFilter(" C.FORGID", orgIdList)));
            return ds.Tables[0];
        }

        /// <summary>
        /// Collects the checked rows, runs the carry or reverse, merges the results and then always
        /// rebuilds the error panes.
        /// </summary>
        private void DoAction()
        {
            // 获取要计算的组织列表
            List<string> orgs = new List<string>();
            List<DynamicObject> doList = new List<DynamicObject>();
            // The collection is indexed with the same row numbers the model uses for the action
            // grid, so dyc[i] and SetValue(..., i) refer to the same row.
            DynamicObjectCollection dyc = (this.View.Model.DataObject["EntityAction"] as DynamicObjectCollection);

            for (int i = 0; i < this.Model.GetEntryRowCount(ActionEntityKey); i++)
            {
                if (Convert.ToBoolean(dyc[i]["Check"]) == true)
                {
                    orgs.Add(dyc[i]["OrgNo"].ToString());
                    doList.Add(dyc[i]);
                    // Clears the previous result text of each selected row before the new run.
                    Model.SetValue("FResult", "", i);
                }
            }

            // 执行结转
            List<StoredConsCarryResult> ret = DoAgreeBalanceCarry(orgs, doList);

            // 合并结果
            MergeOperateResult(ret);
            // ret is null when validation, locking or processing failed; then row flags and logs
            // are left unchanged.
            if (ret != null)
            {
                this.RefreshCarrySuccessFlag();
            }
            //显示错误信息
            ShowErrTypeInfo();
        }

        /// <summary>
        /// Checks run in this order: a selection exists, a carry date exists (carry mode only), and
        /// no earlier run is still in progress. Then every selected organization is locked before
        /// any data changes.
        /// </summary>
        private List<StoredConsCarryResult> DoAgreeBalanceCarry(List<String> orgNOs, List<DynamicObject> doList)
        {
            if (doList.Count < 1)
            {
                this.View.ShowMessage(ResManager.LoadKDString("请先选择未成功处理过的组织", "004023030000247", SubSystemType.BOS));
                return null;
            }
            DateTime carryDate = DateTime.MinValue;
            // FCARRYDATE may be empty; carryDate then stays MinValue, which only reverse mode
            // accepts.
            var date = Model.GetValue("FCARRYDATE");
            if (date != null)
            {
                carryDate = DateTime.Parse(date.ToString());
            }

            if (carryDate == DateTime.MinValue && !this.isForwardCarry)
            {
                this.View.ShowMessage(ResManager.LoadKDString("请先录入结转日期", "004023030000244", SubSystemType.BOS));
                return null;
            }

            // 是否正在处理业务，防止重复点击操作
            if (this.isbBusiness)
            {
                this.View.ShowMessage(ResManager.LoadKDString("上次提交未执行完毕，请稍后再试", "004023030002134", SubSystemType.BOS));
                return null;
            }
            // Raised here so a click that arrives while locks are requested or rows are processed
            // is refused.
            this.isbBusiness = true;

            List<StoredConsCarryResult> ret = null;
            List<NetworkCtrlResult> netctrl = BatchStartNetCtl(orgNOs);
            // Processing runs only if every selected organization was locked. For example, 3
            // selected and 2 locked means nothing is processed and ret stays null.
            if (netctrl != null && netctrl.Count == orgNOs.Count)
            {
                try
                {
                    ret = this.ProcessAgreeBalanceCarry(doList, carryDate);
                    this.View.ShowMessage(string.Format(ResManager.LoadKDString("执行{0}完成", "004023030002137", SubSystemType.BOS), this.isForwardCarry ? ResManager.LoadKDString("反结转", "004023030000238", SubSystemType.BOS) : ResManager.LoadKDString("结转", "004023030000241", SubSystemType.BOS)));
                }
                catch (Exception ex)
                {
                    // On an exception ret stays null, so no result of this click is merged or
                    // shown per row.
                    this.View.ShowErrMessage(ex.Message, string.Format(ResManager.LoadKDString("执行{0}失败", "004023030002137", SubSystemType.BOS), this.isForwardCarry ? ResManager.LoadKDString("反结转", "004023030000238", SubSystemType.BOS) : ResManager.LoadKDString("结转", "004023030000241", SubSystemType.BOS)));
                }
            }
            // Commits the locks that were obtained, whether or not processing ran.
            NetworkCtrlServiceHelper.BatchCommitNetCtrl(this.Context, netctrl);

            // Cleared only after the locks are committed, so the next click can run.
            this.isbBusiness = false;
            return ret;
        }

        /// <summary>
        /// Returns one result per selected row, in the same order. On success it also rewrites the
        /// row's LastCarryDate and balances from the database. Reverse mode deletes the newest
        /// carry row; carry mode inserts a new one.
        /// </summary>
        private List<StoredConsCarryResult> ProcessAgreeBalanceCarry(List<DynamicObject> doList, DateTime carryDate)
        {
            List<StoredConsCarryResult> ret = new List<StoredConsCarryResult>();
            StringBuilder sb = new StringBuilder();
            DataTable dt;
            int nInsertCout = 0;
            if (this.isForwardCarry)
            {
                foreach (DynamicObject doc in doList)
                {
                    // A row with no carry date, or carrying the 1970 marker, has nothing to
                    // reverse.
                    if (doc["LastCarryDate"] == null || Convert.ToDateTime(doc["LastCarryDate"]) == this.minDate)
                    {
                        ret.Add(FixOperateResult(doc, ErrType.UnCarry, null));
                        continue;
                    }
                    sb.Remove(0, sb.Length);

                    // Deletes only the row at the date shown in the grid, which came from the
                    // newest carry row when the grid was loaded.
                    sb.AppendLine(" DELETE FROM T_CRM_STORECONSCARRY");
                    sb.AppendLine(" WHERE FORGID={0}");
                    sb.AppendLine(" AND FCARRYDATE='{1}'");

                    // The date is written as yyyy-MM-dd'T'HH:mm:ss with the invariant culture, so
                    // the SQL literal is the same under any user culture.
                    nInsertCout = DBServiceHelper.Execute(this.Context, string.Format(sb.ToString(), Convert.ToInt64(doc["OrgID"]), Convert.ToDateTime(doc["LastCarryDate"]).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture)));
                    if (nInsertCout > 0)
                    {
                        sb.Remove(0, sb.Length);
                        // After the delete, the next newest carry row becomes the organization's
                        // current state.
                        sb.AppendLine("SELECT TOP 1 FCARRYDATE,FBALANCE,FPRESENTBALANCE,FTOTALBALANCE FROM T_CRM_STORECONSCARRY WHERE FORGID='{0}' ORDER BY FCARRYDATE DESC");
                        dt = DBServiceHelper.ExecuteDataSet(this.Context, string.Format(sb.ToString(), doc["OrgID"].ToString())).Tables[0];
                        // If no carry row is left, the grid row keeps its old values here.
                        // RefreshCarrySuccessFlag later clears it from a fresh query.
                        if (dt.Rows.Count > 0)
                        {
                            doc["LastCarryDate"] = Convert.ToDateTime(dt.Rows[0]["FCARRYDATE"]);
                            doc["Balance"] = Convert.ToDecimal(dt.Rows[0]["FBALANCE"]);
                            doc["PresentBalance"] = Convert.ToDecimal(dt.Rows[0]["FPRESENTBALANCE"]);
                            doc["TotalBalance"] = Convert.ToDecimal(dt.Rows[0]["FTOTALBALANCE"]);
                        }
                    }
                    // A delete that affected no row is reported as a database execution error.
                    ret.Add(FixOperateResult(doc, nInsertCout > 0 ? ErrType.None : ErrType.ExcuteErr, null));
                }
            }
            else
            {
                foreach (DynamicObject doc in doList)
                {
                    // First carry for this organization: the window starts at the 1970 lower bound
                    // and ends at the end of the carry date.
                    if (doc["LastCarryDate"] == null)
                    {
                        sb.Remove(0, sb.Length);
                        sb.AppendLine(" SELECT * FROM T_CRM_CARDJOURNALACCOUNT");
                        // Any journal row in the window whose status is not 'C' blocks the carry
                        // and is listed by its bill number.
                        sb.AppendLine(" WHERE FDOCUMENTSTATUS<>'C'");
                        sb.AppendLine(" AND FORGID={2}");
                        sb.AppendLine(" AND FDATE >= '{0}' AND FDATE <'{1}'");
                        // {0} is the window start, {1} the day after the carry date as an
                        // exclusive upper bound (so the whole carry day is included), and {2} the
                        // organization id.
                        dt = DBServiceHelper.ExecuteDataSet(this.Context, string.Format(sb.ToString(), this.minDate.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture), carryDate.AddDays(1).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture), doc["OrgID"].ToString())).Tables[0];
                        if (dt.Rows.Count > 0)
                        {
                            ret.Add(FixOperateResult(doc, ErrType.UnAuditBill, dt));
                            continue;
                        }
                        sb.Remove(0, sb.Length);
                        sb.AppendLine(" INSERT INTO T_CRM_STORECONSCARRY([FORGID],[FCARRYDATE],[FCARRYUSERID],[FBeginBelance],[FStoreAmount],[FConsumeAmount],[FBALANCE],[FOPERATETIME],[FPRESENTBEGINBALANCE],[FPRESENTSTOREAMOUNT],[FPRESENTCONSUMEAMOUNT],[FPRESENTBALANCE],[FTOTALBALANCE])");
                        // Balance = opening {5} + gift amounts of cards activated in the window
                        // (F) + real filling of type 'A' (B) − real consumption of type 'B' (C).
                        // Present balance = {6} + present stored − present consumed; the total
                        // adds both. Example: 100 + 20 + 50 − 30 = 140, then 10 + 5 − 8 = 7, total
                        // 147.
                        sb.AppendLine(" SELECT distinct(A.FORGID),'{2}',{4},{5},ISNULL(B.FStoreAmount,0),ISNULL(C.FConsumeAmount,0),{5}+ISNULL(F.FPresentAmount,0)+ISNULL(B.FStoreAmount,0)-ISNULL(C.FConsumeAmount,0),GETDATE(),{6},ISNULL(B.FPRESENTSTOREAMOUNT,0),ISNULL(C.FPRESENTCONSUMEAMOUNT,0),{6}+ISNULL(B.FPRESENTSTOREAMOUNT,0)-ISNULL(C.FPRESENTCONSUMEAMOUNT,0),{5}+ISNULL(F.FPresentAmount,0)+ISNULL(B.FStoreAmount,0)-ISNULL(C.FConsumeAmount,0)+{6}+ISNULL(B.FPRESENTSTOREAMOUNT,0)-ISNULL(C.FPRESENTCONSUMEAMOUNT,0)");
                        sb.AppendLine(" FROM T_CRM_CARDJOURNALACCOUNT A");
                        sb.AppendLine(" LEFT JOIN (SELECT FORGID,SUM(FREALFILLINGAMOUNT) AS FStoreAmount,SUM(FPRESENTAMOUNT) AS FPRESENTSTOREAMOUNT");
                        sb.AppendLine("     FROM T_CRM_CARDJOURNALACCOUNT");
                        sb.AppendLine("     WHERE FDATE >= '{0}' AND FDATE < '{1}' AND FOPType='A'");
                        sb.AppendLine("     GROUP BY FORGID) B");
                        sb.AppendLine(" ON A.FORGID=B.FORGID");
                        //开卡充值
                        sb.AppendLine(" LEFT JOIN (SELECT FCREATEORGID,SUM(FPreAmt) AS FPresentAmount");
                        sb.AppendLine("     FROM T_CRM_GuestCard");
                        sb.AppendLine("     WHERE FActiveDate >= '{0}' AND FActiveDate < '{1}' AND FPreAmt >0");
                        sb.AppendLine("     GROUP BY FCREATEORGID) F");
                        sb.AppendLine(" ON A.FORGID=F.FCREATEORGID");
                        sb.AppendLine(" LEFT JOIN (SELECT FORGID,SUM(FRELCONSUMEAMOUNT) AS FConsumeAmount,SUM(FPRESENTCONSUMEAMOUNT) AS FPRESENTCONSUMEAMOUNT");
                        sb.AppendLine("     FROM T_CRM_CARDJOURNALACCOUNT WHERE FDATE >= '{0}' AND FDATE < '{1}' AND FOPType='B'");
                        sb.AppendLine("     GROUP BY FORGID) C");
                        sb.AppendLine(" ON A.FORGID=C.FORGID");
                        // The insert draws on the organization's own journal rows. If it has none,
                        // nothing is inserted and the result is ExcuteErr.
                        sb.AppendLine(" WHERE A.FORGID={3}");
                        // {2} is the stored carry date, {3} the organization, {4} the current
                        // user, and {5}/{6} the opening balances taken from the row's previous
                        // carry (0 for a first carry).
                        nInsertCout = DBServiceHelper.Execute(this.Context, string.Format(sb.ToString(),
                            (doc["LastCarryDate"] == null ? this.minDate : Convert.ToDateTime(doc["LastCarryDate"]).AddDays(1)).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture),
                            carryDate.AddDays(1).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture), carryDate.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture), doc["OrgID"].ToString(), this.Context.UserId, Convert.ToDecimal(doc["Balance"]), Convert.ToDecimal(doc["PresentBalance"])));
                        // 执行成功后刷新余额
                        if (nInsertCout > 0)
                        {
                            sb.Remove(0, sb.Length);
                            sb.AppendLine("SELECT TOP 1 FCARRYDATE,FBALANCE,FPRESENTBALANCE,FTOTALBALANCE FROM T_CRM_STORECONSCARRY WHERE FORGID='{0}' ORDER BY FCARRYDATE DESC");
                            // Reads back the row just inserted, so the grid shows the stored
                            // balances rather than locally computed ones.
                            DataTable dtBal = DBServiceHelper.ExecuteDataSet(this.Context, string.Format(sb.ToString(), doc["OrgID"].ToString())).Tables[0];
                            doc["LastCarryDate"] = Convert.ToDateTime(dtBal.Rows[0]["FCARRYDATE"]);
                            doc["Balance"] = Convert.ToDecimal(dtBal.Rows[0]["FBALANCE"]);
                            doc["PresentBalance"] = Convert.ToDecimal(dtBal.Rows[0]["FPRESENTBALANCE"]);
                            doc["TotalBalance"] = Convert.ToDecimal(dtBal.Rows[0]["FTOTALBALANCE"]);
                        }
                        ret.Add(FixOperateResult(doc, nInsertCout > 0 ? ErrType.None : ErrType.ExcuteErr, null));
                    }
                    else
                    {
                        // A carry date on or before the last carry is refused, so each carry date
                        // moves strictly forward.
                        if (Convert.ToDateTime(doc["LastCarryDate"]) >= carryDate)
                        {
                            ret.Add(FixOperateResult(doc, ErrType.Carried, null));
                            continue;
                        }
                        sb.Remove(0, sb.Length);
                        sb.AppendLine(" SELECT * FROM T_CRM_CARDJOURNALACCOUNT");
                        sb.AppendLine(" WHERE FDOCUMENTSTATUS<>'C'");
                        sb.AppendLine(" AND FORGID={2}");
                        sb.AppendLine(" AND FDATE >= '{0}' AND FDATE <'{1}'");
                        // The window starts the day after the last carry. For a last carry on day
                        // D and a carry date E it covers D+1 up to, but excluding, E+1.
                        dt = DBServiceHelper.ExecuteDataSet(this.Context, string.Format(sb.ToString(), Convert.ToDateTime(doc["LastCarryDate"]).AddDays(1).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture), carryDate.AddDays(1).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture), doc["OrgID"].ToString())).Tables[0];
                        if (dt.Rows.Count > 0)
                        {
                            ret.Add(FixOperateResult(doc, ErrType.UnAuditBill, dt));
                            continue;
                        }
                        sb.Remove(0, sb.Length);
                        sb.AppendLine(" INSERT INTO T_CRM_STORECONSCARRY([FORGID],[FCARRYDATE],[FCARRYUSERID],[FBeginBelance],[FStoreAmount],[FConsumeAmount],[FBALANCE],[FOPERATETIME],[FPRESENTBEGINBALANCE],[FPRESENTSTOREAMOUNT],[FPRESENTCONSUMEAMOUNT],[FPRESENTBALANCE],[FTOTALBALANCE])");
                        sb.AppendLine(" SELECT distinct(A.FORGID),'{2}',{4},{5},ISNULL(B.FStoreAmount,0),ISNULL(C.FConsumeAmount,0),{5}+ISNULL(F.FPresentAmount,0)+ISNULL(B.FStoreAmount,0)-ISNULL(C.FConsumeAmount,0),GETDATE(),{6},ISNULL(B.FPRESENTSTOREAMOUNT,0),ISNULL(C.FPRESENTCONSUMEAMOUNT,0),{6}+ISNULL(B.FPRESENTSTOREAMOUNT,0)-ISNULL(C.FPRESENTCONSUMEAMOUNT,0),{5}+ISNULL(F.FPresentAmount,0)+ISNULL(B.FStoreAmount,0)-ISNULL(C.FConsumeAmount,0)+{6}+ISNULL(B.FPRESENTSTOREAMOUNT,0)-ISNULL(C.FPRESENTCONSUMEAMOUNT,0)");
                        sb.AppendLine(" FROM T_CRM_CARDJOURNALACCOUNT A");
                        sb.AppendLine(" LEFT JOIN (SELECT FORGID,SUM(FREALFILLINGAMOUNT) AS FStoreAmount,SUM(FPRESENTAMOUNT) AS FPRESENTSTOREAMOUNT");
                        sb.AppendLine("     FROM T_CRM_CARDJOURNALACCOUNT");
                        sb.AppendLine("     WHERE FDATE >= '{0}' AND FDATE < '{1}' AND FOPType='A'");
                        sb.AppendLine("     GROUP BY FORGID) B");
                        sb.AppendLine(" ON A.FORGID=B.FORGID");
                        sb.AppendLine(" LEFT JOIN (SELECT FCREATEORGID,SUM(FPreAmt) AS FPresentAmount");
                        sb.AppendLine("     FROM T_CRM_GuestCard");
                        sb.AppendLine("     WHERE FActiveDate >= '{0}' AND FActiveDate < '{1}' AND FPreAmt >0");
                        sb.AppendLine("     GROUP BY FCREATEORGID) F");
                        sb.AppendLine(" ON A.FORGID=F.FCREATEORGID");
                        sb.AppendLine(" LEFT JOIN (SELECT FORGID,SUM(FRELCONSUMEAMOUNT) AS FConsumeAmount,SUM(FPRESENTCONSUMEAMOUNT) AS FPRESENTCONSUMEAMOUNT");
                        sb.AppendLine("     FROM T_CRM_CARDJOURNALACCOUNT WHERE FDATE >= '{0}' AND FDATE < '{1}' AND FOPType='B'");
                        sb.AppendLine("     GROUP BY FORGID) C");
                        sb.AppendLine(" ON A.FORGID=C.FORGID");
                        sb.AppendLine(" WHERE A.FORGID={3}");
                        // Same insert as a first carry. The only difference is that {0} is the day
                        // after the last carry instead of the 1970 bound.
                        nInsertCout = DBServiceHelper.Execute(this.Context, string.Format(sb.ToString(),
                            (doc["LastCarryDate"] == null ? this.minDate : Convert.ToDateTime(doc["LastCarryDate"]).AddDays(1)).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture),
                            carryDate.AddDays(1).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture), carryDate.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture), doc["OrgID"].ToString(), this.Context.UserId, Convert.ToDecimal(doc["Balance"]), Convert.ToDecimal(doc["PresentBalance"])));
                        // 执行成功后刷新余额
                        if (nInsertCout > 0)
                        {
                            sb.Remove(0, sb.Length);
                            sb.AppendLine("SELECT TOP 1 FCARRYDATE,FBALANCE,FPRESENTBALANCE,FTOTALBALANCE FROM T_CRM_STORECONSCARRY WHERE FORGID='{0}' ORDER BY FCARRYDATE DESC");
                            DataTable dtBal = DBServiceHelper.ExecuteDataSet(this.Context, string.Format(sb.ToString(), doc["OrgID"].ToString())).Tables[0];
                            doc["LastCarryDate"] = Convert.ToDateTime(dtBal.Rows[0]["FCARRYDATE"]);
                            doc["Balance"] = Convert.ToDecimal(dtBal.Rows[0]["FBALANCE"]);
                            doc["PresentBalance"] = Convert.ToDecimal(dtBal.Rows[0]["FPRESENTBALANCE"]);
                            doc["TotalBalance"] = Convert.ToDecimal(dtBal.Rows[0]["FTOTALBALANCE"]);
                        }
                        ret.Add(FixOperateResult(doc, nInsertCout > 0 ? ErrType.None : ErrType.ExcuteErr, null));
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Copies the organization and its current grid values into a result. OperateSuccess is
        /// true only for ErrType.None.
        /// </summary>
        private StoredConsCarryResult FixOperateResult(DynamicObject obj, ErrType errType, DataTable data)
        {
            StoredConsCarryResult decRet = new StoredConsCarryResult();
            decRet.OrgID = Convert.ToInt64(obj["OrgID"]);
            decRet.OrgNumber = obj["OrgNo"].ToString();
            decRet.OrgName = obj["OrgName"].ToString();
            decRet.OperateSuccess = errType == ErrType.None ? true : false;
            decRet.CarryBalance = obj["Balance"] == null ? 0 : Convert.ToDecimal(obj["Balance"]);
            decRet.PresentCarryBalance = obj["PresentBalance"] == null ? 0 : Convert.ToDecimal(obj["PresentBalance"]);
            decRet.TotalBalance = obj["TotalBalance"] == null ? 0 : Convert.ToDecimal(obj["TotalBalance"]);
            // A null or blank carry date is kept as null, which means the organization has never
            // been carried.
            if (obj["LastCarryDate"] == null || String.IsNullOrWhiteSpace(obj["LastCarryDate"].ToString()))
            {
                decRet.CarryDate = null;
            }
            else
            {
                decRet.CarryDate = Convert.ToDateTime(obj["LastCarryDate"]);
            }

            // Most failure types add one error. UnAuditBill adds one error per blocking journal
            // row, so data must be the table of those rows.
            List<OperateErrorInfo> lstErrInfo = new List<OperateErrorInfo>();
            OperateErrorInfo err = new OperateErrorInfo();
            switch (errType)
            {
                case ErrType.None:
                    break;
                case ErrType.ExcuteErr:
                    err.ErrMsg = "执行数据库操作时失败";
                    err.ErrType = (Int32)errType;
                    lstErrInfo.Add(err);
                    break;
                case ErrType.UnCarry:
                    err.ErrMsg = "从未做过结转";
                    err.ErrType = (Int32)errType;
                    lstErrInfo.Add(err);
                    break;
                case ErrType.Carried:
                    err.ErrMsg = "已经做过结转";
                    err.ErrType = (Int32)errType;
                    lstErrInfo.Add(err);
                    break;
                case ErrType.UnAuditBill:
                    // Each row becomes an error keyed by its FBILLNO, which the detail grid shows.
                    foreach (DataRow dr in data.Rows)
                    {
                        err = new OperateErrorInfo();
                        err.ErrMsg = "有未审核未作废的单据：" + dr["FBILLNO"];
                        err.ErrType = (Int32)errType;
                        err.ErrObjKeyField = "FBILLNO";
                        err.ErrObjKeyID = dr["FBILLNO"].ToString();
                        lstErrInfo.Add(err);
                    }
                    break;
                default:
                    break;
            }
            decRet.ErrInfo = lstErrInfo;
            return decRet;
        }

        /// <summary>
        /// An empty or null list gives a comparison with -1 instead of "in ()", which SQL would
        /// reject.
        /// </summary>
        private string GetInFilter(string key, List<Int64> valList)
        {
            if (valList != null && valList.Count >= 1)
            {
                return string.Format(" {0} in ({1})", key, string.Join(",", valList));
            }
            else
            {
                return string.Format(" {0} = -1 ", key);
            }
        }

        /// <summary>
        /// Inserts or replaces by OrgID. If opResults holds org 5 (failed) and ret holds org 5
        /// (succeeded) and org 7, the result is org 5 succeeded plus org 7 added.
        /// </summary>
        private void MergeOperateResult(List<StoredConsCarryResult> ret)
        {
            if (ret != null && ret.Count >= 1)
            {
                Boolean bFind = false;
                foreach (StoredConsCarryResult r in ret)
                {
                    bFind = false;
                    for (int i = 0; i < opResults.Count; i++)
                    {
                        if (opResults[i].OrgID == r.OrgID)
                        {
                            opResults[i] = r;
                            bFind = true;
                            break;
                        }
                    }
                    if (!bFind)
                    {
                        opResults.Add(r);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the mode before any data is loaded, because CreateNewData and AfterBindData
        /// already read isForwardCarry.
        /// </summary>
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            this.isForwardCarry = false;

            object param = this.View.OpenParameter.GetCustomParameter("Direct");
            if (param != null)
            {
                String tag = param.ToString();
                if (!String.IsNullOrWhiteSpace(tag))
                {
                    String forwardTitle = ResManager.LoadKDString("反结转", "004023030000238", SubSystemType.BOS);
                    String carryTitle = ResManager.LoadKDString("结转", "004023030000241", SubSystemType.BOS);
                    // Only "O" means reverse. Any other non-blank value means carry. A missing or
                    // blank value also leaves carry mode, but the title and button text stay as
                    // designed.
                    this.isForwardCarry = tag.Equals("O", StringComparison.OrdinalIgnoreCase);
                    this.View.SetInnerTitle(new LocaleValue(this.isForwardCarry ? forwardTitle : carryTitle, this.Context.UserLocale.LCID));

                    this.View.GetMainBarItem("tbAction").Text = this.isForwardCarry ? forwardTitle : carryTitle;
                }
            }

            // The error panel starts hidden, and double-click is enabled on the action grid.
            this.bShowErr = false;
            this.ShowErrGrid(this.bShowErr);
            this.View.GetControl<EntryGrid>(ActionEntityKey).SetFireDoubleClickEvent(true);
        }

        /// <summary>
        /// Rebuilds the detail grid for one result. An UnAuditBill type shows only the bill errors;
        /// any other type shows all the other errors.
        /// </summary>
        private void RefreshErrEntity(StoredConsCarryResult opResult, ErrType errType)
        {
            Entity errEntity = this.View.BusinessInfo.GetEntryEntity(ErrDetailEntityKey);

            DynamicObjectType dotMix = errEntity.DynamicObjectType;
            DynamicObjectCollection doc = this.Model.GetEntityDataObject(errEntity);
            doc.Clear();
            // Under these conditions the grid is left empty and redrawn, for example for an
            // organization that succeeded.
            if (errType == ErrType.None
                || opResult == null || opResult.ErrInfo == null || opResult.ErrInfo.Count < 1)
            {
                this.View.UpdateView(ErrDetailEntityKey);
                return;
            }

            IEnumerable<OperateErrorInfo> opErrList;
            if (errType == ErrType.UnAuditBill)
            {
                opErrList = opResult.ErrInfo.Where(p => p.ErrType == Convert.ToInt32(ErrType.UnAuditBill));
            }
            else
            {
                opErrList = opResult.ErrInfo.Where(p => p.ErrType != Convert.ToInt32(ErrType.UnAuditBill));
            }

            DynamicObject obj;
            foreach (OperateErrorInfo err in opErrList)
            {
                obj = new DynamicObject(dotMix);
                obj["ErrType"] = err.ErrType;
                obj["ErrObjType"] = err.ErrObjType;
                obj["ErrObjKeyField"] = err.ErrObjKeyField;
                obj["ErrObjKeyID"] = err.ErrObjKeyID;
                obj["ErrMsg"] = err.ErrMsg;
                doc.Add(obj);
            }
            this.View.UpdateView(ErrDetailEntityKey);
        }

        /// <summary>
        /// Writes the success flag and result text into each checked row that has a result, updates
        /// its carry date and balances, and writes one log entry per such row.
        /// </summary>
        private void RefreshCarrySuccessFlag()
        {
            DynamicObjectCollection entryDataObject = this.View.Model.DataObject["EntityAction"] as DynamicObjectCollection;
            DateTime carryDate = DateTime.MinValue;
            var date = Model.GetValue("FCARRYDATE");
            if (date != null)
            {
                // In carry mode the form's carry date becomes the row's new last carry date.
                carryDate = DateTime.Parse(date.ToString());
            }

            DataTable balCarry = null;
            if (this.isForwardCarry)
            {
                // In reverse mode the newest remaining carry rows are queried again, because the
                // grid cannot know which row is now the latest.
                balCarry = GetBalanceCarryData(orgIdList);
            }

            StoredConsCarryResult soldRet;
            for (Int32 i = 0; i < entryDataObject.Count; i++)
            {
                if (Convert.ToBoolean(entryDataObject[i]["Check"]) == true)
                {
                    // SingleOrDefault relies on MergeOperateResult keeping one entry per OrgID.
                    soldRet = this.opResults.SingleOrDefault(p => p.OrgID == Convert.ToInt64(entryDataObject[i]["OrgID"]));
                    if (soldRet != null)
                    {
                        Model.SetValue("FResult", soldRet.OperateSuccess ? ResManager.LoadKDString("成功", "004023030000250", SubSystemType.BOS) : ResManager.LoadKDString("失败", "004023030000253", SubSystemType.BOS), i);
                        Model.SetValue("FRetFlag", soldRet.OperateSuccess, i);
                        if (soldRet.OperateSuccess)
                        {
                            if (isForwardCarry)
                            {
                                // DataTable.Select filters the queried rows in memory on the
                                // organization id.
                                DataRow[] drs = balCarry.Select(string.Format("FORGID={0}", soldRet.OrgID));
                                if (drs.Count() > 0)
                                {
                                    Model.SetValue("FLastCarryDate", drs[0]["FCARRYDATE"], i);
                                    Model.SetValue("FBalance", drs[0]["FBALANCE"], i);
                                    Model.SetValue("FPRESENTBALANCE", drs[0]["FPRESENTBALANCE"], i);
                                    Model.SetValue("FTOTALBALANCE", drs[0]["FTOTALBALANCE"], i);
                                }
                                else
                                {
                                    // No carry row is left for this organization, so the row
                                    // returns to the never-carried state and is unchecked, which
                                    // keeps it out of the next reverse.
                                    Model.SetValue("FLastCarryDate", null, i);
                                    Model.SetValue("FBalance", 0, i);
                                    Model.SetValue("FPRESENTBALANCE", 0, i);
                                    Model.SetValue("FTOTALBALANCE", 0, i);
                                    Model.SetValue("FCheck", false, i);
                                }
                            }
                            else
                            {
                                Model.SetValue("FLastCarryDate", carryDate, i);
                                Model.SetValue("FBalance", soldRet.CarryBalance, i);
                                Model.SetValue("FPRESENTBALANCE", soldRet.PresentCarryBalance, i);
                                Model.SetValue("FTOTALBALANCE", soldRet.TotalBalance, i);
                            }
                        }
                        // The view is redrawn after each processed row, before that row's log
                        // entry is written.
                        this.View.UpdateView();

                        // 记录日志
                        LogObject logObj = new LogObject();
                        logObj.ObjectTypeId = this.View.BusinessInfo.GetForm().Id;
                        logObj.Description = string.Format(ResManager.LoadKDString("组织{0}{1}{2}{3}", "004023030000256", SubSystemType.BOS),
                                                                soldRet.OrgNumber,
                                                                soldRet.OrgName,
                                                                this.isForwardCarry ? ResManager.LoadKDString("反结转", "004023030000238", SubSystemType.BOS) : ResManager.LoadKDString("结转", "004023030000241", SubSystemType.BOS),
                                                                soldRet.OperateSuccess ? ResManager.LoadKDString("成功", "004023030000250", SubSystemType.BOS) : ResManager.LoadKDString("失败", "004023030000253", SubSystemType.BOS));
                        logObj.Environment = OperatingEnvironment.Server;
                        logObj.OperateName = this.isForwardCarry ? ResManager.LoadKDString("反结转", "004023030000238", SubSystemType.BOS) : ResManager.LoadKDString("结转", "004023030000241", SubSystemType.BOS);
                        logObj.SubSystemId = "4a323a2291194326b8434f2a5f7036e4";
                        this.Model.WriteLog(logObj);
                    }
                }
            }
        }

        /// <summary>
        /// Hides the second panel of the split container when isVisible is false, and records the
        /// state for the toolbar toggle.
        /// </summary>
        private void ShowErrGrid(Boolean isVisible)
        {
            this.View.GetControl<SplitContainer>("FSplitContainer").HideSecondPanel(!isVisible);
            this.bShowErr = isVisible;
        }

        /// <summary>
        /// Shows the errors of the organization on the current action row, filtered by the current
        /// error-type row. With no results it only shows the empty panel.
        /// </summary>
        private void ShowErrInfo()
        {
            if (opResults == null || opResults.Count < 1)
            {
                ShowErrGrid(true);
                return;
            }
            var curColIndex = this.Model.GetEntryCurrentRowIndex(ActionEntityKey);
            var curOrgId = Convert.ToInt64(this.Model.GetValue("FORGID", curColIndex));
            StoredConsCarryResult opResult = opResults.SingleOrDefault(p => p.OrgID == curOrgId);

            curColIndex = this.Model.GetEntryCurrentRowIndex(ErrTypeEntityKey);
            ErrType errType = ErrType.None;
            object oErrTye = this.Model.GetValue("FErrorType", curColIndex);
            if (oErrTye != null && !String.IsNullOrWhiteSpace(oErrTye.ToString()))
            {
                // Enum.TryParse accepts the name or the number. If parsing fails, errType becomes
                // the enum's default value 0, not None.
                Enum.TryParse(oErrTye.ToString(), out errType);
            }
            RefreshErrEntity(opResult, errType);
            ShowHideErrTabDetail(opResult, errType);

            ShowErrGrid(true);
        }

        /// <summary>
        /// Fills the error-type grid for the organization on the current action row: UnAuditBill
        /// when any error is a blocking bill, otherwise one general execution error. It then
        /// selects that row and fills the details.
        /// </summary>
        private void ShowErrTypeInfo()
        {
            Entity errEntity = this.View.BusinessInfo.GetEntryEntity(ErrTypeEntityKey);

            DynamicObjectType dotMix = errEntity.DynamicObjectType;
            DynamicObjectCollection doc = this.Model.GetEntityDataObject(errEntity);
            doc.Clear();
            if (opResults == null || opResults.Count < 1)
            {
                ClearEntity(ErrDetailEntityKey);   // 清空错误明细
                ShowHideErrTabDetail(null, ErrType.None);
                this.View.UpdateView(ErrTypeEntityKey);
                ShowErrGrid(true);
                return;
            }

            var curColIndex = this.Model.GetEntryCurrentRowIndex(ActionEntityKey);
            var curOrgId = Convert.ToInt64(this.Model.GetValue("FORGId", curColIndex));
            StoredConsCarryResult opResult = opResults.SingleOrDefault(p => p.OrgID == curOrgId);
            // A missing or successful result clears both grids but still shows the panel.
            if (opResult == null || opResult.OperateSuccess)
            {
                ClearEntity(ErrDetailEntityKey);   // 清空错误明细
                ShowHideErrTabDetail(null, ErrType.None);
                this.View.UpdateView(ErrTypeEntityKey);
                ShowErrGrid(true);
                return;
            }

            DynamicObject obj;
            if (opResult.ErrInfo != null && opResult.ErrInfo.Exists(p => p.ErrType == Convert.ToInt32(ErrType.UnAuditBill)))
            {
                obj = new DynamicObject(dotMix);
                obj["ErrorType"] = ErrType.UnAuditBill;
                obj["ErrTypeName"] = String.Format(ResManager.LoadKDString("当前组织存在未审核未作废的储值或消费单", "004023030002143", SubSystemType.BOS));
                doc.Add(obj);
            }
            else
            {
                obj = new DynamicObject(dotMix);
                obj["ErrorType"] = ErrType.ExcuteErr;
                obj["ErrTypeName"] = String.Format(ResManager.LoadKDString("执行错误", "004023030002143", SubSystemType.BOS));
                doc.Add(obj);
            }
            this.View.UpdateView(ErrTypeEntityKey);
            // Focuses row 0 so ShowErrInfo reads the error type that was just added.
            this.View.SetEntityFocusRow(ErrTypeEntityKey, 0);
            this.ShowErrInfo();
        }

        /// <summary>
        /// After the first action click, a click on the action grid rebuilds both error grids, and
        /// a click on the error-type grid rebuilds only the details.
        /// </summary>
        public override void EntityRowClick(EntityRowClickEventArgs e)
        {
            if (this.isClicked)
            {
                if (e.Key.Equals(ActionEntityKey, StringComparison.OrdinalIgnoreCase))
                {
                    this.ShowErrTypeInfo();
                }
                else if (e.Key.Equals(ErrTypeEntityKey, StringComparison.OrdinalIgnoreCase))
                {
                    this.ShowErrInfo();
                }
            }
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            // The org range value arrives as an array of id strings. It replaces orgIdList, and
            // the action grid is reloaded from the database.
            if (e.Field.Key == "FOrgRange" && e.NewValue != null)
            {
                List<long> curOrgIdList = new List<long>();
                foreach (string id in (string[])e.NewValue)
                {
                    curOrgIdList.Add(Convert.ToInt64(id));
                }
                orgIdList = curOrgIdList;
                LoadEntityActionData();
            }

            // The base handler runs after the grid has been reloaded.
            base.DataChanged(e);
        }

        /// <summary>
        /// Reloads the action grid for orgIdList with the same mapping as CreateNewData. An empty
        /// list leaves the grid unchanged, and opResults is not cleared.
        /// </summary>
        private void LoadEntityActionData()
        {
            if (orgIdList == null || orgIdList.Count < 1)
            {
                return;
            }

            DynamicObjectCollection entryDataObject = View.Model.DataObject["EntityAction"] as DynamicObjectCollection;
            // Cleared first so organizations no longer in the range disappear from the grid.
            entryDataObject.Clear();    // 先清空

            Entity entryAction = View.BusinessInfo.Entrys[1];
            DynamicObjectType dotMix = entryAction.DynamicObjectType;

            DataTable dt = GetBalanceCarryData(orgIdList);
            int seq = 0;
            DynamicObject obj;
            foreach (DataRow item in dt.Rows)
            {
                obj = new DynamicObject(dotMix);
                obj["Check"] = true;
                obj["OrgNo"] = item["FORGNO"].ToString();
                obj["OrgName"] = item["FORGNAME"].ToString();
                obj["OrgID"] = item["FORGID"].ToString();
                if (item["FCARRYDATE"] == null || String.IsNullOrEmpty(item["FCARRYDATE"].ToString()))
                {
                    obj["LastCarryDate"] = null;
                }
                else
                {
                    obj["LastCarryDate"] = Convert.ToDateTime(item["FCARRYDATE"]);
                }
                obj["Balance"] = item["FBALANCE"] == null || String.IsNullOrEmpty(item["FBALANCE"].ToString()) ? "" : item["FBALANCE"].ToString();
                obj["PRESENTBALANCE"] = item["FPRESENTBALANCE"] == null || String.IsNullOrEmpty(item["FPRESENTBALANCE"].ToString()) ? "" : item["FPRESENTBALANCE"].ToString();
                obj["TOTALBALANCE"] = item["FTOTALBALANCE"] == null || String.IsNullOrEmpty(item["FTOTALBALANCE"].ToString()) ? "" : item["FTOTALBALANCE"].ToString();
                obj["Result"] = "";
                obj["RetFlag"] = false;
                obj["Seq"] = seq++;

                entryDataObject.Add(obj);
            }
            this.View.UpdateView();
        }

        /// <summary>
        /// Makes the error-detail grid visible and redraws the tab that holds it.
        /// </summary>
        private void ShowHideErrTabDetail(StoredConsCarryResult opResult, ErrType errType)
        {
            this.View.GetControl<EntryGrid>(ErrDetailEntityKey).Visible = true;
            this.View.UpdateView("FTabErrDetail");
        }
        #endregion
    }
}
