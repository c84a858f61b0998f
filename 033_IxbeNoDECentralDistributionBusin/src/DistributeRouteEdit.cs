/*
 * Edits distribution route bills and checks them when they are re-enabled. The form plugin fills a
 * row's delivery address from the chosen shop and keeps each row's start date no later than its
 * end date. It moves the current entry row up or down by rebuilding the whole entry. Before
 * saving, it rejects rows that lack dates or whose shop has overlapping validity ranges, either
 * within the bill or against other routes of the same distribution organization with forbid status
 * 'A' and document status 'C'. The operation plugin registers a header-level validator that, on
 * un-forbid, reports rows of such other routes that overlap this route's rows for the same shop
 * and organization.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Resource;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    #region 配送路线插件
    /// <summary>
    /// 配送路线插件
    /// </summary>
    [Description("配送路线插件")]
    public class DistributeRouteEdit : AbstractCYBillPlugIn
    {       
        /// <summary>
        /// 当用户在界面改变数据时触发该事件，该事件晚于值改变事件
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);

            try
            {
                // Field keys are upper-cased so the case labels match however the key is cased in
                // the metadata.
                string key = e.Field.Key.ToUpperInvariant();
                switch(key)
                {
                                                           
                    case "FSHOPID":
                        // The new value is parsed through its string form; a cleared shop gives
                        // null, which is mapped to -1 and leaves the row unchanged.
                        var shopid = e.NewValue != null ? Convert.ToInt32(e.NewValue.ToString()) : -1;
                        if (shopid == -1) return;
                        // Reads the address of the chosen organization when its forbid status is
                        // 'A' and its document status is 'C'; TOP 1 reduces any multiple localized
                        // rows to a single value.
                        string sql = string.Format(@"select TOP 1 b.FADDRESS from T_ORG_Organizations a 
LEFT JOIN T_ORG_ORGANIZATIONS_L b ON a.FORGID=b.FORGID  WHERE FFORBIDSTATUS='A' AND FDOCUMENTSTATUS='C' AND a.FORGID={0}", shopid);
                        var Address = DBUtils.ExecuteScalar<string>(this.Context, sql, "");
                        // An empty or missing address keeps whatever delivery address the row
                        // already has.
                        if (string.IsNullOrEmpty(Address)) return;

                        // The address goes to the same entry row that raised the event, and only
                        // that row of the view is refreshed.
                        this.Model.SetValue("FDeliveryAddress", Address,e.Row);
                        this.View.UpdateView("FDeliveryAddress",e.Row);
                        break;
                    case "FVALIDDATE":
                        // Both dates are needed to compare, so a row with either date blank is
                        // accepted as it is; this also covers a date that was just cleared below.
                        if(this.Model.GetValue("FValidDate",e.Row)==null || this.Model.GetValue("FInvalidDate", e.Row) == null)
                        {
                            return;
                        }
                        DateTime ValidStartDate = Convert.ToDateTime(this.Model.GetValue("FValidDate", e.Row));
                        DateTime InValidEndDate = Convert.ToDateTime(this.Model.GetValue("FInvalidDate", e.Row));
                        // Only a strictly later start is rejected, so equal dates pass. On
                        // rejection the end date is cleared rather than the start just entered: a
                        // start of the 10th against an end of the 5th keeps the 10th and blanks
                        // the end.
                        if (ValidStartDate>InValidEndDate)
                        {                            
                            this.View.ShowErrMessage(@"有效期从不能大于有效期至！", "", MessageBoxType.Advise);
                            this.Model.SetValue("FInvalidDate", null, e.Row);
                            this.View.UpdateView("FInvalidDate", e.Row);
                            return;
                        }
                        break;
                    case "FINVALIDDATE":
                        if (this.Model.GetValue("FValidDate", e.Row) == null || this.Model.GetValue("FInvalidDate", e.Row) == null)
                        {
                            return;
                        }
                        DateTime ValidStartDate1 = Convert.ToDateTime(this.Model.GetValue("FValidDate", e.Row));
                        DateTime InValidEndDate1 = Convert.ToDateTime(this.Model.GetValue("FInvalidDate", e.Row));
                        // Mirrors the start-date case: an end before the start clears the start
                        // date, which keeps the value the user just typed.
                        if (InValidEndDate1 < ValidStartDate1)
                        {
                            this.View.ShowErrMessage(@"有效期至要大于等于有效期从！", "", MessageBoxType.Advise);
                            this.Model.SetValue("FValidDate", null, e.Row);
                            this.View.UpdateView("FValidDate", e.Row);
                            return;
                        }
                        break;
                }

            }
            catch (Exception ex)
            {
                // Any exception from the three cases lands here and is shown with the same
                // address-related wording.
                this.View.ShowErrMessage(string.Format("门店携带送达地址信息出错，详细信息：{0}", ex.Message), "", MessageBoxType.Advise);
            }
        }

        /// <summary>
        /// 获取门店
        /// </summary>
        /// <param name="shopid"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetShopData(int shopid)
        {
            // Returns the id and the user-locale name of the organization when its document status
            // is 'C' and its forbid status is 'A'; the result is empty when there is no match, and
            // BeforeSave reads FNAME from its first row.
            string sql = string.Format(@"select a.FORGID,b.FNAME from T_ORG_Organizations a
                                                   LEFT JOIN T_ORG_ORGANIZATIONS_L b ON a.FORGID=b.FORGID and b.FLOCALEID={1}
                                                   where a.FDOCUMENTSTATUS='C' AND a.FFORBIDSTATUS='A' and a.FORGID = {0}", shopid, Context.UserLocale.LCID);
            return DBUtils.ExecuteDynamicObject(Context, sql);
        }

        /// <summary>
        /// 单据体行下移上移事件
        /// </summary>
        /// <param name="e"></param>
        public override void EntryBarItemClick(BarItemClickEventArgs e)
        {
            
            base.EntryBarItemClick(e);
            // Both buttons set e.Cancel at the end, whether or not a row actually moved.
            switch (e.BarItemKey.ToUpperInvariant())
            {

                case "TBSHIFTUP"://上移
                    #region 上移
                    var objUp = this.Model.DataObject;//单据对象
                    var lstUp = objUp["DistributeRouteEntity"] as DynamicObjectCollection;//配送路线
                    // The grid's current row index is used directly as an index into the entry
                    // collection read above.
                    int rowIndexUp = this.Model.GetEntryCurrentRowIndex("FDeliveryRoutesEntity");                    
                    List<DynamicObject> listUp = new List<DynamicObject>();
                    // Row 0 cannot move up, and an index of -1 (no current row) fails the same
                    // test, so the button is then only cancelled.
                    if (rowIndexUp > 0 && lstUp != null && lstUp.Count > 1)
                    {
                        var selectRowValue = lstUp[rowIndexUp];//当前行值
                        var selectRowValue_seq = Convert.ToInt32(selectRowValue["seq"]);
                        var beforeRowValue = lstUp[rowIndexUp - 1];//上一行值
                        // Swaps the seq values of the two rows. E.g. rows A, B and C with seq 1, 2
                        // and 3 and C current (index 2): C takes seq 2, B takes seq 3, the new
                        // order is A, C, B, and focus moves to index 1.
                        selectRowValue["seq"] = Convert.ToInt32(beforeRowValue["seq"]);
                        beforeRowValue["seq"] = selectRowValue_seq;
                        // Builds the reordered list: the selected row takes the slot above it, the
                        // former upper row takes the selected slot, and every other row keeps its
                        // position.
                        for (int i = 0; i < lstUp.Count; i++)
                        {
                            if (i == rowIndexUp - 1)
                                listUp.Add(selectRowValue);
                            else if (i == rowIndexUp)
                                listUp.Add(beforeRowValue);
                            else
                                listUp.Add(lstUp[i]);
                        }
                        // The rows are rebuilt rather than moved: all are deleted and re-created
                        // from the saved objects. Only the five fields set below are carried over,
                        // and the rows' existing ids are not copied.
                        this.Model.DeleteEntryData("FDeliveryRoutesEntity");
                        int rownum = 0;
                        foreach (var row in listUp)
                        {
                            // Each new row is appended, so rownum is the index of the row just
                            // created.
                            this.Model.CreateNewEntryRow("FDeliveryRoutesEntity");
                            this.Model.SetValue("Fseq", row["seq"], rownum);
                            // The shop is set by its id before the address. If setting it runs the
                            // shop lookup in DataChanged, the copied address written afterwards
                            // still wins.
                            this.Model.SetValue("FShopId", row["FShopId_id"], rownum);//门店
                            // The start date goes in while the new row's end date is still blank,
                            // so the date checks in DataChanged return early; the range is only
                            // compared once both dates are set.
                            this.Model.SetValue("FValidDate", row["FValidDate"], rownum);//有效期从
                            this.Model.SetValue("FInvalidDate", row["FInvalidDate"], rownum);//有效期止
                            this.Model.SetValue("FDeliveryAddress", row["DeliveryAddress"], rownum);//送达地址
                            rownum++;
                        }
                        this.View.UpdateView("FDeliveryRoutesEntity");
                        // Focus follows the moved row to its new position.
                        this.View.GetControl<EntryGrid>("FDeliveryRoutesEntity").SetFocusRowIndex(rowIndexUp - 1);
                    }
                    e.Cancel = true;
                    break;
                #endregion

                case "TBSHIFTDOWN"://下移
                    #region 下移                   
                    var objDown = this.Model.DataObject;//单据对象
                    var lstDown = objDown["DistributeRouteEntity"] as DynamicObjectCollection;//配送路线
                    int rowIndexDown = this.Model.GetEntryCurrentRowIndex("FDeliveryRoutesEntity");
                    List<DynamicObject> listDown = new List<DynamicObject>();
                    // Mirrors the move up: the last row cannot move down.
                    if (rowIndexDown < lstDown.Count-1 && lstDown != null && lstDown.Count > 1)
                    {
                        var selectRowValue = lstDown[rowIndexDown];//当前行值
                        var selectRowValue_seq = Convert.ToInt32(selectRowValue["seq"]);
                        var afterRowValue = lstDown[rowIndexDown + 1];//下一行值
                        // E.g. rows A, B and C with seq 1, 2 and 3 and B current (index 1): B
                        // takes seq 3, C takes seq 2, the list becomes A, C, B, and focus goes to
                        // index 2.
                        selectRowValue["seq"] = Convert.ToInt32(afterRowValue["seq"]);
                        afterRowValue["seq"] = selectRowValue_seq;
                        for (int i = 0; i < lstDown.Count; i++)
                        {
                            if (i == rowIndexDown + 1)
                                listDown.Add(selectRowValue);
                            else if (i == rowIndexDown)
                                listDown.Add(afterRowValue);
                            else
                                listDown.Add(lstDown[i]);
                        }
                        this.Model.DeleteEntryData("FDeliveryRoutesEntity");
                        int rownum = 0;
                        foreach (var row in listDown)
                        {
                            this.Model.CreateNewEntryRow("FDeliveryRoutesEntity");
                            this.Model.SetValue("Fseq", row["seq"], rownum);
                            this.Model.SetValue("FShopId", row["FShopId_id"], rownum);//门店
                            this.Model.SetValue("FValidDate", row["FValidDate"], rownum);//有效期从
                            this.Model.SetValue("FInvalidDate", row["FInvalidDate"], rownum);//有效期止
                            this.Model.SetValue("FDeliveryAddress", row["DeliveryAddress"], rownum);//送达地址
                            rownum++;
                        }
                        this.View.UpdateView("FDeliveryRoutesEntity");
                        this.View.GetControl<EntryGrid>("FDeliveryRoutesEntity").SetFocusRowIndex(rowIndexDown + 1);
                    }
                    e.Cancel = true;
                    break;
                    #endregion
            }
        }

        /// <summary>
        /// 保存前事件
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            // Every problem is collected here and shown together, so one save attempt reports all
            // failing rows instead of stopping at the first.
            OperateResultCollection operateLogs = new OperateResultCollection();
            try
            {
                //配送路线
                Entity entity = this.View.Model.BillBusinessInfo.GetEntity("FDeliveryRoutesEntity");
                var ratelst = this.View.Model.GetEntityDataObject(entity);
                #region 判断数据
                // A bill whose entry has no rows cannot be saved.
                if(ratelst.Count== 0)
                {
                    this.View.ShowErrMessage("明细不能为空!");
                    e.Cancel = true;
                    return;
                }
                foreach (var vo in ratelst)
                {
                    //判断必填
                    int dateMissing = 0;
                    // A row missing either date is reported and then skips both overlap checks,
                    // since those checks convert the dates.
                    if(vo["FValidDate"] == null || vo["FInvalidDate"] == null)
                    {
                        OperateResult result = new OperateResult();
                        result.Message = string.Format("明细第{0}行的有效期从、有效期至为必填项！", vo["seq"].ToString());
                        result.Name = ResManager.LoadKDString(string.Format("必填项:明细第{0}行", vo["seq"].ToString()), "016061000001015",SubSystemType.SCM);
                        result.SuccessStatus = false;
                        result.PKValue = "Exists";
                        operateLogs.Add(result);
                        dateMissing = 1;

                    }

                    if (dateMissing != 1)
                    {
                        // Finds another row (different seq) for the same shop whose range touches
                        // this one, with inclusive ends. Rows dated the 1st to the 10th and the
                        // 10th to the 20th overlap because they share the 10th. Such a pair is
                        // reported from both rows, and only the first clashing row is named.
                        var verDatas = ratelst.Where(a => a["seq"].ToString() != vo["seq"].ToString() && a["FShopId_id"].ToString()== vo["FShopId_id"].ToString()
                         && (Convert.ToDateTime(a["FValidDate"]) <= Convert.ToDateTime(vo["FInvalidDate"]) && Convert.ToDateTime(a["FInvalidDate"]) >= Convert.ToDateTime(vo["FValidDate"]))
                         );
                        var vers = verDatas.ToList();
                        if (vers.Count > 0)
                        {
                            // The shop name for the message comes from the database, taken from
                            // the first returned row.
                            var Shop = GetShopData(Convert.ToInt32(vo["FShopId_id"]));
                            OperateResult result = new OperateResult();
                            result.Message = string.Format("明细第{1}行与第{2}行中门店名称为{0}的有效期重复!", Shop[0]["FNAME"].ToString(),vo["seq"].ToString(), vers[0]["seq"].ToString());
                            result.Name = ResManager.LoadKDString(string.Format("验证有效期:明细第{0}行", vo["seq"].ToString()), "016061000001015",SubSystemType.SCM);
                            result.SuccessStatus = false;
                            result.PKValue = "Exists";
                            operateLogs.Add(result);
                        }
                        else
                        {
                            // Reached only when the row has both dates and no clash inside the
                            // bill; the header's distribution organization limits the database
                            // search.
                            var DistributeOrg = this.Model.GetValue("FDistributeOrgId") as DynamicObject;//配送组织
                            int FDistributeOrgId = Convert.ToInt32(DistributeOrg["Id"]);

                            // -2 marks a row without a saved entry id (null or 0) and selects the
                            // query that excludes no entry.
                            int id = -2;//分录ID
                            if (vo["Id"] != null && vo["Id"].ToString() != "0")
                            {
                                id = Convert.ToInt32(vo["Id"]);
                            }
                            string sql = string.Empty;
                            if (id != -2)
                            {
                                // Finds saved entries for the same shop, under routes of the same
                                // distribution organization with forbid status 'A' and document
                                // status 'C', whose range overlaps this row's. NOT EXISTS drops an
                                // entry only if it ends before this row starts or starts after it
                                // ends, so touching ends count. FEntryID excludes the row's own
                                // saved entry, so it does not clash with itself.
                                sql = string.Format(@"SELECT b.FNUMBER,a.FSHOPID,ol.FNAME FROM
(select m.fid,m.FSHOPID,m.FEntryID from  t_SCMS_DistributeRouteEntity m
where not exists(select * from t_SCMS_DistributeRouteEntity n where m.fentryid = n.fentryid and (n.FINVALIDDATE < '{3}' or n.FVALIDDATE > '{4}'))
) a
                                                   inner JOIN t_SCMS_DistributeRoute b ON a.FID=b.FID 
                                             inner JOIN T_ORG_ORGANIZATIONS_L ol ON a.FSHOPID=ol.FORGID AND ol.FLOCALEID={5}
                                       WHERE b.FFORBIDSTATUS='A' AND b.FDOCUMENTSTATUS='C' AND a.FSHOPID = {0} AND b.FDistributeOrgId = {1} AND a.FEntryID <> {2}", Convert.ToInt32(vo["FShopId_id"]), FDistributeOrgId, id, Convert.ToDateTime(vo["FValidDate"]).ToShortDateString(), Convert.ToDateTime(vo["FInvalidDate"]).ToShortDateString(), Context.UserLocale.LCID);
                            }
                            else
                            {
                                // Same search for a row that has no entry id yet. The FEntryID
                                // filter is dropped and the later placeholders shift down by one.
                                sql = string.Format(@"SELECT b.FNUMBER,a.FSHOPID,ol.FNAME FROM
(select m.fid,m.FSHOPID from  t_SCMS_DistributeRouteEntity m
where not exists(select * from t_SCMS_DistributeRouteEntity n where m.fentryid = n.fentryid and (n.FINVALIDDATE < '{2}' or n.FVALIDDATE > '{3}'))
) a
                                                   inner JOIN t_SCMS_DistributeRoute b ON a.FID=b.FID 
                                             inner JOIN T_ORG_ORGANIZATIONS_L ol ON a.FSHOPID=ol.FORGID AND ol.FLOCALEID={4}
                                       WHERE b.FFORBIDSTATUS='A' AND b.FDOCUMENTSTATUS='C' AND a.FSHOPID = {0} AND b.FDistributeOrgId = {1}", Convert.ToInt32(vo["FShopId_id"]), FDistributeOrgId, Convert.ToDateTime(vo["FValidDate"]).ToShortDateString(), Convert.ToDateTime(vo["FInvalidDate"]).ToShortDateString(),Context.UserLocale.LCID);
                            }
                            var vers1 = DBUtils.ExecuteDynamicObject(Context,sql);
                            // Only the first match's shop name and route number appear in the
                            // message, however many saved entries overlap.
                            if (vers1.Count() > 0)
                            {
                                OperateResult result = new OperateResult();
                                result.Message = string.Format("明细第{2}行中{0}与{1}配送路线中的{0}有效期重叠，请确认后修改！", vers1[0]["FNAME"].ToString(), vers1[0]["FNUMBER"].ToString(), vo["seq"].ToString());
                                result.Name = ResManager.LoadKDString(string.Format("验证有效期:明细第{0}行",vo["seq"].ToString()),"016061000001015",SubSystemType.SCM);
                                result.SuccessStatus = false;
                                result.PKValue = "Exists";
                                operateLogs.Add(result);
                            }
                        }
                    }
                }
                #endregion
                // Any collected result cancels the save and lists every message in the batch tips
                // dialog.
                if (operateLogs.Count > 0)
                {
                    this.View.ShowOperateResult(operateLogs, "BOS_BatchTips");
                    e.Cancel = true;
                    return;
                }
            }
            catch(Exception ex)
            {
                // An exception during the checks also cancels the save, so a check that failed
                // midway never lets the bill through.
                this.View.ShowErrMessage(string.Format("保存报错，详细信息：{0}", ex.Message), "", MessageBoxType.Advise);
                e.Cancel = true;
            }
        }   
    }
    #endregion

    #region 配送路线反禁用插件
    /// <summary>
    /// 配送路线反禁用插件
    /// </summary>
    [Description("配送路线反禁用插件")]
    public class DistributeRouteForUnForbid : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// For each bill being re-enabled, finds the entries of other routes that overlap any of
        /// this bill's entries for the same shop and distribution organization. Those other routes
        /// must have forbid status 'A' and document status 'C'. Each match becomes one error.
        /// </summary>
        internal class TakeawayValidator : AbstractValidator
        {
            public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
            {
                if (dataEntities == null || dataEntities.Length == 0)
                    return;

                foreach (ExtendedDataEntity info in dataEntities)
                {
                    // The bill id both removes the bill itself from the outer set (b.FID <> id)
                    // and picks its own entries in the EXISTS subquery.
                    int id = Convert.ToInt32(info["Id"]);//配送路线ID
                    //验证是否重复
                    string sql = string.Format(@"select FNUMBER,FNAME  from (select a.FVALIDDATE,a.FINVALIDDATE,a.FSHOPID,b.FDistributeOrgId,ol.fname,b.fnumber from t_SCMS_DistributeRouteEntity a  
inner join t_SCMS_DistributeRoute b ON a.FID=b.FID
LEFT JOIN T_ORG_ORGANIZATIONS_L ol ON a.FSHOPID=ol.FORGID AND ol.FLOCALEID={0}
WHERE b.FFORBIDSTATUS='A' AND b.FDOCUMENTSTATUS='C' AND b.FID<> {1} ) y where
 EXISTS (select * from t_SCMS_DistributeRouteEntity ai
       inner JOIN t_SCMS_DistributeRoute bi ON ai.FID=bi.FID  
        WHERE  ai.FSHOPID = y.FSHOPID AND bi.FDistributeOrgId = y.FDistributeOrgId AND bi.FID = {1}
       AND ((ai.FVALIDDATE >=y.FVALIDDATE AND ai.FVALIDDATE <= y.FINVALIDDATE) OR (ai.FINVALIDDATE >= y.FVALIDDATE AND ai.FINVALIDDATE <= y.FINVALIDDATE) or (ai.FVALIDDATE < y.FVALIDDATE AND ai.FINVALIDDATE > y.FINVALIDDATE))
        )", this.Context.UserLocale.LCID, id);
                    var vers = DBUtils.ExecuteDynamicObject(this.Context, sql);
                    // Each overlapping row adds its own error, so one bill can collect several.
                    // The same shop name fills both shop slots of the message.
                    if (vers.Count > 0)
                    {
                        foreach(var w in vers)
                        {
                            var warn = string.Format("配送路线{0}中{1}与{2}配送路线中的{3}有效期重叠，请确认后修改！", info["FNUMBER"],w["FNAME"], w["FNUMBER"], w["FNAME"]);
                            var v = new ValidationErrorInfo(
                            info.BillNo.ToString(),
                            id.ToString(),
                            info.DataEntityIndex,
                            info.RowIndex,
                            id.ToString(),
                            warn,
                            "违反唯一性",
                            ErrorLevel.Error);
                            // Each error is attached to the bill's own data entity at
                            // ErrorLevel.Error.
                            validateContext.AddError(info.DataEntity, v);
                        }
                    }
                }
            }
        }

        /// <summary>     
        /// 子类可重载此方法，完成附加的服务端校验（早于单据验证插件）     
        /// </summary>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            // EntityKey "FBillHead" hands Validate one entity per bill header rather than per
            // entry row; the validator is added before the base method runs.
            TakeawayValidator validator = new TakeawayValidator();
            validator.AlwaysValidate = true;
            validator.EntityKey = "FBillHead";    // 必需     
            e.Validators.Add(validator);
            base.OnAddValidators(e);
        }
    }
    #endregion
}
