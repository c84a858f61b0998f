/*
 * Publishes selected food categories to the O2O platform, takes them down from it, or sends them
 * to the merchant platform, depending on which list toolbar button is clicked. Each O2O button
 * sets _syncType first. IsSyncO2O and GetSyncOperationName read it to choose the query, payload,
 * endpoint, status value and message wording. The O2O path checks the selection, loads rows from
 * the database and asks the CRM for merchants. When merchants come back it opens a modal picker
 * and posts once per chosen merchant; a success writes FHASSENDO2O. The merchant-platform path
 * gets a portal token, then posts categories, category printers and printer servers in that order,
 * and stops at the first failure.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core;
using IxbeNo.DE.Core.O2O;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.Common.BusinessEntity.CRM;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 食品类别列表，向O2O等平台同步食品类别
    /// </summary>
    [Description("食品类别列表插件")]
    public class POSFoodKindList : AbstractListPlugIn
    {
        /// <summary>
        /// Subsystem passed to every ResManager.LoadKDString call in this class, so the localized
        /// message texts resolve.
        /// </summary>
        private const SubSystemType DiningSubSystem = (SubSystemType)13;

        /// <summary>
        /// 同步类型：1 发布，0 下架
        /// </summary>
        private int _syncType;

        /// <summary>
        /// 选中的商户
        /// </summary>
        private List<CompanyInfo> _selectedCompanyList = new List<CompanyInfo>();

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // Both O2O buttons run the same permission check and differ only in _syncType. The
            // merchant-platform button goes straight to SyncToPosOnline.
            switch (e.BarItemKey)
            {
                case "tbSplitBtnSyncToO2O":
                    if (!DECommon.CustomBarItemHasPermission(this, e))
                    {
                        this.View.ShowMessage("您没有“食品大类”的“同步O2O”权限！");
                        return;
                    }
                    // Must be set before SyncFoodKindToO2O, because every later step reads
                    // _syncType to choose publish or take-down behaviour.
                    _syncType = 1;
                    SyncFoodKindToO2O();
                    break;
                case "tbSyncUnuseToO2O":
                    if (!DECommon.CustomBarItemHasPermission(this, e))
                    {
                        this.View.ShowMessage("您没有“食品大类”的“同步O2O”权限！");
                        return;
                    }
                    _syncType = 0;
                    SyncFoodKindToO2O();
                    break;
                case "tbSendCustomerPlatform":
                    SyncToPosOnline();
                    break;
            }
        }

        /// <summary>
        /// 同步选中的食品类别到O2O平台
        /// </summary>
        private void SyncFoodKindToO2O()
        {
            // Gives the wording for messages, for example "发布" when _syncType is 1 and "下架"
            // otherwise.
            string operationName = GetSyncOperationName();
            int[] selectIds = null;
            int selectCount = 0;

            string showMessage = string.Empty;
            if (null != this.ListView.SelectedRowsInfo && this.ListView.SelectedRowsInfo.Count() > 0)
            {
                // One selected row with FFORBIDSTATUS "B" aborts the whole operation, so a mixed
                // selection sends nothing. The check applies to take-down as well, because
                // _syncType is not consulted here.
                if (this.ListView.SelectedRowsInfo.Count(r => r.DataRow["FFORBIDSTATUS"].ToString() == "B") > 0)
                {
                    showMessage = string.Format("无法{0}禁用的食品！", operationName);
                    this.View.ShowWarnningMessage(showMessage, string.Empty, MessageBoxOptions.OK, null, MessageBoxType.Advise);
                    return;
                }
                // Primary keys are parsed as int and later passed as the @FID table parameter. A
                // non-numeric key makes int.Parse throw.
                selectIds = this.ListView.SelectedRowsInfo.Select(r => int.Parse(r.PrimaryKeyValue)).ToArray();
                selectCount = selectIds.Count();
            }
            // selectCount stays 0 when SelectedRowsInfo is null or empty, so both cases end here.
            if (selectCount == 0)
            {
                showMessage = string.Format(ResManager.LoadKDString("请选择需{0}的食品类别！", "002016072914380", DiningSubSystem), operationName);
                this.View.ShowWarnningMessage(showMessage, string.Empty, MessageBoxOptions.OK, null, MessageBoxType.Advise);
                return;
            }
            List<FoodKindInfo> syncingFoodKinds = new List<FoodKindInfo>();
            if (selectIds != null && selectIds.Count() > 0)
            {
                // Publish keeps only audited, enabled categories that have a name in the user's
                // locale. Take-down keeps only audited ones. The list can therefore be shorter
                // than the selection: selecting 3 rows where one is unaudited sends 2.
                if (IsSyncO2O())
                {
                    syncingFoodKinds = GetFoodKindInfo(this.View.Context, selectIds);
                }
                else
                {
                    syncingFoodKinds = GetFoodKindInfoForUnuse(this.View.Context, selectIds);
                }
            }
            int foodCount = syncingFoodKinds.Count();
            // Reached when the queries filtered out every selected row.
            if (foodCount == 0)
            {
                showMessage = string.Format("可以{0}的食品类别数量为【0】", operationName);
                this.View.ShowWarnningMessage(showMessage, string.Empty, MessageBoxOptions.OK, null, MessageBoxType.Advise);
                return;
            }
            // From here posting may continue inside the merchant picker's callback instead of
            // before this method returns.
            CheckSyncCompany(syncingFoodKinds);
        }

        /// <summary>
        /// Turns any exception from the CRM call into a result whose error is "server_error", so
        /// the caller reports it instead of the exception escaping.
        /// </summary>
        private CompanyInfoList GetCompanyFromCRM()
        {
            var companyList = new CompanyInfoList();
            try
            {
                var syncFoodO2O = new SyncO2OManager(this.View.Context);
                companyList = syncFoodO2O.GetCompanyList();
            }
            catch (Exception ex)
            {
                companyList.error = "server_error";
                companyList.error_description = ex.Message;
            }
            return companyList;
        }

        /// <summary>
        /// 判断是否多店模式，如果为多店同步需要选择需要同步的商户
        /// </summary>
        private void CheckSyncCompany(List<FoodKindInfo> syncingFoodKinds)
        {
            var companyData = GetCompanyFromCRM();
            // Upper-casing lets the "server_error" code set in GetCompanyFromCRM match this
            // comparison.
            if (companyData.error.ToUpperInvariant() == "SERVER_ERROR")
            {
                this.View.ShowErrMessage(companyData.error_description, "获取商户信息失败！");
                return;
            }
            // The picker opens only when the CRM answers "OK" with at least one merchant.
            // Otherwise the else branch posts without touching _selectedCompanyList, so it uses
            // whatever that field already holds, which is empty until a merchant has been picked.
            if (companyData.error.ToUpperInvariant() == "OK" && companyData.data_info.Count() > 0)
            {
                var dynamicParam = new DynamicFormShowParameter();
                dynamicParam.FormId = "JALMEREN_TALNOVEL_CRMCompany";
                dynamicParam.OpenStyle.ShowType = ShowType.Modal;
                dynamicParam.SyncCallBackAction = false;
                dynamicParam.CustomComplexParams.Add("data_info", companyData.data_info);
                // The callback runs after the modal form closes. A null ReturnData, as when the
                // user closes without choosing, posts nothing.
                this.View.ShowForm(dynamicParam, result =>
                {
                    if (result.ReturnData != null)
                    {
                        // Overwrites the field, so this choice stays in effect for later clicks on
                        // this list.
                        _selectedCompanyList = result.ReturnData as List<CompanyInfo>;

                        PostFoodKindInfo(this.View.Context, syncingFoodKinds);
                    }
                }
                );
            }
            else
            {
                PostFoodKindInfo(this.View.Context, syncingFoodKinds);
            }
        }

        /// <summary>
        /// 发布食品类别到O2O平台
        /// </summary>
        private void PostFoodKindInfo(Context context, List<FoodKindInfo> foodKindInfos)
        {
            string operationName = GetSyncOperationName();
            SyncResult response = null;

            // The payload shape depends on the mode. Publish wraps the list as a "GoodsCategory"
            // data set in FoodKind.dataDetails. Take-down sets isAvailable to "2" and passes the
            // list as goodsCategory.
            SyncContract apiSubmitParameters = new SyncContract();
            if (IsSyncO2O())
            {
                apiSubmitParameters.data_Type = "GoodsCategory";
                apiSubmitParameters.data_Name = "菜品类别";
                FoodKind foodkind = new FoodKind();
                foodkind.dataDetails = foodKindInfos;
                apiSubmitParameters.data_info = foodkind;
            }
            else
            {
                apiSubmitParameters.isAvailable = "2";
                apiSubmitParameters.goodsCategory = foodKindInfos;
            }
            try
            {
                var syncFoodO2O = new SyncO2OManager(this.View.Context);
                // With merchants chosen, the same payload is posted once per merchant using that
                // merchant's FAppID and FAppSecret, and per-merchant messages accumulate.
                // Otherwise one post goes out with empty credentials.
                if (_selectedCompanyList.Count > 0)
                {
                    var result = false;
                    var allmesg = "";
                    foreach (var company in _selectedCompanyList)
                    {
                        if (IsSyncO2O())
                        {
                            response = syncFoodO2O.Post(apiSubmitParameters, company.FAppID, company.FAppSecret);
                        }
                        else
                        {
                            response = syncFoodO2O.PostO2OUnuseFoodKind(apiSubmitParameters, company.FAppID, company.FAppSecret);
                        }
                        // The status is compared case-sensitively with "ok".
                        if (response.status == "ok")
                        {
                            result = true;
                            allmesg += string.Format(ResManager.LoadKDString("{0}成功！{1}", "002016072914383", DiningSubSystem), operationName, Environment.NewLine);
                        }
                        else
                        {
                            allmesg += string.Format(ResManager.LoadKDString("{0}信息失败！详细错误：{1}{2}", "002016072914384", DiningSubSystem),
                            operationName, response.description, Environment.NewLine);
                        }
                    }
                    // result is true as soon as any merchant succeeds, so FHASSENDO2O is written
                    // for all categories in that case. For example, with two merchants, one ok and
                    // one failed, the status is updated and both message lines are shown.
                    if (result)
                    {
                        UpdateSyncO2OStatus(foodKindInfos);
                        this.View.Refresh();
                    }
                    this.View.ShowMessage(allmesg);
                }
                else
                {
                    // Path with no chosen merchants: one request, and its result alone decides the
                    // status update and the message.
                    if (IsSyncO2O())
                    {
                        response = syncFoodO2O.Post(apiSubmitParameters, "", "");
                    }
                    else
                    {
                        response = syncFoodO2O.PostO2OUnuseFoodKind(apiSubmitParameters, "", "");
                    }
                    if (response.status == "ok")
                    {
                        UpdateSyncO2OStatus(foodKindInfos);
                        this.View.Refresh();

                        string message = string.Format(ResManager.LoadKDString("{0}成功！", "002016072914383", DiningSubSystem), operationName);
                        this.View.ShowMessage(message);
                    }
                    else
                    {
                        string message = string.Format(ResManager.LoadKDString("{0}发布信息失败！详细错误：{1}", "002016072914384", DiningSubSystem),
                            operationName, response.description);
                        this.View.ShowErrMessage(message);
                    }
                }
            }
            catch (Newtonsoft.Json.JsonReaderException ex)
            {
                // JSON parse failures get their own title. This catch has to precede the general
                // Exception catch, or it would never be reached.
                this.View.ShowErrMessage(ex.Message, "调用发布O2O服务失败！");
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage(ex.Message, operationName + "失败！");
            }
        }

        /// <summary>
        /// 获取O2O食品类别实体
        /// </summary>
        /// <param name="context"></param>
        /// <param name="selectFoodKindIds"></param>
        /// <returns></returns>
        private List<FoodKindInfo> GetFoodKindInfo(Context context, int[] selectFoodKindIds)
        {
            var foodKindInfos = new List<FoodKindInfo>();

            // Time periods for all selected categories are loaded in one query first, then matched
            // to each category in memory by FID.
            List<FoodKindPeriod> foodKindPeriods = GetFoodKindPeriod(context, selectFoodKindIds);

            List<SqlParam> parameters = null;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" SELECT  f.FID AS FOrderNumber ,f.FUSEORGID as FOrgId,");
            sb.AppendLine("        f.Fnumber ,");
            sb.AppendLine("        l.Fname ,");
            // FDelete maps 'A' to 0 and anything else to 1. Because the WHERE clause keeps only
            // 'A' rows, every row returned here gets 0.
            sb.AppendLine("        CASE FFORBIDSTATUS");
            sb.AppendLine("          WHEN 'A' THEN 0");
            sb.AppendLine("          ELSE 1");
            sb.AppendLine("        END AS FDelete,");
            sb.AppendLine("        FO2OORDERBY");
            sb.AppendLine(" FROM    POS_FOODKIND F");
            // AppendFormat adds no line break, so the next fragment has to begin with a space.
            // Joining on the user's LCID drops categories that have no name in that locale.
            sb.AppendFormat(" INNER JOIN POS_FOODKIND_L l ON f.FID = l.FID  AND l.FLOCALEID = {0}", context.UserLocale.LCID);
            sb.AppendLine(" WHERE  f.FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A'");
            // Without ids the query has no id filter and parameters stays null. The caller in this
            // class always passes a non-empty array.
            if (selectFoodKindIds != null && selectFoodKindIds.Count() > 0)
            {
                // fn_StrSplit expands the int table parameter so EXISTS keeps only the selected
                // FIDs.
                sb.AppendLine(" and EXISTS (SELECT 1 FROM TABLE(fn_StrSplit(@FID, ',',1)) B WHERE B.FID=f.FID) ");
                parameters = new List<SqlParam>() { new SqlParam("@FID", KDDbType.udt_inttable, selectFoodKindIds) };
            }
            sb.AppendLine(" order by f.FID asc ");
            using (IDataReader dataReader = DBServiceHelper.ExecuteReader(context, sb.ToString(), parameters))
            {
                while (dataReader.Read())
                {
                    FoodKindInfo foodKind = new FoodKindInfo();
                    // 门店编号，多店模式必须传
                    foodKind.ShopNumber = dataReader["FOrgId"].ToString() == "1" ? "" : dataReader["FOrgId"].ToString();//编号
                    // FOrderNumber holds the category FID. Period matching below and
                    // UpdateSyncO2OStatus both rely on this.
                    foodKind.FOrderNumber = Convert.ToInt32(dataReader["FOrderNumber"]);//顺序号
                    foodKind.FNumber = dataReader["FNUMBER"].ToString();//编码
                    foodKind.FName = dataReader["FNAME"].ToString();//名字
                    foodKind.FDelete = Convert.ToInt32(dataReader["FDelete"]);
                    foodKind.O2OOrderBy = Convert.ToInt32(dataReader["FO2OORDERBY"]);//O2O平台排序号

                    // Each category gets the periods whose FID equals its own; a category with no
                    // rows gets an empty list.
                    foodKind.FoodKindPeriod = foodKindPeriods.Where(x => x.FID == foodKind.FOrderNumber).ToList();

                    foodKindInfos.Add(foodKind);
                }
            }
            return foodKindInfos;
        }

        /// <summary>
        /// 获取O2O食品类别时段实体
        /// </summary>
        /// <param name="context"></param>
        /// <param name="selectFoodKindIds"></param>
        /// <returns></returns>
        private List<FoodKindPeriod> GetFoodKindPeriod(Context context, int[] selectFoodKindIds)
        {
            List<FoodKindPeriod> foodKindPeriods = new List<FoodKindPeriod>();
            // The id filter is unconditional here, unlike the other two queries, so
            // selectFoodKindIds must be non-null.
            string kindPeriodSql = @"SELECT T.FID, P.BEGINTIME, P.ENDTIME, P.FTIMESTART, P.FTIMEEND FROM T_TALNOVEL_FOODKINDTIME T
INNER JOIN POS_SHOPPERIOD P ON T.FPERIODID = P.FID
WHERE EXISTS (SELECT 1 FROM TABLE(fn_StrSplit(@FID, ',',1)) B WHERE B.FID=T.FID) ";
            List<SqlParam> sqlParamList = new List<SqlParam>() { new SqlParam("@FID", KDDbType.udt_inttable, selectFoodKindIds) };

            using (IDataReader dataReader = DBServiceHelper.ExecuteReader(context, kindPeriodSql, sqlParamList))
            {
                while (dataReader.Read())
                {
                    FoodKindPeriod foodKindPeriod = new FoodKindPeriod();
                    foodKindPeriod.FID = Convert.ToInt32(dataReader["FID"]);
                    // Times are taken as strings through ToString; a DBNull value becomes an empty
                    // string.
                    foodKindPeriod.FShortTimeStart = dataReader["FTIMESTART"].ToString();
                    foodKindPeriod.FShortTimeEnd = dataReader["FTIMEEND"].ToString();
                    foodKindPeriod.BeginTime = dataReader["BEGINTIME"].ToString();
                    foodKindPeriod.EndTime = dataReader["ENDTIME"].ToString();
                    foodKindPeriods.Add(foodKindPeriod);
                }
            }
            return foodKindPeriods;
        }

        /// <summary>
        /// 获取O2O下架食品类别实体
        /// </summary>
        /// <param name="context"></param>
        /// <param name="selectFoodKindIds"></param>
        /// <returns></returns>
        private List<FoodKindInfo> GetFoodKindInfoForUnuse(Context context, int[] selectFoodKindIds)
        {
            var foodKindInfos = new List<FoodKindInfo>();
            List<SqlParam> pars = null;
            StringBuilder sb = new StringBuilder();

            // Only the audit status is filtered, so disabled categories can still be taken down.
            // The inner join drops categories whose use organisation has no row in
            // T_ORG_ORGANIZATIONS.
            sb.AppendLine(@" SELECT  f.FID ,
        f.Fnumber ,
        org.FORGID ,
        org.FNUMBER orgnumber
FROM    POS_FOODKIND F
        INNER JOIN T_ORG_ORGANIZATIONS org ON org.FORGID = f.FUSEORGID
WHERE   f.FDOCUMENTSTATUS = 'C' ");
            if (selectFoodKindIds != null && selectFoodKindIds.Count() > 0)
            {
                sb.AppendLine(" and EXISTS (SELECT 1 FROM TABLE(fn_StrSplit(@FID, ',',1)) B WHERE B.FID=f.FID) ");
                pars = new List<SqlParam>() { 
                new SqlParam("@FID", KDDbType.udt_inttable, selectFoodKindIds) 
            };
            }
            sb.AppendLine(" order by f.FID asc ");
            using (IDataReader dataReader = DBServiceHelper.ExecuteReader(context, sb.ToString(), pars))
            {
                while (dataReader.Read())
                {
                    FoodKindInfo foodKind = new FoodKindInfo();
                    // FOrderNumber and goodsCategoryID both carry FID. UpdateSyncO2OStatus reads
                    // FOrderNumber.
                    foodKind.FOrderNumber = Convert.ToInt32(dataReader["FID"]);//顺序号
                    foodKind.shopID = dataReader["FORGID"].ToString();
                    foodKind.shopNum = dataReader["orgnumber"].ToString();
                    foodKind.goodsCategoryNum = dataReader["Fnumber"].ToString();
                    foodKind.goodsCategoryID = Convert.ToInt32(dataReader["FID"]);

                    foodKindInfos.Add(foodKind);
                }
            }
            return foodKindInfos;
        }

        /// <summary>
        /// 更新发布O2O状态
        /// </summary>
        /// <param name="syncFoods"></param>
        private void UpdateSyncO2OStatus(List<FoodKindInfo> syncFoods)
        {
            // Builds the IN list from FIDs; for example, ids 5 and 8 give "5,8" and "IN (5,8)".
            // The caller reaches this only with at least one category, so the list is never empty.
            string syncFoodsIds = string.Join(",", syncFoods.Select(x => x.FOrderNumber));
            // Publish (_syncType 1) writes 1; take-down (0) writes 2.
            string syncField = _syncType == 1 ? "1" : "2";
            string sql = string.Format("UPDATE Pos_FoodKind SET FHASSENDO2O = {0} WHERE fid IN ({1})", syncField, syncFoodsIds);
            DBServiceHelper.Execute(this.Context, sql);
        }

        private string GetSyncOperationName()
        {
            if (IsSyncO2O())
            {
                return "发布";
            }
            return "下架";
        }

        /// <summary>
        /// True only for publish. All other _syncType values count as take-down.
        /// </summary>
        private bool IsSyncO2O()
        {
            return _syncType == 1;
        }

        /// <summary>
        /// 同步至餐饮行业在线
        /// </summary>
        private void SyncToPosOnline()
        {
            int[] selectIds = null;
            int selectCount = 0;

            string showMessage = string.Empty;
            // Unlike the O2O path, disabled categories are not rejected here.
            if (null != this.ListView.SelectedRowsInfo && this.ListView.SelectedRowsInfo.Count() > 0)
            {
                //验证至少要选中一条
                selectIds = this.ListView.SelectedRowsInfo.Select(r => int.Parse(r.PrimaryKeyValue)).ToArray();
                selectCount = selectIds.Count();
            }
            if (selectCount == 0)
            {
                showMessage = "请选择需发布到商户平台的食品类别！";
                this.View.ShowWarnningMessage(showMessage, string.Empty, MessageBoxOptions.OK, null, MessageBoxType.Advise);
                return;
            }
            StringBuilder sbMsg = new StringBuilder();
            //更新所有门店餐饮行业在线配置和印机信息
            try
            {
                // Parameters and token are fetched once and reused for all three posts. An empty
                // token aborts, showing the text the helper put into message.
                PlatformAccessParamInfo platformParam = CommonServiceHelper.GetPlatformAccessParameter(this.Context);
                string message = string.Empty;
                string token = YunDianTongPosOnlineServiceHelper.GetPortalToken(this.Context, platformParam, ref message);
                if (string.IsNullOrWhiteSpace(token))
                {
                    this.View.ShowErrMessage(message);
                    return;
                }
                //食品大类
                sbMsg.Append("食品大类发布：");
                // Categories go first; a failure stops before printers are sent. The same message
                // variable is reused by each call through ref.
                if (!YunDianTongPosOnlineServiceHelper.PostFoodKindToPosOnLine(this.Context, selectIds, token, platformParam, ref message))
                {
                    sbMsg.AppendLine("发布失败！" + message);
                    this.View.ShowErrMessage(sbMsg.ToString());
                    return;
                }
                sbMsg.AppendLine("已发布成功!" + message);
                //食品大类印机
                sbMsg.Append("大类印机发布：");
                var resultStatus = YunDianTongPosOnlineServiceHelper.PostKindPrintToPosOnLine(this.Context, selectIds, token, platformParam, ref message);
                // Result codes are 0 for nothing to send, -1 for failure (abort) and 1 for
                // success. Any other value adds no text and continues.
                switch (resultStatus)
                {
                    case 0:
                        sbMsg.AppendLine("无大类印机发布");
                        break;
                    case -1:
                        sbMsg.AppendLine("发布失败！" + message);
                        this.View.ShowErrMessage(sbMsg.ToString());
                        return;
                    case 1:
                        sbMsg.AppendLine("发布成功" + message);
                        break;
                    default:
                        break;
                }
                //印机信息
                sbMsg.Append("印机信息发布：");
                // Printer server information for the same ids. The same code handling applies.
                resultStatus = YunDianTongPosOnlineServiceHelper.PostPrintServerToPosOnLine(this.Context, selectIds, token, platformParam, "2", ref message);
                switch (resultStatus)
                {
                    case 0:
                        sbMsg.AppendLine("无印机信息发布");
                        break;
                    case -1:
                        sbMsg.AppendLine("发布失败！" + message);
                        this.View.ShowErrMessage(sbMsg.ToString());
                        return;
                    case 1:
                        sbMsg.AppendLine("发布成功" + message);
                        break;
                    default:
                        break;
                }
                // Reached only when no step returned failure. Every selected id is then marked
                // with 1, whether or not printer data existed.
                UpdateSyncPlatformStatus(selectIds.ToList(), 1);
                this.View.ShowMessage(sbMsg.ToString());
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage("发布失败！" + ex.Message);
            }
        }

        /// <summary>
        /// 更新发布状态
        /// </summary>
        /// <param name="idList"></param>
        /// <param name="status"></param>
        private void UpdateSyncPlatformStatus(List<int> idList, int status)
        {
            // Joins the ids into the IN list; for example, [3, 7] gives "IN (3,7)".
            // SyncToPosOnline calls this only with a non-empty selection.
            string ids = string.Join(",", idList);
            string sql = string.Format("UPDATE Pos_FoodKind SET FHasSendPlatform = {0} WHERE FID IN ({1})", status, ids);
            DBServiceHelper.Execute(this.Context, sql);
        }
    }
}
