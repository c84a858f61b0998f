/*
 * Fills and checks a canteen business-data bill. On a new bill it sets the local currency,
 * exchange-rate type, exchange rate and week number, then rebuilds two entries. FEntity gets
 * preset income indicator and income time pairs, split by department and carrying damage amounts.
 * FCostEntity gets preset indicator class and project pairs with material costs from approved meal
 * plans for the same organisation and date. In each row, F7 lists are filtered by the parent
 * field, and picking a child fills that parent back in. Changing FDate reruns the week, rate and
 * both rebuilds. Saving is blocked when another bill has the same organisation and date.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.DE.GM.Business.PlugIn
{
   /// <summary>
   /// 食堂网点营业数据表单插件
   /// </summary>
   [Description("食堂网点营业数据表单插件")]
   public class CateringMealBusinessDataEdit : AbstractBillPlugIn
   {
        /// <summary>
        /// 表单加载前
        /// </summary>
        /// <param name="e"></param>
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);
            // Hands the open arguments to a shared helper before the form opens; whatever it
            // allows or cancels is decided there.
            IxbeNo.DE.Business.DECommon.VirifyTCDHTXFeature(e);
        }

        /// <summary>
        /// 数据绑定之后
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e) {
            base.AfterBindData(e);

            // Defaults are only filled for a new bill, so an opened bill keeps its stored rows.
            // The currency and exchange type must be set before SetExchangeRate, because it
            // returns without setting a rate while FLOCALCURRID or FEXCHANGETYPEID is empty.
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                SetDefLocalCurrencyAndExchangeType();
                SetExchangeRate();
                SetFMealWeek();
                SetDefaultValueForFEntity();
                SetDefaultValueForFCostEntity();

            }
        }

        /// <summary>
        /// F7前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);

            // The key is upper-cased, so the cases match whatever casing the field key has.
            // FIDICATORPROJECT is spelled as the field key is, not as the word.
            switch (e.FieldKey.ToUpper()) {

                case "FIDICATORPROJECT":
                    //过滤指标项目
                    DynamicObject objIndicatorClass = this.View.Model.GetValue("FIndicatorClass", e.Row) as DynamicObject;
                    // Cancelling here stops an unfiltered list from opening; the user must pick
                    // the parent in the same row first.
                    if (objIndicatorClass == null)
                    {
                        this.View.ShowErrMessage("请先输入费用指标分类！");
                        e.Cancel = true;
                        return;
                    }
                    // Only assistant-data entries whose parent is the class chosen in this row are
                    // listed. A class with id X shows just the children of X.
                    e.ListFilterParameter.Filter = string.Format("FPARENTID = '{0}'", objIndicatorClass["id"].ToString());
                    break;

                case "FINCOMETIMES":
                    //过滤收入时段
                    DynamicObject objIncomeIndicators = this.View.Model.GetValue("FIncomeIndicators", e.Row) as DynamicObject;
                    if (objIncomeIndicators == null)
                    {
                        this.View.ShowErrMessage("请先输入收入指标分类！");
                        e.Cancel = true;
                        return;
                    }
                    // Same parent filter as above, with the income indicator as parent and the
                    // income times as children.
                    e.ListFilterParameter.Filter = string.Format("FPARENTID = '{0}'", objIncomeIndicators["id"].ToString());
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 值改变
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e) {

            base.DataChanged(e);
            // This is the reverse of the F7 filter: after a child is picked, its parent is looked
            // up and written into the same row, so the two fields stay consistent even when the
            // child is chosen first.
            switch (e.Field.Key.ToUpperInvariant()) { 
            
                case "FIDICATORPROJECT":
                    {
                        DynamicObject objIdicatorProject = this.View.Model.GetValue("FIdicatorProject", e.Row) as DynamicObject;
                        if (objIdicatorProject == null)
                        {
                            return;
                        }
                        // The selected entry's FENTRYID is passed as a parameter, and the returned
                        // fParentId becomes the row's class id.
                        string SQL = "SELECT fParentId FROM T_BAS_ASSISTANTDATAENTRY WHERE  FENTRYID = @FENTRYID";
                        DynamicObjectCollection objIndicatorClass = DBUtils.ExecuteDynamicObject(base.Context, SQL, null, null, CommandType.Text, new SqlParam("@FENTRYID", KDDbType.String, objIdicatorProject["id"].ToString()));
                        // If no assistant-data row matches, the class field is left as it was.
                        if (objIndicatorClass.Count() == 0) { return; }
                        this.Model.SetValue("FIndicatorClass", objIndicatorClass[0]["fParentId"].ToString(), e.Row);
                    }
                    break;

                case "FINCOMETIMES":
                    {
                        DynamicObject objIncomeTimes = this.View.Model.GetValue("FIncomeTimes", e.Row) as DynamicObject;
                        if (objIncomeTimes == null)
                        {
                            return;
                        }
                        string SQL = "SELECT fParentId FROM T_BAS_ASSISTANTDATAENTRY WHERE  FENTRYID = @FENTRYID";
                        DynamicObjectCollection objIncomeIndicators = DBUtils.ExecuteDynamicObject(base.Context, SQL, null, null, CommandType.Text, new SqlParam("@FENTRYID", KDDbType.String, objIncomeTimes["id"].ToString()));
                        if (objIncomeIndicators.Count() == 0) { return; }

                        // FIncomeTimes is one of the keys of the damage query, so the row's
                        // FDamageAmt is recomputed once both income fields are set.
                        this.Model.SetValue("FIncomeIndicators", objIncomeIndicators[0]["fParentId"].ToString(), e.Row);
                        //更新损益数
                        SetDamageAmt(e);
                    }
                    break;
                case "FDATE":
                    {
                        // The rate uses FDate as its date, so it must be recomputed here. Both
                        // entry rebuilds delete the existing rows first, so any rows typed by hand
                        // are lost on a date change.
                        SetFMealWeek();
                        SetExchangeRate();
                        SetDefaultValueForFEntity();
                        SetDefaultValueForFCostEntity();
                    }
                    break;
                case "FDEPT":
                    {
                        // The department is another key of the damage query, so a change
                        // recomputes only this row's amount.
                        SetDamageAmt(e);
                    }
                    break;
                }
        }

        /// <summary>
        /// 保存前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSave(BeforeSaveEventArgs e) {
            base.BeforeSave(e);

            // Organisation and date are checked first because the duplicate query below needs both
            // of them.
            DynamicObject FOrgIdObj = this.View.Model.GetValue("FOrgId") as DynamicObject;//食堂网点
            if (FOrgIdObj == null) {
                this.View.ShowErrMessage("食堂网点不能为空！", "", MessageBoxType.Advise);
                e.Cancel = true;
                return;
            }
            object FDateObj = this.View.Model.GetValue("FDate") ;//营业日期
            if (FDateObj == null)
            {
                this.View.ShowErrMessage("营业日期不能为空！", "", MessageBoxType.Advise);
                e.Cancel = true;
                return;
            }

            //相同食堂网点、营业日期的数据已经存在 
            string SQL = string.Format("SELECT COUNT(1) FROM T_GM_BusData WHERE FORGID={0} AND FDATE='{1}' AND fid <> {2}", Convert.ToInt32(FOrgIdObj["Id"]),Convert.ToDateTime(FDateObj).ToString("yyyy-MM-dd"), Convert.ToInt64(this.Model.DataObject["Id"]));
            // The scalar falls back to 0 when the query returns nothing, which lets the save go
            // on.
            int iCount = DBUtils.ExecuteScalar<int>(this.Context, SQL, 0);
            if (iCount>0)
            {
                this.View.ShowErrMessage("相同食堂网点、营业日期的数据已经存在！", "", MessageBoxType.Advise);
                e.Cancel = true;
                return;
            }
            //根据提交的分录计算平均餐标
            var AA = this.Model.DataObject;
            DynamicObjectCollection objFEntitys=AA["FEntity"] as DynamicObjectCollection;

            // Every FEntity row is summed. For example, amounts 300 and 500 with meal counts 40
            // and 60 give 800 / 100, and the caption reads 平均餐标(8.00).
            decimal dActualShopAmt =objFEntitys.Sum(a=> Convert.ToDecimal(a["FActualShopAmt"]));

            int iActualMealQty = objFEntitys.Sum(a =>Convert.ToInt32(a["FActualMealQty"]));

            // Only the control's caption text changes, not a stored field. With no meals the
            // parentheses are left empty, which also avoids dividing by zero.
            this.View.GetControl("FActualAverageAmt").Text=string.Format("平均餐标({0})",iActualMealQty==0 ?"": (dActualShopAmt/iActualMealQty).ToString("F2"));

        }

        /// <summary>
        /// 设置损益金额
        /// </summary>
        private void SetDamageAmt(DataChangedEventArgs e)
        {
            // Each of the four inputs (department, organisation, date, income time) must be
            // present; if any one is missing, the row's FDamageAmt is set to 0 instead of being
            // left stale.
            DynamicObject objDepart = this.View.Model.GetValue("FDept",e.Row) as DynamicObject;
            if (objDepart == null)
            {
                this.Model.SetValue("FDamageAmt", 0, e.Row);
                return;
            }
            DynamicObject FOrgIdObj = this.View.Model.GetValue("FOrgId") as DynamicObject;
            if (FOrgIdObj == null || this.View.Model.GetValue("FDate") == null)
            {
                this.Model.SetValue("FDamageAmt", 0, e.Row);
                return;
            }
            DynamicObject objIncomeTimes = this.View.Model.GetValue("FIncomeTimes", e.Row) as DynamicObject;
            if (objIncomeTimes == null)
            {
                this.Model.SetValue("FDamageAmt", 0, e.Row);
                return;
            }
            //获取损益数
            string SQL = string.Format("SELECT SUM(FAMOUNTSUM) as FAMOUNTSUM FROM T_TALNOVEL_FOODDAMAGE WHERE FDOCUMENTSTATUS='C' AND FOrgId={0} AND FDeptid={1} AND FDate='{2}' AND FIncomeTimes=@FIncomeTimes",
                Convert.ToInt32(FOrgIdObj["id"]),
                Convert.ToInt32(objDepart["id"]),
                Convert.ToDateTime(this.View.Model.GetValue("FDate")).ToShortDateString()
              );
            // Sums FAMOUNTSUM of damage documents with status 'C' for this organisation,
            // department, date and income time. Unlike GetDamageAmt, it applies no close-status
            // filter.
            DynamicObjectCollection objDamageAmts = DBUtils.ExecuteDynamicObject(base.Context, SQL, null, null, CommandType.Text, new SqlParam("@FIncomeTimes", KDDbType.String, objIncomeTimes["id"].ToString()));

            // An aggregate without GROUP BY returns one row even when nothing matches, so the
            // DBNull check below is the case that actually occurs.
            if (objDamageAmts.Count() == 0)
            {
                this.Model.SetValue("FDamageAmt",0, e.Row);
                return;
            }
            // A NULL sum becomes 0. Otherwise Convert.ToInt32 rounds the decimal to the nearest
            // integer, with halves going to even: 12.5 gives 12 and 13.5 gives 14.
            this.Model.SetValue("FDamageAmt", objDamageAmts[0]["FAMOUNTSUM"] is DBNull ? 0 : Convert.ToInt32(objDamageAmts[0]["FAMOUNTSUM"]), e.Row);


        }


        /// <summary>
        /// 设置默认的本位币、汇率类型
        /// 如果单据中食堂网点的存在对应的货币、汇率类型则去其值
        /// </summary>
        private void SetDefLocalCurrencyAndExchangeType()
        {
            // The shared helper receives this plug-in and the field keys for the organisation,
            // exchange type and local currency, and sets those fields itself.
            IxbeNo.DE.Common.DECommon.SetDefLocalCurrencyAndExchangeType(this, "FOrgId", "FEXCHANGETYPEID", "FLOCALCURRID", null, 0);
        }
        ///<summary>
        /// 设置汇率
        /// </summary>
        private void SetExchangeRate()
        {
            // Direct casts are used here. The method only proceeds when local currency, exchange
            // type and settlement currency are all set.
            DynamicObject localCurrId = (DynamicObject)this.View.Model.GetValue("FLOCALCURRID");// 本位币
            DynamicObject exchangeTypeId = (DynamicObject)this.View.Model.GetValue("FEXCHANGETYPEID");// 汇率类型
            DynamicObject settleCurrId = (DynamicObject)this.View.Model.GetValue("FSettleCurrId");// 币别
            if (localCurrId == null || exchangeTypeId == null || settleCurrId == null)
            {
                return;
            }

            int iLocalCurrencyID = Convert.ToInt32(localCurrId["Id"]);
            int iExchangeTypeID = Convert.ToInt32(exchangeTypeId["Id"]);
            int iCurrencyID = Convert.ToInt32(settleCurrId["Id"]);
            // An empty FDate maps to DateTime.MinValue, which the next check treats as "no rate
            // needed".
            DateTime iRateDate = this.View.Model.GetValue("FDate") == null ? DateTime.MinValue : (DateTime)this.View.Model.GetValue("FDate");   //取单据上的入账日期

            //判断是否要处理汇率 
            if (iLocalCurrencyID == iCurrencyID || iRateDate == DateTime.MinValue)
            {
                this.View.Model.SetValue("FExchangeRate", 1);
                return;
            }

            //自动取汇率类型折算成本位币的汇率 
            KeyValuePair<Decimal, int> exchangeRateAndDecimal = CommonServiceHelper.GetExchangeRateAndDecimal(this.Context, iCurrencyID, iLocalCurrencyID, iExchangeTypeID, iRateDate, iRateDate);
            this.View.Model.SetValue("FExchangeRate", exchangeRateAndDecimal.Key);
            //设置汇率精确度
            DecimalFieldEditor FExchangeRate = this.View.GetFieldEditor<DecimalFieldEditor>("FExchangeRate", 0);
            // The scale is applied to the FExchangeRate editor of row 0, so the displayed
            // precision follows the returned decimal count.
            FExchangeRate.Scale = Convert.ToInt16(exchangeRateAndDecimal.Value);

        }
        /// <summary>
        /// 设置周次（,1~53）
        /// </summary>
        private void SetFMealWeek()
        {
            // An empty date clears the week number rather than keeping the old one.
            if (this.Model.GetValue("FDate") == null)
            {
                this.Model.SetValue("FMealWeek", "");
                return;
            }
            // Integer division gives the week: days 1 to 6 give 1, day 7 gives 2, and days 364 to
            // 366 all give 53.
            this.Model.SetValue("FMealWeek", (Convert.ToDateTime(this.Model.GetValue("FDate")).DayOfYear / 7 + 1).ToString());
        }

        /// <summary>
        /// 设置单表头中的分录
        /// </summary>
        private void SetDefaultValueForFEntity()
        {
            //获取预置分录数据
            string SQL = string.Format(@"SELECT a.FENTRYID as fID,b.FENTRYID AS FENTRYID FROM T_BAS_ASSISTANTDATAENTRY a 
INNER JOIN T_BAS_ASSISTANTDATAENTRY b ON a.FENTRYID=b.FPARENTID
WHERE a.fid='5dae568da3928a' ORDER BY a.FNUMBER,b.FNUMBER");

            // Each result row is one pair: a parent entry of the fixed assistant-data group (fID)
            // and one of its children (FENTRYID), ordered by parent number and then child number.
            // If there are none, the method returns before deleting anything, so the existing rows
            // stay.
            DynamicObjectCollection dycols = DBUtils.ExecuteDynamicObject(this.Context, SQL);
            if (dycols.Count() == 0)
            {
                return;
            }

            //食堂网点
            DynamicObject FOrgIdObj = this.View.Model.GetValue("FOrgId") as DynamicObject;
            // Both queries are skipped while the canteen is empty, and the rows are then built
            // as for an organisation without department rows.
            DynamicObjectCollection objDepts = FOrgIdObj == null ? null : GetDeptFromIndicators(FOrgIdObj);//获取指标中的部门和对应的餐次
            DynamicObjectCollection objDamageAmts = FOrgIdObj == null ? null : GetDamageAmt(FOrgIdObj);//获取餐费损益

            //先删除原来的分录
            this.Model.DeleteEntryData("FEntity");

            // New rows are added straight into the data object's FEntity collection. They only
            // appear after the UpdateView call at the end.
            var AA = this.Model.DataObject;
            DynamicObjectCollection objFEntitys = AA["FEntity"] as DynamicObjectCollection;
            Entity Entities = this.View.BillBusinessInfo.GetEntity("FEntity");
            // Without department rows, each pair becomes one row, numbered 1 to n, with no
            // department and no damage amount.
            if (objDepts == null || objDepts.Count() == 0)
            {
                for (int i = 0; i < dycols.Count(); i++)
                {
                    var newRow = new DynamicObject(Entities.DynamicObjectType);
                    newRow["Seq"] = i + 1;
                    CommonSetRow(dycols, i, newRow);
                    objFEntitys.Add(newRow);
                }
            }
            else
            {
                // Seq runs on across all pairs. For example, with three pairs where the first
                // matches two departments and the others match none, four rows are created,
                // numbered 1 to 4.
                int iRowNumber = 1;
                for (int i = 0; i < dycols.Count(); i++)
                {
                    // A department attaches to a pair only when the pair's child id equals one of
                    // the fixed mealtimes tags produced by GetDeptFromIndicators.
                    var acountPosObjs = objDepts.Where(p => p["mealtimes"].ToString() == dycols[i]["FENTRYID"].ToString());
                    if (acountPosObjs.Count() > 0)
                    {
                        foreach (var item in acountPosObjs)
                        {
                            // objDamageAmts is not null here, because department rows only exist
                            // when an organisation is set. The match uses the income time and
                            // department ids, compared as strings.
                            var damageRow = objDamageAmts.Where(p => p["FIncomeTimes"].ToString() == dycols[i]["FENTRYID"].ToString() && p["FDeptid"].ToString() == item["FDept"].ToString()).FirstOrDefault();
                            var newRow = new DynamicObject(Entities.DynamicObjectType);
                            newRow["Seq"] = iRowNumber;
                            CommonSetRow(dycols, i, newRow);
                            newRow["FDept_Id"] = Convert.ToInt32(item["FDept"]);
                            newRow["FDept"] = CommonServiceHelper.GetDynamicObjectValue(base.Context, "FDept", item["FDept"].ToString(), this.View.BusinessInfo);
                            // With no matching damage group the row gets 0; otherwise the grouped
                            // sum is converted with Convert.ToInt32.
                            newRow["FDamageAmt"] = damageRow == null ? 0 : Convert.ToInt32(damageRow["FAMOUNTSUM"]);
                            objFEntitys.Add(newRow);
                            iRowNumber++;
                        }
                    }
                    else {
                        // A pair with no matching department still gets one row, so every preset
                        // pair appears at least once.
                        var newRow = new DynamicObject(Entities.DynamicObjectType);
                        newRow["Seq"] = iRowNumber;
                        CommonSetRow(dycols, i, newRow);
                        objFEntitys.Add(newRow);
                        iRowNumber++;
                    }
 
                }
            }

            //刷新分录
            this.View.UpdateView("FEntity");
        }
        /// <summary>
        /// Sets both the _Id value and the loaded reference object for the income indicator and the
        /// income time of pair i, so the row displays the names and not just the ids.
        /// </summary>
        private void CommonSetRow(DynamicObjectCollection dycols,int i, DynamicObject newRow) {
            //餐次
            newRow["FIncomeIndicators_Id"] = dycols[i]["fID"].ToString();
            newRow["FIncomeIndicators"] = CommonServiceHelper.GetDynamicObjectValue(base.Context, "FIncomeIndicators", dycols[i]["fID"].ToString(), this.View.BusinessInfo);
            //餐段
            newRow["FIncomeTimes_Id"] = dycols[i]["FENTRYID"].ToString();
            newRow["FIncomeTimes"] = CommonServiceHelper.GetDynamicObjectValue(base.Context, "FIncomeTimes", dycols[i]["FENTRYID"].ToString(), this.View.BusinessInfo);

        }

        /// <summary>
        /// 获取损益表数据
        /// </summary>
        /// <param name="FOrgIdObj"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetDamageAmt(DynamicObject FOrgIdObj)
        {
            // Returns one summed row per income time and department, for damage documents with
            // status 'C' and close status 'A'. A single query covers every row being built.
            string SQL = string.Format(@"SELECT FIncomeTimes,FDeptid,SUM(FAMOUNTSUM) AS FAMOUNTSUM FROM T_TALNOVEL_FOODDAMAGE WHERE FDOCUMENTSTATUS='C' AND FCLOSESTATUS='A' AND FOrgId={0} AND FDate='{1}' GROUP BY FIncomeTimes,FDeptid"
                , Convert.ToInt32(FOrgIdObj["Id"])
                , Convert.ToDateTime(this.View.Model.GetValue("FDate")).ToShortDateString()
                );

            // The caller matches the FIncomeTimes and FDeptid columns against each new row.
            return DBUtils.ExecuteDynamicObject(base.Context, SQL);
        }

        /// <summary>
        /// 查询对应的指标餐次餐段信息
        /// </summary>
        /// <param name="FOrgIdObj"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetDeptFromIndicators(DynamicObject FOrgIdObj)
        {
            // Each of the five meal-time entry tables is joined to its indicator header and tagged
            // with its own fixed mealtimes value. Rows are then kept for this organisation with
            // document status 'C' and forbid status 'A'. GROUP BY leaves one row per department
            // and tag.
            string SQL = string.Format(@"SELECT FUSEORGID,FDept,mealtimes FROM (SELECT FUSEORGID,FDOCUMENTSTATUS,FFORBIDSTATUS,FDept,'5dae59baa39292' AS mealtimes FROM T_DE_CMIndicators a
            INNER JOIN T_DE_CMMealTimesEntity b ON a.FID=b.fid
            UNION ALL
            SELECT FUSEORGID,FDOCUMENTSTATUS,FFORBIDSTATUS,FDept,'5dae5a0ea39294' AS mealtimes FROM T_DE_CMIndicators a
            INNER JOIN T_DE_CMMealTimesLunEntity b ON a.FID=b.fid
            UNION ALL
            SELECT FUSEORGID,FDOCUMENTSTATUS,FFORBIDSTATUS,FDept,'5dae5a2aa39296' AS mealtimes FROM T_DE_CMIndicators a
            INNER JOIN T_DE_CMMealTimesTalnovelEntity b ON a.FID=b.fid
            UNION ALL
            SELECT FUSEORGID,FDOCUMENTSTATUS,FFORBIDSTATUS,FDept,'5dae5a6ba39298' AS mealtimes FROM T_DE_CMIndicators a
            INNER JOIN T_DE_CMMealTimesYxOEntity b ON a.FID=b.fid
            UNION ALL
            SELECT FUSEORGID,FDOCUMENTSTATUS,FFORBIDSTATUS,FDept,'5dae5a84a3929a' AS mealtimes FROM T_DE_CMIndicators a
            INNER JOIN T_DE_CMMealTimesYxTEntity b ON a.FID=b.fid )t
            WHERE t.FUSEORGID={0} AND t.FDOCUMENTSTATUS='C' AND t.FFORBIDSTATUS='A' GROUP BY FUSEORGID,FDept,mealtimes", Convert.ToInt32(FOrgIdObj["Id"]));

            return DBUtils.ExecuteDynamicObject(base.Context, SQL);
        }

        /// <summary>
        /// 设置FCostEntity分录
        /// </summary>
        private void SetDefaultValueForFCostEntity()
        {
            //获取预置分录数据
            string SQL = string.Format(@"SELECT a.FENTRYID as fID,b.FENTRYID AS FENTRYID FROM T_BAS_ASSISTANTDATAENTRY a 
INNER JOIN T_BAS_ASSISTANTDATAENTRY b ON a.FENTRYID=b.FPARENTID
WHERE a.fid='5da7c7f4d69151' ORDER BY a.FNUMBER,b.FNUMBER");

            // Same preset-pair query as for FEntity, but for another assistant-data group. An
            // empty result leaves FCostEntity untouched.
            DynamicObjectCollection dycols = DBUtils.ExecuteDynamicObject(this.Context, SQL);
            if (dycols.Count() == 0)
            {
                return;
            }

            // Costs are read before the old rows are deleted. It returns null when no organisation
            // is selected.
            DynamicObjectCollection objCosts = getMatiralCostFromCealPlan();

            //先删除原来的分录
            this.Model.DeleteEntryData("FCostEntity");

            var AA = this.Model.DataObject;
            DynamicObjectCollection objFEntitys = AA["FCostEntity"] as DynamicObjectCollection;
            Entity Entities = this.View.BillBusinessInfo.GetEntity("FCostEntity");

            // One row per pair, numbered from 1 in query order; no department split is applied to
            // this entry.
            for (int i = 0; i < dycols.Count(); i++)
            {
                var newRow = new DynamicObject(Entities.DynamicObjectType);
                newRow["Seq"] = i + 1;
                newRow["FIndicatorClass_Id"] = dycols[i]["fID"].ToString();
                newRow["FIndicatorClass"] = CommonServiceHelper.GetDynamicObjectValue(base.Context, "FIndicatorClass", dycols[i]["fID"].ToString(), this.View.BusinessInfo);
                //指标项目
                newRow["FIdicatorProject_Id"] = dycols[i]["FENTRYID"].ToString();
                newRow["FIdicatorProject"] = CommonServiceHelper.GetDynamicObjectValue(base.Context, "FIdicatorProject", dycols[i]["FENTRYID"].ToString(), this.View.BusinessInfo);
                // The project ids listed below set IsCalcute to 0, and every other project gets 1.
                switch ((dycols[i]["FENTRYID"].ToString()))
                {
                    //是否计算 运费、采购保鲜模具费、快递费、手续费、包装费、外卖配送、煤气费、电费、水费
                    //5daa7daba64511	5daa7dd1a64513	5daa7d95a6450f	5daa7d79a6450d	5daa7e4ea6451b	5daa8002a64537	5daa813aa64547	5dae6f6ea392c8	5dae6ec6a392c4
                    case "5daa7daba64511":
                    case "5daa7dd1a64513":
                    case "5daa7d95a6450f":
                    case "5daa7d79a6450d":
                    case "5daa7e4ea6451b":
                    case "5daa8002a64537":
                    case "5daa813aa64547":
                    case "5dae6f6ea392c8":
                    case "5dae6ec6a392c4":
                        newRow["IsCalcute"] = 0;
                        break;
                    default:
                        newRow["IsCalcute"] = 1;
                        break;
                }
                //fAmount
                var tmpObject = objCosts == null ? null : objCosts.Where(p => p["FIDICATORPROJECT"].ToString() == dycols[i]["FENTRYID"].ToString()).FirstOrDefault();
    
                // objCosts is null when no canteen is selected, and the row then gets 0.
                newRow["FCostAmt"] =tmpObject == null ?0 : Convert.ToDecimal(tmpObject["famount"]);

                // Rows go directly into the FCostEntity collection, and the UpdateView call after
                // the loop makes them visible.
                objFEntitys.Add(newRow);
            }

            //刷新分录
            this.View.UpdateView("FCostEntity");
        }

        /// <summary>
        /// 获取菜谱计划中主材费用
        /// </summary>
        /// <returns></returns>
        private DynamicObjectCollection getMatiralCostFromCealPlan()
        {
            // A null return here is what makes every cost row fall back to 0.
            DynamicObject FOrgIdObj = this.View.Model.GetValue("FOrgId") as DynamicObject;//食堂网点
            if (FOrgIdObj == null) {
                return null;
            }
            // Sums famount per indicator project over the material rows of meal plans with status
            // 'C' and cancel status 'A' whose FCateringDate equals FDate. Blank projects are
            // excluded so that every result can be matched to a project id.
            string SQL = string.Format(@"   SELECT b.FIDICATORPROJECT,SUM(b.famount) AS famount FROM T_GM_CateringMealPlan a 
                             INNER JOIN T_GM_CateringMealPlanMaterial b ON a.FID=b.fid
                             WHERE  a.FOrgId={0} AND a.FCateringDate='{1}' AND ISNULL(b.FIDICATORPROJECT,'') <> ''  AND  a.FDOCUMENTSTATUS='C' AND A.FCANCELSTATUS='A'
                             GROUP BY FIDICATORPROJECT"
                                        , Convert.ToInt32(FOrgIdObj["Id"])
                                        , Convert.ToDateTime(this.View.Model.GetValue("FDate")).ToShortDateString()
                                        );
            // The caller takes the first result whose FIDICATORPROJECT equals a row's project id.
            return DBUtils.ExecuteDynamicObject(base.Context, SQL);
        }

    }
}
