/*
 * Lets a user either carry forward or reverse the latest carry of the balance of each audited,
 * non-forbidden agreement in the organizations the user may access, inside a Kingdee dynamic form.
 * OnInitialize picks the mode from the "Direct" open parameter. CreateNewData, or a change of the
 * organization range, fills the action grid from GetBalanceCarryData. The execute button runs
 * DoAction, which takes the checked rows, locks each agreement number through network control,
 * then inserts into or deletes from T_CRM_AGREEMENTCARRY one agreement at a time and turns each
 * outcome into a CarryOperateResult. Results are merged by agreement id into opResults and copied
 * back to the grid with one audit log entry per row; the error type and error detail grids then
 * read them as the user selects rows.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Log;
using Kingdee.BOS.Core.NetworkCtrl;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.CRM.ServiceHelper;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm;
using System.Text;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// Shared state across events: orgIdList holds the organization ids the grid was loaded for,
    /// and opResults keeps at most one result per agreement id across all runs. isbBusiness blocks
    /// a second run while one is in progress, isClicked stays false until the execute button is
    /// first pressed, and bShowErr mirrors whether the error panel is shown. When isForwardCarry is
    /// true the form deletes each agreement's latest carry row; when false it inserts a new one.
    /// </summary>
    public class DE_CRM_AgreeBalanceCarry : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// 错误类型
        /// </summary>
        protected enum ErrType
        {
            /// <summary>
            /// None marks a successful operation. The other members are stored as ints in
            /// OperateErrorInfo.ErrType and as values in the error type grid, where ShowErrInfo
            /// parses them back. Only UnCarry, ExcuteErr, Carried and UnAuditBill are ever produced
            /// by this form.
            /// </summary>
            None = -1
            ,NoOrg = 1
            ,StartDateErr = 2
            ,CarryDateErr = 3
            ,NoInit = 4
            ,FinCarryDate = 5
            ,Minus = 1 * 1000
            ,OrgStatusErr = 99
            ,UnCarry = 10
            ,ExcuteErr = 11
            ,Carried = 20
            ,UnAuditBill = 100
            ,UnAuditStkCountBill = 500
        }

        #region 变量
        /// <summary>
        /// 操作明细错误消息
        /// </summary>
        private const string ActionEntityKey = "FEntityAction";
        /// <summary>
        /// 错误信息错误消息
        /// </summary>
        private const string ErrDetailEntityKey = "FEntityErrInfo";
        /// <summary>
        /// 失败信息错误消息
        /// </summary>
        private const string ErrTypeEntityKey = "FEntityErrType";
        /// <summary>
        /// 是否显示错误消息
        /// </summary>
        private bool bShowErr = false;
        /// <summary>
        /// 忽略的检查
        /// </summary>
        private Dictionary<string, bool> ignoreCheckInfo = new Dictionary<string, bool>();
        /// <summary>
        /// 业务执行状态
        /// </summary>
        private bool isbBusiness = false;
        /// <summary>
        /// 用户进行了操作
        /// </summary>
        private bool isClicked = false;
        /// <summary>
        /// 是否反结转
        /// </summary>
        private bool isForwardCarry = false;
        /// <summary>
        /// 核算组织ID列表
        /// </summary>
        private List<long> orgIdList = null;
        /// <summary>
        /// 操作返回值清单
        /// </summary>
        private List<CarryOperateResult> opResults = new List<CarryOperateResult>();

        /// <summary>
        /// 最小日期
        /// </summary>
        private DateTime minDate = DateTime.MinValue.AddYears(1969);
        #endregion

        #region 过顾窗体事件
        /// <summary>
        /// 绑定数据后
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // The carry date is only read when inserting, so its field is hidden in the deleting
            // mode.
            View.GetControl("FCARRYDATE").Visible = !isForwardCarry;
            ShowHideErrTabDetail(null, ErrType.None); //错误信息Tab不可见
        }
        /// <summary>
        /// 工具条按钮事件
        /// </summary>
        public override void BarItemClick(BarItemClickEventArgs e)
        {

            // tbErrDetail toggles the error panel based on bShowErr. Opening it goes through
            // ShowErrTypeInfo, which rebuilds both error grids before it shows the panel.
            switch (e.BarItemKey)
            {
                case "tbAction":
                    //按钮：执行
                    DoAction();
                    // Set only after the first run, so EntityRowClick ignores row clicks until
                    // there are results to show.
                    isClicked = true;
                    break;
                case "tbErrDetail":
                    if (!bShowErr)
                    {
                        ShowErrTypeInfo();
                    }
                    else
                    {
                        ShowErrGrid(false);
                    }
                    break;
                case "tbExit":
                    //按钮：退出
                    View.Close();
                    break;
            }
        }
        /// <summary>
        /// 同时多个操作时，操作前启用网控
        /// </summary>
        /// <param name="agreeNos">协议编码</param>
        /// <returns></returns>
        private List<NetworkCtrlResult> BatchStartNetCtl(List<string> agreeNos)
        {
            // A null list yields null, which DoAgreeBalanceCarry treats the same as a failed lock.
            if (agreeNos == null)
            {
                return null;
            }

            NetworkCtrlObject ncObj = null;
            List<NetworkCtrlResult> result = null;

            // Each agreement number gets its own network control object, named from the plugin
            // type name plus the number and made mutually exclusive with itself. Two sessions
            // working on the same agreement therefore collide, while different agreements do not.
            for (int i = 0; i < agreeNos.Count; i++)
            {
                // 第一步，构建网控信息（同步一次即可，由解决方案调用）
                ncObj = NetworkCtrlServiceHelper.AddNetCtrlObj(this.Context, new LocaleValue(GetType().Name, 2052), 
                                                                this.GetType().Name, this.GetType().Name + agreeNos[i]
                                                                    , NetworkCtrlType.BusinessObjOperateMutex, null, " ", true, true);
                // 第二步，配置网控互斥项 - 编辑
                NetworkCtrlServiceHelper.AddMutexNetCtrlObj(Context, ncObj.Id, ncObj.Id);

                NetWorkRunTimeParam netRuntime = new NetWorkRunTimeParam();
                NetworkCtrlResult startRes = NetworkCtrlServiceHelper.BeginNetCtrl(Context, ncObj, netRuntime);
                if (startRes.StartSuccess)
                {
                    if (result == null)
                    {
                        result = new List<NetworkCtrlResult>();
                    }
                    result.Add(startRes);
                }
                else
                {
                    // On the first failure a message names the agreement, and the method returns
                    // only the controls already started, or null if the first one failed. The
                    // caller detects this by comparing counts.
                    View.ShowErrMessage(string.Format(ResManager.LoadKDString("网络冲突：协议编码[{0}]正处于结转或反结转，不允许操作！", "004023030002149", SubSystemType.CRM), agreeNos[i]), "", MessageBoxType.Notice);

                    return result;
                }
            }

            return result;
        }
        /// <summary>
        /// 清除分录
        /// </summary>
        /// <param name="entityKey">分录标识</param>
        private void ClearEntity(string entityKey)
        {
            // Empties the entity's data collection and redraws its grid; used to blank the error
            // detail grid.
            Entity entity = View.BusinessInfo.GetEntryEntity(entityKey);
            DynamicObjectType dt = entity.DynamicObjectType;
            DynamicObjectCollection entityDataObject = Model.GetEntityDataObject(entity);

            entityDataObject.Clear();
            View.UpdateView(entityKey);
        }
        /// <summary>
        /// 创建对象
        /// </summary>
        public override void CreateNewData(BizDataEventArgs e)
        {
            // 第一步，创建主组织对象
            DynamicObjectType dyObjType = this.Model.BillBusinessInfo.GetDynamicObjectType();
            DynamicObject dyObj = new DynamicObject(dyObjType);

            // The carry date defaults to today's date without a time part.
            dyObj["CarryDate"] = DateTime.Now.Date;

            //子单据体
            //first get out entity, because we need it create children object.
            Entity subEntity = this.View.BusinessInfo.Entrys[1];

            // second get out entity object type
            DynamicObjectType subType = subEntity.DynamicObjectType;

            //fianlly , create dynamic object according its object type 
            var eutArray = subEntity.DynamicProperty.GetValue<DynamicObjectCollection>(dyObj); //对象

            // 第三步，查询数据库，构造单据体的数据

            BusinessObject businessObject = new BusinessObject()
            {
                Id = "DE_CRM_AgreementBalanceCarry",
                PermissionControl = 1,
                SubSystemId = "e9fe6bd9e8be40279b4dbfd8f9d2b2b6"
            };

            // The permitted organizations are fetched only when no list is held yet; afterwards
            // DataChanged on FOrgRange replaces the list. The permission item id passed depends on
            // the mode.
            if (this.orgIdList == null)
            {
                this.orgIdList = PermissionServiceHelper.GetPermissionOrg(base.Context, businessObject, 
                    isForwardCarry ? "55e56c3764b93a" : "49d9251468c44c7d828ab813aeb722ca");
            }

            // With no permitted organization, or no matching agreement below, the form opens with
            // an empty action grid.
            if (this.orgIdList == null || this.orgIdList.Count < 1)
            {
                e.BizDataObject = dyObj;
                return;
            }

            DataTable dt = this.GetBalanceCarryData(this.orgIdList);

            int i = 0;

            if (dt == null || dt.Rows.Count <= 0)
            {
                e.BizDataObject = dyObj;
                return;
            }

            DynamicObject dyChildObj;
            foreach (DataRow dr in dt.Rows)
            {
                dyChildObj = new DynamicObject(subType);   //创建 expdEntity 的子单据体
                // Every loaded agreement starts checked, so executing without changes processes
                // all of them.
                dyChildObj["Check"] = true;
                dyChildObj["OrgNo"] = dr["FORGNO"].ToString();
                dyChildObj["OrgName"] = dr["FORGNAME"].ToString();
                dyChildObj["OrgID"] = dr["FORGID"].ToString();
                dyChildObj["AgreeId"] = dr["FAGREEID"].ToString();
                dyChildObj["AgreeNo"] = dr["FAGREENO"].ToString();
                dyChildObj["AgreeName"] = dr["FAGREENAME"].ToString();
                // A never-carried agreement comes back from the LEFT JOIN with DBNull in
                // FCARRYDATE. Its ToString is empty, so LastCarryDate stays null, which
                // ProcessAgreeBalanceCarry reads as "never carried".
                if (dr["FCARRYDATE"] == null || string.IsNullOrEmpty(dr["FCARRYDATE"].ToString()))
                {
                    dyChildObj["LastCarryDate"] = null;
                }
                else
                {
                    dyChildObj["LastCarryDate"] = Convert.ToDateTime(dr["FCARRYDATE"]);
                }

                // The query wraps FBALANCE in ISNULL(...,0), so a never-carried agreement shows a
                // balance of 0 rather than an empty string.
                dyChildObj["Balance"] = dr["FBALANCE"] != null && !string.IsNullOrEmpty(dr["FBALANCE"].ToString()) ? dr["FBALANCE"].ToString() : "";

                dyChildObj["Result"] = "";
                dyChildObj["RetFlag"] = false;
                // Seq runs from 0 in query order, which is organization number and then agreement
                // id.
                dyChildObj["Seq"] = i++;

                eutArray.Add(dyChildObj);
            }

            e.BizDataObject = dyObj;
        }
        /// <summary>
        /// 取单据执行的数据
        /// </summary>
        /// <param name="orgIdList"></param>
        /// <returns></returns>
        private DataTable GetBalanceCarryData(List<long> orgIdList)
        {
            StringBuilder sbSql = new StringBuilder();

            // Returns one row per agreement. The derived table E joins each agreement to its carry
            // row with the greatest FCARRYDATE, that is, its latest carry, so the row has no date
            // and a 0 balance when none exists. {0} is the user's locale id for both name tables,
            // and {1} is the organization filter from GetInFilter.
            sbSql.AppendLine(" SELECT C.FORGID,C.FNUMBER FORGNO,D.FNAME FORGNAME,A.FID FAGREEID,A.FNUMBER FAGREENO,B.FNAME FAGREENAME,E.FCARRYDATE,ISNULL(E.FBALANCE,0) FBALANCE");
            sbSql.AppendLine(" FROM T_CRM_AGREEMANAGE A");
            sbSql.AppendLine(" INNER JOIN T_CRM_AGREEMANAGE_L B ON A.FID=B.FID AND B.FLOCALEID={0}");
            sbSql.AppendLine(" INNER JOIN T_ORG_ORGANIZATIONS C ON A.FUSEORGID=C.FORGID");
            sbSql.AppendLine(" INNER JOIN T_ORG_ORGANIZATIONS_L D ON A.FUSEORGID=D.FORGID AND D.FLOCALEID={0}");
            sbSql.AppendLine(" LEFT JOIN (SELECT T.FAGREEMENTID,T.FCARRYDATE,T.FBALANCE");
            sbSql.AppendLine("     FROM T_CRM_AGREEMENTCARRY T");
            sbSql.AppendLine("     INNER JOIN (SELECT FAGREEMENTID,MAX(FCARRYDATE) FCARRYDATE");
            sbSql.AppendLine("         FROM T_CRM_AGREEMENTCARRY");
            sbSql.AppendLine("         GROUP BY FAGREEMENTID) M");
            sbSql.AppendLine("     ON T.FAGREEMENTID=M.FAGREEMENTID AND T.FCARRYDATE=M.FCARRYDATE");
            sbSql.AppendLine(" ) E ON A.FID=E.FAGREEMENTID");
            // Only audited ('C') and non-forbidden ('A') agreements are listed.
            // RefreshCarrySuccessFlag depends on this when an agreement drops out after a reverse.
            sbSql.AppendLine(" WHERE A.FDOCUMENTSTATUS = 'C' AND A.FFORBIDSTATUS = 'A'");
            sbSql.AppendLine(" AND {1}");
            sbSql.AppendLine(" ORDER BY C.FNUMBER,A.FID");

            return DBServiceHelper.ExecuteDataSet(Context
                , string.Format(sbSql.ToString()
                , Context.UserLocale.LCID
                , GetInFilter(" C.FORGID", orgIdList))).Tables[0];
        }
        /// <summary>
        /// 业务执行
        /// </summary>
        private void DoAction()
        {
            List<string> agreeNos = new List<string>();
            List<DynamicObject> doList = new List<DynamicObject>();

            DynamicObjectCollection entryDataObject = View.Model.DataObject["EntityAction"] as DynamicObjectCollection;

            // The loop bound comes from the model's row count while rows are read from the
            // EntityAction collection, so both must describe the same entity.
            for (int i = 0; i < Model.GetEntryRowCount(ActionEntityKey); i++)
            {
                if (Convert.ToBoolean(entryDataObject[i]["Check"]))
                {
                    agreeNos.Add(entryDataObject[i]["AgreeNo"].ToString());
                    doList.Add(entryDataObject[i]);

                    // The result text of each selected row is blanked before the run, so an
                    // earlier run's text does not linger if this run stops early.
                    Model.SetValue("FResult", "", i);
                }
            }

            List<CarryOperateResult> retList = DoAgreeBalanceCarry(agreeNos, doList);

            // retList is null when validation, locking or processing stopped the run.
            // MergeOperateResult then ignores it and grid flags are not refreshed, but
            // ShowErrTypeInfo still shows whatever earlier results opResults holds.
            this.MergeOperateResult(retList);
            if (retList != null)
            {
                this.RefreshCarrySuccessFlag();
            }

            this.ShowErrTypeInfo();
        }
        /// <summary>
        /// 协议余额结转
        /// </summary>
        /// <param name="agreeNos"></param>
        /// <param name="doList"></param>
        /// <returns></returns>
        private List<CarryOperateResult> DoAgreeBalanceCarry(List<string> agreeNos, List<DynamicObject> doList)
        {
            // Checks run in order: something selected, then a carry date in inserting mode, then
            // no run already in progress. Each failure shows a message and returns null before any
            // lock is taken.
            if (doList.Count < 1)
            {
                View.ShowMessage(ResManager.LoadKDString("请先选择未成功处理过的协议", "004023030000247", SubSystemType.CRM));
                return null;
            }

            DateTime carryDate = DateTime.MinValue;
            object obj = Model.GetValue("FCARRYDATE");  //结转日期
            if (obj != null)
            {
                carryDate = DateTime.Parse(obj.ToString());
            }

            // The deleting mode needs no date, because it removes the row matching each
            // agreement's own last carry date.
            if (carryDate == DateTime.MinValue && !this.isForwardCarry)
            {
                View.ShowMessage(ResManager.LoadKDString("请先录入结转日期", "004023030000244", SubSystemType.CRM));
                return null;
            }

            // Guards against re-entry while a run is in progress; the flag is cleared again before
            // the method returns.
            if (this.isbBusiness)
            {
                View.ShowMessage(ResManager.LoadKDString("上次提交未执行完毕，请稍后再试", "004023030002134", SubSystemType.CRM));
                return null;
            }
            isbBusiness = true;

            List<CarryOperateResult> ret = null;

            List<NetworkCtrlResult> startNcList = BatchStartNetCtl(agreeNos);
            // Processing runs only if every selected agreement was locked. If any lock failed, the
            // count differs and nothing is changed for any agreement.
            if (startNcList != null && startNcList.Count == agreeNos.Count)
            {
                try
                {
                    // An exception here is caught and shown as a message, leaving ret null.
                    // Agreements processed before the exception keep their database changes,
                    // because each statement runs on its own.
                    ret = this.ProcessAgreeBalanceCarry(doList, carryDate);

                    View.ShowMessage(String.Format(ResManager.LoadKDString("执行{0}完成", "004023030002137", SubSystemType.CRM)
                        , (isForwardCarry 
                            ? ResManager.LoadKDString("反结转", "004023030000238", SubSystemType.CRM) 
                            : ResManager.LoadKDString("结转", "004023030000241", SubSystemType.CRM))));
                }
                catch(Exception ex)
                {
                    View.ShowErrMessage(ex.Message, String.Format(ResManager.LoadKDString("执行{0}失败", "004023030002137", SubSystemType.CRM)
                        , (isForwardCarry 
                            ? ResManager.LoadKDString("反结转", "004023030000238", SubSystemType.CRM) 
                            : ResManager.LoadKDString("结转", "004023030000241", SubSystemType.CRM))));
                }
                
            }

            // 第五步，处理完成，提交网控
            NetworkCtrlServiceHelper.BatchCommitNetCtrl(Context, startNcList);

            // 最后，编辑执行状态
            isbBusiness = false; // 外部处理完毕
            // By this point the started controls have been committed and isbBusiness cleared, even
            // when processing was skipped or threw.
            return ret; // 返回处理后的单据体信息
        }
        /// <summary>
        /// 协议余额结转处理
        /// </summary>
        /// <param name="doList"></param>
        /// <param name="carryDate"></param>
        /// <returns></returns>
        private List<CarryOperateResult> ProcessAgreeBalanceCarry(List<DynamicObject> doList, DateTime carryDate)
        {
            // Handles the rows one at a time and returns one result per row, in doList order.
            // sbSql is emptied and reused for every statement.
            List<CarryOperateResult> ret = new List<CarryOperateResult>();
            StringBuilder sbSql = new StringBuilder();
            int ret1 = 0;
            if (this.isForwardCarry)
            {
                foreach (var item in doList)
                {
                    // Reversing a row with no last carry date, or one equal to the minDate
                    // sentinel (the start of year 1970), is reported as UnCarry without touching
                    // the database.
                    if (item["LastCarryDate"] == null || Convert.ToDateTime(item["LastCarryDate"]) == minDate)
                    {
                        ret.Add(FixOperateResult(item, ErrType.UnCarry, null));
                        continue;
                    }

                    sbSql.Remove(0, sbSql.Length);
                    sbSql.AppendLine(" DELETE FROM T_CRM_AGREEMENTCARRY");
                    sbSql.AppendLine(" WHERE FAGREEMENTID={0}");
                    sbSql.AppendLine(" AND FCARRYDATE='{1}'");

                    // Deletes the carry row whose date equals the row's LastCarryDate. The date is
                    // written as an invariant-culture yyyy-MM-ddTHH:mm:ss literal, so it does not
                    // depend on the user's culture. ret1 is the affected row count, and 0 turns
                    // into ExcuteErr.
                    ret1 = DBServiceHelper.Execute(Context
                        , string.Format(sbSql.ToString(), Convert.ToInt64(item["AgreeId"]), Convert.ToDateTime(item["LastCarryDate"]).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture)));

                    if (ret1 > 0)
                    {
                        //上一次的结转日期和余额
                        sbSql.Remove(0, sbSql.Length);
                        // After the delete, the agreement's new latest carry row, if any, becomes
                        // the row's date and balance. If no row remains, the item keeps the
                        // deleted values; RefreshCarrySuccessFlag later re-reads the database for
                        // the grid in this mode.
                        sbSql.AppendLine("SELECT TOP 1 FCARRYDATE,FBALANCE FROM T_CRM_AGREEMENTCARRY WHERE FAGREEMENTID='{0}' ORDER BY FCARRYDATE DESC");
                        DataTable dt = DBServiceHelper.ExecuteDataSet(Context, string.Format(sbSql.ToString(), Convert.ToInt64(item["AgreeId"])))
                            .Tables[0];
                        if (dt.Rows.Count > 0)
                        {
                            item["LastCarryDate"] = Convert.ToDateTime(dt.Rows[0]["FCARRYDATE"]);
                            item["Balance"] = Convert.ToDecimal(dt.Rows[0]["FBALANCE"]);
                        }
                    }
                    //父对象赋值
                    ret.Add(FixOperateResult(item, ret1 > 0 ? ErrType.None : ErrType.ExcuteErr, null));
                }
            }
            else
            {
                foreach (var item in doList)
                {
                    //检查上一次结转日期是否已经大于本次结转日期
                    if (item["LastCarryDate"] != null && Convert.ToDateTime(item["LastCarryDate"]) >= carryDate)
                    {
                        ret.Add(FixOperateResult(item, ErrType.Carried, null));
                        continue;
                    }

                    //未审核的挂账单
                    sbSql.Remove(0, sbSql.Length);
                    sbSql.AppendLine(" SELECT * FROM T_CRM_CREDITBILL");
                    sbSql.AppendLine(" WHERE FDOCUMENTSTATUS<>'C' AND FCLOSESTATUS='A'");
                    sbSql.AppendLine(" AND FAGREEMENTID={2}");
                    // The window starts the day after the last carry (or at minDate if never
                    // carried) and ends just before the day after the carry date, so bills dated
                    // on the carry date are included. Example: last carry on day 10 and carry date
                    // on day 20 give FDATE >= day 11 and < day 21, that is, days 11 through 20.
                    // Any unaudited, open credit bill in it blocks the carry.
                    sbSql.AppendLine(" AND FDATE >= '{0}' AND FDATE <'{1}'");

                    DataTable dt = DBServiceHelper.ExecuteDataSet(Context, string.Format(sbSql.ToString()
                        , (item["LastCarryDate"] == null ? this.minDate : Convert.ToDateTime(item["LastCarryDate"]).AddDays(1)).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture)
                        , carryDate.AddDays(1).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture)
                        , Convert.ToInt64(item["AgreeId"]))).Tables[0];

                    // The rows found are passed on so FixOperateResult can list each blocking bill
                    // number.
                    if (dt.Rows.Count > 0)
                    {
                        //父对象赋值
                        ret.Add(FixOperateResult(item, ErrType.UnAuditBill, dt));
                        continue;
                    }

                    sbSql.Remove(0, sbSql.Length);
                    sbSql.AppendLine(" SELECT * FROM T_CRM_RECEIVABLENOTEENTRY TCRE");
                    sbSql.AppendLine(" INNER JOIN T_CRM_RECEIVABLENOTE TCR ON TCRE.FID=TCR.FID");
                    sbSql.AppendLine(" WHERE TCR.FDOCUMENTSTATUS<>'C'");
                    sbSql.AppendLine(" AND TCR.FAGREEID={2}");
                    // The same window is applied to receivable note entries whose header is not
                    // audited; any such entry blocks the carry the same way.
                    sbSql.AppendLine(" AND TCRE.FRECEIVABLEDATE >= '{0}' AND TCRE.FRECEIVABLEDATE < '{1}'");

                    dt = DBServiceHelper.ExecuteDataSet(Context, string.Format(sbSql.ToString()
                        , (item["LastCarryDate"] == null ? this.minDate : Convert.ToDateTime(item["LastCarryDate"]).AddDays(1)).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture)
                        , carryDate.AddDays(1).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture)
                        , Convert.ToInt64(item["AgreeId"]))).Tables[0];

                    if (dt.Rows.Count > 0)
                    {
                        //父对象赋值
                        ret.Add(FixOperateResult(item, ErrType.UnAuditBill, dt));
                        continue;
                    }

                    //执行结转
                    sbSql.Remove(0, sbSql.Length);
                    // Placeholders: {0} and {1} are the window bounds, {2} the carry date, {3} the
                    // agreement id, {4} the current user id and {5} the row's prior balance. The
                    // new balance is prior plus credit minus received; for example 1000 + 500 −
                    // 300 = 1200.
                    sbSql.AppendLine(" INSERT INTO T_CRM_AGREEMENTCARRY([FCARRYDATE],[FCARRYUSERID],[FORGID],[FAGREEMENTID],[FBeginBelance],[FCreditAmount],[FReceivedAmount],[FBALANCE],[FOPERATETIME])");
                    sbSql.AppendLine(" SELECT '{2}',{4},A.FUSEORGID,A.FID,{5},ISNULL(B.FCREDITAMOUNT,0),ISNULL(C.FSUMRECEIVEDAMT,0),{5}+ISNULL(B.FCREDITAMOUNT,0)-ISNULL(C.FSUMRECEIVEDAMT,0),GETDATE()");
                    sbSql.AppendLine(" FROM T_CRM_AGREEMANAGE A");
                    //挂账
                    sbSql.AppendLine(" LEFT JOIN (SELECT FAGREEMENTID,SUM(FCREDITAMOUNT) AS FCREDITAMOUNT");
                    sbSql.AppendLine("     FROM T_CRM_CREDITBILL");
                    sbSql.AppendLine("     WHERE FDATE >= '{0}' AND FDATE < '{1}'");
                    // Credit bills whose number is the source of an audited credit bill change
                    // bill are left out of the credit sum.
                    sbSql.AppendLine("     AND FBILLNO NOT IN (SELECT DISTINCT FSOURCEBILLNO FROM T_CRM_CreditBillChangeBill WHERE FDOCUMENTSTATUS='C')");
                    sbSql.AppendLine("     GROUP BY FAGREEMENTID) B");
                    sbSql.AppendLine(" ON A.FID=B.FAGREEMENTID");
                    //收款
                    sbSql.AppendLine(" LEFT JOIN (SELECT E.FAGREEID,SUM(D.FRECEIVEDAMOUNT) AS FSUMRECEIVEDAMT");
                    sbSql.AppendLine("     FROM T_CRM_RECEIVABLENOTEENTRY D");
                    sbSql.AppendLine("     INNER JOIN T_CRM_RECEIVABLENOTE E ON D.FID=E.FID");
                    sbSql.AppendLine("     WHERE D.FRECEIVABLEDATE >= '{0}' AND D.FRECEIVABLEDATE < '{1}'");
                    sbSql.AppendLine("     GROUP BY E.FAGREEID) C");
                    sbSql.AppendLine(" ON A.FID=C.FAGREEID");
                    // Both joins are LEFT joins wrapped in ISNULL, so an agreement with no bills
                    // in the window still gets one carry row, with the balance unchanged.
                    sbSql.AppendLine(" WHERE A.FID={3}");

                    ret1 = DBServiceHelper.Execute(Context, string.Format(sbSql.ToString(),
                        (item["LastCarryDate"] == null ? this.minDate : Convert.ToDateTime(item["LastCarryDate"]).AddDays(1)).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture),
                        carryDate.AddDays(1).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture),
                        carryDate.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture),
                        Convert.ToInt64(item["AgreeId"]), Context.UserId, Convert.ToDecimal(item["Balance"])));

                    if (ret1 > 0)
                    {
                        //下一次的结转日期和余额
                        sbSql.Remove(0, sbSql.Length);
                        // The earlier Carried check ensures the carry date is later than any
                        // existing carry, so the latest row read back is the one just inserted.
                        sbSql.AppendLine("SELECT TOP 1 FCARRYDATE,FBALANCE FROM T_CRM_AGREEMENTCARRY WHERE FAGREEMENTID='{0}' ORDER BY FCARRYDATE DESC");
                        dt = DBServiceHelper.ExecuteDataSet(Context, string.Format(sbSql.ToString(), Convert.ToInt64(item["AgreeId"]))).Tables[0];
                        item["LastCarryDate"] = Convert.ToDateTime(dt.Rows[0]["FCARRYDATE"]);
                        item["Balance"] = Convert.ToDecimal(dt.Rows[0]["FBALANCE"]);
                    }

                    //父对象赋值
                    ret.Add(FixOperateResult(item, ret1 > 0 ? ErrType.None : ErrType.ExcuteErr, null));
                }
            }
            return ret;
        }
        /// <summary>
        /// 填写操作失败信息
        /// </summary>
        /// <param name="obj">协议余额结转对象</param>
        /// <param name="errType">失败类型</param>
        /// <param name="data">单据数据</param>
        private CarryOperateResult FixOperateResult(DynamicObject obj, ErrType errType, DataTable data)
        {
            // Builds the result from the row as it stands after processing, so a success carries
            // the new date and balance.
            CarryOperateResult ret = new CarryOperateResult();
            ret.OrgID = Convert.ToInt64(obj["OrgID"]);
            ret.OrgNumber = obj["OrgNo"].ToString();
            ret.OrgName = obj["OrgName"].ToString();
            ret.AgreeId = Convert.ToInt64(obj["AgreeId"]);
            ret.AreeNo = obj["AgreeNo"].ToString();
            ret.AgreeName = obj["AgreeName"].ToString();
            // Only None counts as success; Carried, UnCarry, ExcuteErr and UnAuditBill all report
            // failure.
            ret.OperateSuccess = errType == ErrType.None;
            // A null balance becomes 0.
            ret.CarryBalance = obj["Balance"] == null ? 0 : Convert.ToDecimal(obj["Balance"]);
            if (obj["LastCarryDate"] == null || string.IsNullOrWhiteSpace(obj["LastCarryDate"].ToString()))
            {
                ret.CarryDate = null;
            }
            else
            {
                ret.CarryDate = Convert.ToDateTime(obj["LastCarryDate"]);
            }

            List<OperateErrorInfo> errInfo = new List<OperateErrorInfo>();
            OperateErrorInfo errObj = new OperateErrorInfo();

            // The three simple types add one error entry each. UnAuditBill adds one entry per bill
            // row, keyed by FBILLNO. None and any other type leave the list empty.
            switch (errType)
            {
                case ErrType.None:
                    break;
                case ErrType.UnCarry:
                    errObj.ErrMsg = "从未做过结转";
                    errObj.ErrType = (int)errType;

                    errInfo.Add(errObj);
                    break;
                case ErrType.ExcuteErr:
                    errObj.ErrMsg = "执行数据库操作时失败";
                    errObj.ErrType = (int)errType;

                    errInfo.Add(errObj);
                    break;
                case ErrType.Carried:
                    errObj.ErrMsg = "已经做过结转";
                    errObj.ErrType = (int)errType;

                    errInfo.Add(errObj);
                    break;
                case ErrType.UnAuditBill:           //有未审核未作废的单据
                    //单据错误信息从DataTable中读取，填充ErrInfo，进行处理
                    foreach (DataRow dr in data.Rows)
                    {
                        errObj = new OperateErrorInfo();
                        errObj.ErrMsg = "有未审核未作废的单据：" + dr["FBILLNO"].ToString();
                        errObj.ErrType = (int)errType;
                        errObj.ErrObjKeyField = "FBILLNO";
                        errObj.ErrObjKeyID = dr["FBILLNO"].ToString();
                        errInfo.Add(errObj);
                    }
                    break;
                default:
                    break;
            }

            ret.ErrInfo = errInfo;
            return ret;
        }
        /// <summary>
        /// 取IN条件
        /// </summary>
        /// <param name="key">字段</param>
        /// <param name="valList">值列表</param>
        private string GetInFilter(string key, List<long> valList)
        {
            // An empty or null list yields " key = -1 " instead of an empty IN list, which SQL
            // would reject. For example, key " C.FORGID" with ids 100 and 200 gives " C.FORGID in
            // (100,200)".
            if (valList == null || valList.Count < 1)
            {
                return string.Format(" {0} = -1 ", key);
            }

            return string.Format(" {0} in ({1})", key, string.Join<long>(",", valList));
        }
        /// <summary>
        /// 合并操作结果
        /// </summary>
        /// <param name="ret"></param>
        private void MergeOperateResult(List<CarryOperateResult> ret)
        {
            if (ret == null || ret.Count < 1)
            {
                return;
            }

            bool find = false;

            // Works as an upsert by AgreeId. A newer result replaces the earlier one, so opResults
            // holds at most one entry per agreement. The SingleOrDefault lookups elsewhere rely on
            // this, since SingleOrDefault throws on more than one match. Results for agreements
            // outside this run are kept.
            foreach (CarryOperateResult result in ret)
            {
                find = false;
                for (int i = 0; i < this.opResults.Count; i++)
                {
                    if (opResults[i].AgreeId == result.AgreeId)
                    {
                        opResults[i] = result;
                        find = true;
                        break;
                    }
                }

                if (!find)
                {
                    this.opResults.Add(result);
                }
            }
        }
        /// <summary>
        /// 界面初始化
        /// </summary>
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);

            // Defaults to the inserting mode before the parameter is read.
            this.isForwardCarry = false;
            // 得到自定义列表参数信息
            object tmpObj = View.OpenParameter.GetCustomParameter("Direct");
            if (tmpObj != null)
            {
                string directVal = tmpObj.ToString();
                if (!string.IsNullOrWhiteSpace(directVal))
                {
                    string caption1 = ResManager.LoadKDString("结转", "004023030000241", SubSystemType.CRM);
                    string caption2 = ResManager.LoadKDString("反结转", "004023030000238", SubSystemType.CRM);

                    // Only "O", in any case, selects the deleting mode; any other non-blank value
                    // selects inserting. A missing or blank parameter leaves the form title and
                    // button text unchanged.
                    this.isForwardCarry = directVal.Equals("O", StringComparison.OrdinalIgnoreCase);
                    View.SetInnerTitle(new LocaleValue(this.isForwardCarry ? caption2 : caption1, this.Context.UserLocale.LCID));
                    View.GetMainBarItem("tbAction").Text = this.isForwardCarry ? caption2 : caption1;
                }
            }

            //错误信息栏初始位置不可见
            bShowErr = false;
            // The error panel starts hidden, and bShowErr is set to match.
            ShowErrGrid(bShowErr);
            //分录添加双击事件
            View.GetControl<EntryGrid>(ActionEntityKey).SetFireDoubleClickEvent(true);
        }
        /// <summary>
        /// 显示 / 隐藏 - 错误表格
        /// </summary>
        /// <param name="isVisible">是否显示错误表格</param>
        private void ShowErrGrid(bool isVisible)
        {
            // The second panel of the split container holds the error grids; bShowErr is kept in
            // step with it.
            View.GetControl<SplitContainer>("FSplitContainer").HideSecondPanel(!isVisible);

            bShowErr = isVisible;
        }
        /// <summary>
        /// 刷新错误清单
        /// </summary>
        /// <param name="opResult">操作结果</param>
        /// <param name="errType">错误类型</param>
        private void RefreshErrEntity(CarryOperateResult opResult, ErrType errType)
        {
            Entity entity = View.BusinessInfo.GetEntryEntity(ErrDetailEntityKey);
            DynamicObjectType dt = entity.DynamicObjectType;
            DynamicObjectCollection entityDataObject = Model.GetEntityDataObject(entity);

            entityDataObject.Clear(); //清空分录

            // The detail grid is left empty for a success, a missing result, or a result without
            // error entries.
            if (errType == ErrType.None || opResult == null || opResult.ErrInfo == null || opResult.ErrInfo.Count < 1)
            {
                View.UpdateView(ErrDetailEntityKey);
                return;
            }

            DynamicObject dyObj;

                // For UnAuditBill, only the bill entries are listed. For any other type, every
                // non-bill entry is listed, so the ExcuteErr row that ShowErrTypeInfo shows for a
                // failure also covers UnCarry and Carried messages.
                var items = errType == ErrType.UnAuditBill ?
                    opResult.ErrInfo.Where(p => p.ErrType == Convert.ToInt32(ErrType.UnAuditBill)):
                    opResult.ErrInfo.Where(p => p.ErrType != Convert.ToInt32(ErrType.UnAuditBill));

                foreach (OperateErrorInfo err in items)
                {
                    dyObj = new DynamicObject(dt);
                    dyObj["ErrType"] = err.ErrType;
                    dyObj["ErrObjType"] = err.ErrObjType;
                    dyObj["ErrObjKeyField"] = err.ErrObjKeyField;
                    dyObj["ErrObjKeyID"] = err.ErrObjKeyID;
                    dyObj["ErrMsg"] = err.ErrMsg;

                    entityDataObject.Add(dyObj);
                }

            View.UpdateView(ErrDetailEntityKey);
        }
        /// <summary>
        /// 刷新是否结转成功状态
        /// </summary>
        private void RefreshCarrySuccessFlag()
        {
            DynamicObjectCollection entryDataObject = View.Model.DataObject["EntityAction"] as DynamicObjectCollection;
            DateTime carryDate = DateTime.MinValue;
            object obj = Model.GetValue("FCARRYDATE");  //结转日期
            if (obj != null)
            {
                carryDate = DateTime.Parse(obj.ToString());
            }
            DataTable dt = null;
            // In deleting mode the latest carry data is read once for all rows, because after a
            // delete the grid should show whatever carry row now comes last.
            if (isForwardCarry)
            {
                dt = this.GetBalanceCarryData(this.orgIdList);
            }
            for (int i = 0; i < entryDataObject.Count; i++)
            {
                // Only checked rows that have a result in opResults are updated and logged.
                if (Convert.ToBoolean(entryDataObject[i]["Check"]))
                {
                    CarryOperateResult opResult = opResults.SingleOrDefault(p => p.AgreeId == Convert.ToInt64(entryDataObject[i]["AgreeId"]));
                    if (opResult != null)
                    {
                        Model.SetValue("FResult", opResult.OperateSuccess ? ResManager.LoadKDString("成功", "004023030000250", SubSystemType.CRM) : ResManager.LoadKDString("失败", "004023030000253", SubSystemType.CRM), i);
                        Model.SetValue("FRetFlag", opResult.OperateSuccess, i);

                        if (opResult.OperateSuccess)
                        {
                            if (isForwardCarry)
                            {
                                DataRow[] drs = dt.Select(string.Format("FAGREEID={0}", opResult.AgreeId));
                                // An agreement still listed is returned even with no carry rows
                                // left, then with no date and a balance of 0.
                                if (drs.Count() > 0)
                                {
                                    Model.SetValue("FLastCarryDate", drs[0]["FCARRYDATE"], i);
                                    Model.SetValue("FBalance", drs[0]["FBALANCE"], i);
                                }
                                else
                                {
                                    // This branch runs when the agreement is no longer returned,
                                    // for example after it was forbidden. The row is cleared and
                                    // unchecked so it is skipped next time.
                                    Model.SetValue("FLastCarryDate", null, i);
                                    Model.SetValue("FBalance", 0, i);
                                    Model.SetValue("FCheck", false, i);
                                }
                            }
                            else
                            {
                                // In inserting mode the grid takes the form's carry date and the
                                // balance the result read back after the insert.
                                Model.SetValue("FLastCarryDate", carryDate, i);
                                Model.SetValue("FBalance", opResult.CarryBalance, i);
                            }
                        }
                        View.UpdateView();

                        //写审计日志
                        LogObject logInfo = new LogObject();
                        logInfo.ObjectTypeId = View.BusinessInfo.GetForm().Id;

                        logInfo.Description = string.Format(ResManager.LoadKDString("协议{0}{1}{2}{3}", "004023030000256", SubSystemType.CRM)
                            , opResult.AreeNo, opResult.AgreeName
                            , isForwardCarry
                                ? ResManager.LoadKDString("反结转", "004023030000238", SubSystemType.CRM)
                                : ResManager.LoadKDString("结转", "004023030000241", SubSystemType.CRM)
                            , opResult.OperateSuccess 
                                ? ResManager.LoadKDString("成功", "004023030000250", SubSystemType.CRM) 
                                : ResManager.LoadKDString("失败", "004023030000253", SubSystemType.CRM));

                        logInfo.Environment = OperatingEnvironment.BizOperate;
                        logInfo.OperateName = isForwardCarry
                                ? ResManager.LoadKDString("反结转", "004023030000238", SubSystemType.CRM)
                                : ResManager.LoadKDString("结转", "004023030000241", SubSystemType.CRM);
                        logInfo.SubSystemId = "e9fe6bd9e8be40279b4dbfd8f9d2b2b6";
                        Model.WriteLog(logInfo);
                    }
                }
            }
        }
        /// <summary>
        /// 显示错误的详细信息
        /// </summary>
        private void ShowErrInfo()
        {
            // With no results the panel is just shown, leaving the grids as they are.
            if (opResults == null || opResults.Count < 1)
            {
                this.ShowErrGrid(true);
                return;
            }

            int rowIndex;

            //当前待处理
            rowIndex = Model.GetEntryCurrentRowIndex(ActionEntityKey);
            // Looks up the result for the focused action row by agreement id.
            long curAgreeId = Convert.ToInt64(Model.GetValue("FAGREEID", rowIndex));
            CarryOperateResult opResult = opResults.SingleOrDefault(p => p.AgreeId == curAgreeId);

            //错误类型
            rowIndex = Model.GetEntryCurrentRowIndex(ErrTypeEntityKey);
            ErrType errType = ErrType.None;
            object errObj = Model.GetValue("FErrorType", rowIndex);
            if (errObj != null && !string.IsNullOrWhiteSpace(errObj.ToString()))
            {
                // Enum.TryParse accepts either a member name or a numeric string, so it works
                // however the grid field returns the stored value.
                Enum.TryParse<ErrType>(errObj.ToString(), out errType);
            }

            // The detail grid is rebuilt before the tab and panel are shown, so the user never
            // sees stale entries.
            this.RefreshErrEntity(opResult, errType);
            ShowHideErrTabDetail(opResult, errType);

            this.ShowErrGrid(true);
        }
        /// <summary>
        /// 显示错误类型
        /// </summary>
        private void ShowErrTypeInfo()
        {
            int rowIndex;

            //错误类型
            Entity entity = View.BusinessInfo.GetEntryEntity(ErrTypeEntityKey);
            DynamicObjectType dyType = entity.DynamicObjectType;
            DynamicObjectCollection entityDataObject = Model.GetEntityDataObject(entity);
            // The error type grid is rebuilt from scratch on every call.
            entityDataObject.Clear(); //清空分录
            if (opResults == null || opResults.Count < 1)
            {
                //清除操作明细
                this.ClearEntity(ErrDetailEntityKey);
                ShowHideErrTabDetail(null, ErrType.None); //错误信息Tab不可见
                View.UpdateView(ErrTypeEntityKey);
                ShowErrGrid(true);
                return;
            }

            //当前待处理
            rowIndex = Model.GetEntryCurrentRowIndex(ActionEntityKey);
            long curAgreeId = Convert.ToInt64(Model.GetValue("FAgreeId", rowIndex));
            CarryOperateResult opResult = opResults.SingleOrDefault(p => p.AgreeId == curAgreeId);
            // For a successful row, or a row not yet run, both error grids are emptied but the
            // panel is still shown.
            if (opResult == null || opResult.OperateSuccess)
            {
                //清除操作明细
                this.ClearEntity(ErrDetailEntityKey);
                ShowHideErrTabDetail(null, ErrType.None); //错误信息Tab不可见
                View.UpdateView(ErrTypeEntityKey);
                ShowErrGrid(true);
                return;
            }

            DynamicObject dyObj;

            //错误类型
            if (opResult.ErrInfo != null && opResult.ErrInfo.Exists(p => p.ErrType == Convert.ToInt32(ErrType.UnAuditBill)))
            {
                dyObj = new DynamicObject(dyType);
                dyObj["ErrorType"] = ErrType.UnAuditBill;
                dyObj["ErrTypeName"] = string.Format(ResManager.LoadKDString("当前协议存在未审核未作废的挂账单或回款单", "004023030002143", SubSystemType.CRM), new object[0]);

                entityDataObject.Add(dyObj);
            }
            else
            {
                dyObj = new DynamicObject(dyType);
                dyObj["ErrorType"] = ErrType.ExcuteErr;
                dyObj["ErrTypeName"] = string.Format(ResManager.LoadKDString("执行错误", "004023030002143", SubSystemType.CRM), new object[0]);

                entityDataObject.Add(dyObj);
            }

            View.UpdateView(ErrTypeEntityKey);

            // Row 0 is focused first because ShowErrInfo reads the focused row to choose which
            // entries to list.
            View.SetEntityFocusRow(ErrTypeEntityKey, 0);
            this.ShowErrInfo();
        }
        /// <summary>
        /// 错误类型分录单击事件
        /// </summary>
        /// <param name="e"></param>
        public override void EntityRowClick(EntityRowClickEventArgs e)
        {
            // Before the first run there are no results, so clicks on either grid are ignored.
            if (!isClicked) return;

            // Clicking an action row rebuilds the type and detail grids for that agreement;
            // clicking a type row only rebuilds the detail grid.
            if (e.Key.Equals(ActionEntityKey, StringComparison.OrdinalIgnoreCase))
            {
                this.ShowErrTypeInfo();
                return;
            }
            if (e.Key.Equals(ErrTypeEntityKey, StringComparison.OrdinalIgnoreCase))
            {
                this.ShowErrInfo();
            }
        }
        /// <summary>
        /// 数据变更事件
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            if (e.Field.Key == "FOrgRange" && e.NewValue != null)
            {
                List<long> orgIdList = new List<long>();
                // The organization range value is read as an array of id strings. A null value
                // leaves the previous list and grid in place.
                string[] tmpNew = (string[])e.NewValue;
                foreach (var id in tmpNew)
                {
                    orgIdList.Add(Convert.ToInt64(id));
                }
                this.orgIdList = orgIdList;

                LoadEntityActionData();
            }

            base.DataChanged(e);
        }
        /// <summary>
        /// 加载过滤下分录数据
        /// </summary>
        private void LoadEntityActionData()
        {
            // An empty list returns without clearing the grid, so the previous rows stay.
            if (this.orgIdList == null || this.orgIdList.Count < 1)
            {
                return;
            }

            DynamicObjectCollection entryDataObject = View.Model.DataObject["EntityAction"] as DynamicObjectCollection;
            // Existing rows are removed before reloading, while opResults is kept and still
            // matches by agreement id.
            entryDataObject.Clear(); //清空分录

            Entity entity = View.BusinessInfo.Entrys[1];
            DynamicObjectType dyType = entity.DynamicObjectType;

            DataTable dt = this.GetBalanceCarryData(this.orgIdList);

            int i = 0;

            DynamicObject dyChildObj;
            foreach (DataRow dr in dt.Rows)
            {
                dyChildObj = new DynamicObject(dyType);   //创建 expdEntity 的子单据体
                dyChildObj["Check"] = true;
                dyChildObj["OrgNo"] = dr["FORGNO"].ToString();
                dyChildObj["OrgName"] = dr["FORGNAME"].ToString();
                dyChildObj["OrgID"] = dr["FORGID"].ToString();
                dyChildObj["AgreeId"] = dr["FAGREEID"].ToString();
                dyChildObj["AgreeNo"] = dr["FAGREENO"].ToString();
                dyChildObj["AgreeName"] = dr["FAGREENAME"].ToString();
                if (dr["FCARRYDATE"] == null || string.IsNullOrEmpty(dr["FCARRYDATE"].ToString()))
                {
                    dyChildObj["LastCarryDate"] = null;
                }
                else
                {
                    dyChildObj["LastCarryDate"] = Convert.ToDateTime(dr["FCARRYDATE"]);
                }

                dyChildObj["Balance"] = dr["FBALANCE"] != null && !string.IsNullOrEmpty(dr["FBALANCE"].ToString()) ? dr["FBALANCE"].ToString() : "";

                dyChildObj["Result"] = "";
                dyChildObj["RetFlag"] = false;
                dyChildObj["Seq"] = i++;

                entryDataObject.Add(dyChildObj);
            }

            View.UpdateView();
        }
        /// <summary>
        /// 控制错误信息Tab和错误信息列表可见性
        /// </summary>
        /// <param name="opResult"></param>
        /// <param name="errType"></param>
        private void ShowHideErrTabDetail(CarryOperateResult opResult, ErrType errType)
        {
            // Makes the error detail grid visible and redraws the error tab.
            View.GetControl<EntryGrid>(ErrDetailEntityKey).Visible = true;
            View.UpdateView("FTabErrDetail");
        }
        #endregion
    }
}
