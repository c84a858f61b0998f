/*
 * Adds client-side rules to a POS sales bill form. Before a save, it finds entry foods with no
 * default material definition and asks whether to go on, re-running the save on Yes. After a
 * successful save, it reloads the bill. Costed feel quantities above the food quantity are
 * rejected, and currency or date changes recompute the exchange rate. A push is cancelled when no
 * warehouse can be resolved or the business date is within a stock closing period.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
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
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM.Args;
using IxbeNo.DE.Common;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.DE.ServiceHelper.Stock;
using IxbeNo.SCM.Business;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    public class POSSalesBillEdit : AbstractCYBillPlugIn
    {
        /// <summary>
        /// Bypass flag for the missing-cost-card prompt in BeforeSave. It is true only while the
        /// Yes answer re-runs Save.
        /// </summary>
        private bool ignoreNonFoodCard = false;
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);

            var entryCol = this.Model.DataObject["DINPOSSalesBillEntry"] as DynamicObjectCollection;
            // Entries without a food give id 0, which stays in the distinct list. The list is
            // empty only when the entry has no rows.
            var foodIdLst = entryCol.Select(p => CommonExpand.GetDynamicValue<long>(p, "FFOODID_Id", 0)).Distinct().ToList();
            if (foodIdLst.Count == 0) return;
            //获取单据体食品未设置成本卡的信息
            var nonFoodCardItem = GetNonFoodCardItem(foodIdLst);
            // The prompt is asynchronous; this save is cancelled and, if the user chooses to
            // ignore, the save is run again without the prompt.
            if (nonFoodCardItem.Count > 0 && !ignoreNonFoodCard)
            {
                e.Cancel = true;
                StringBuilder sb = new StringBuilder();
                foreach (var item in nonFoodCardItem)
                {
                    // Names are wrapped in brackets and comma-joined. For example, foods A and B
                    // give "[A],[B]" once the trailing comma is trimmed.
                    sb.AppendFormat("[{0}],", item["FNAME"]);
                }
                string names = sb.ToString().TrimEnd(',');
                this.View.ShowMessage(string.Format("存在无默认食品成本卡的食品{0}，是否忽略?", names), MessageBoxOptions.YesNo, new Action<MessageBoxResult>((msgResult) =>
                {
                    if (msgResult == MessageBoxResult.No)
                    {
                        e.Cancel = true;
                        return;
                    }
                    // Setting the flag before InvokeFormOperation lets the nested BeforeSave pass
                    // this check. The finally block resets it even if Save throws, so the next
                    // manual save prompts again.
                    ignoreNonFoodCard = true;
                    try
                    {
                        this.View.InvokeFormOperation("Save");
                    }
                    finally
                    {
                        ignoreNonFoodCard = false;
                    }
                }), "", MessageBoxType.Notice);
            }
        }
        /// <summary>
        /// 保存成功后重新加载单据数据
        /// </summary>
        public override void AfterSave(AfterSaveEventArgs e)
        {
            // The bill is reloaded by its primary key only after a successful save. This replaces
            // the model's data object so the form shows the stored data, and then FEntity1 and
            // FMaterialDetailEntity are redrawn.
            if (e.OperationResult.IsSuccess)
            {
                string[] ids = new string[] { this.View.Model.GetPKValue().ToString() };
                FormMetadata bcMeta = MetaDataServiceHelper.Load(Context, "DE_POSSalesBill") as FormMetadata;
                DynamicObject[] dos = BusinessDataServiceHelper.Load(Context, ids, bcMeta.BusinessInfo.GetDynamicObjectType());
                this.View.Model.DataObject = dos.FirstOrDefault();
                this.View.UpdateView("FEntity1");
                this.View.UpdateView("FMaterialDetailEntity");
            }
            base.AfterSave(e);
        }
        /// <summary>
        /// 控制口味的录入数量
        /// </summary>
        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            base.BeforeUpdateValue(e);
            // Only the food quantity and feel quantity fields are checked. Edits to any other
            // field pass straight through.
            if (e.Key != "FQty" && e.Key != "FFeelQty") return;
            Entity entryEntity = View.BusinessInfo.GetEntryEntity("FEntity");
            var Entity = View.Model.GetEntityDataObject(entryEntity);
            // The current FEntity row is the food being checked. The current FSubEntry index marks
            // which feel row is being edited.
            int currentRowIndex = Model.GetEntryCurrentRowIndex("FEntity");
            int currentSubRowIndex = Model.GetEntryCurrentRowIndex("FSubEntry");
            var dyObj = Entity[currentRowIndex];
            var foodQty = 0.0m;//数量
            var specQty = 0.0m;//基本规格量用完
            if (e.Key == "FQty")
            {
                // Editing FQty checks against the new value. Editing FFeelQty uses the stored FQty
                // rounded to a whole number, so 2.6 becomes 3.
                foodQty = Convert.ToDecimal(e.Value);
            }
            else if (e.Key == "FFeelQty")
            {
                foodQty = (decimal)Convert.ToInt64(dyObj["FQty"]);
            }
            var subEntryCol = dyObj["TALNOVEL_POSSalesBillSubEntry"] as DynamicObjectCollection;
            for (int i = 0; i < subEntryCol.Count; i++)
            {
                var row = subEntryCol[i];
                // The scan stops at the first sub-row without a feel, so later rows are not
                // counted.
                if (row["FeelId"] == null) break;
                var feelRow = row["FeelId"] as DynamicObject;
                // Only feels marked as costed with a positive spec cost ratio add their quantity.
                if (Convert.ToBoolean(feelRow["FIsCost"]) && Convert.ToDecimal(feelRow["FSpecCostRatio"]) > 0)
                {
                    specQty += Convert.ToDecimal(row["FeelQty"]);
                    if (e.Key == "FFeelQty" && currentSubRowIndex == i)
                    {
                        // For the sub-row being edited, the new quantity replaces the stored one.
                        // With food qty 2 and costed feels of 1 and 1, changing the second to 2
                        // gives 1+1+(2-1)=3, which exceeds 2 and cancels the edit.
                        specQty += Convert.ToDecimal(e.Value) - Convert.ToDecimal(row["FeelQty"]);
                    }
                }
            }
            if (specQty > foodQty)
            {
                //包含规格比率的口味要求数量大于对应食品数量！
                this.View.ShowErrMessage(ResManager.LoadKDString("包含规格比率的口味要求不能大于对应食品数量！", "016061000005408", Kingdee.BOS.Resource.SubSystemType.POS, new object[0]), "", MessageBoxType.Notice);
                e.Cancel = true;
            }

        }
        /// <summary>
        /// 字段值变化后重新计算汇率
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Keys are upper-cased, so matching ignores the case used in the form metadata.
            switch (e.Field.Key.ToUpper())
            {
                case "FLOCALCURRID":
                case "FEXCHANGETYPEID":
                case "FSETTLECURRID":
                case "FBUSINESSDATE":
                    SetExchangeRate();
                    break;
                default: break;
            }
        }

        public override void AfterCreateModelData(EventArgs e)
        {
            // Defaults apply only to new bills whose CreateFrom is not Turnover, so bills opened
            // for editing keep their stored currencies.
            if (View.OpenParameter.Status == OperationStatus.ADDNEW && View.OpenParameter.CreateFrom != CreateFrom.Turnover)
            {
                SetDefault();
            }
        }
        /// <summary>
        /// 下推前校验组织仓库
        /// </summary>
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            switch (e.Operation.FormOperation.Operation.ToUpper())
            {
                case "PUSH":
                    //1.判断销售组织下是否有仓库
                    var orgObj = this.Model.GetValue("FOrgId") as DynamicObject;
                    long orgId = Convert.ToInt64(orgObj["Id"]);
                    // This fetches the organizations related to the sales organization for
                    // relationship type 2020. The first one, if any, is used as the stock
                    // organization.
                    var stockObjs = Kingdee.BOS.ServiceHelper.OrganizationServiceHelper.GetOrgByBizRelationship(this.Context, orgId, 2020L);
                    string stockOrgName = null;
                    if (stockObjs == null || stockObjs.Count() == 0)
                    {
                        // With no related organization, the department must carry a non-zero
                        // Fbase_Id. Otherwise the push is cancelled with the department's name.
                        // When the id is present, control falls through to the closing-date check.
                        var deptObj = this.Model.GetValue("FDeptId") as DynamicObject;
                        long deptId = CommonExpand.GetDynamicValue<long>(deptObj, "Fbase_Id", 0);
                        if (deptId == 0)
                        {
                            var deptName = CommonExpand.GetDynamicValue<LocaleValue>(deptObj, "Name", null).ToString();
                            this.View.ShowErrMessage(string.Format("部门【{0}】未维护仓库信息，请确认！", deptName), "", MessageBoxType.Notice);
                            e.Cancel = true;
                            return;
                        }
                    }
                    else
                    {
                        StringBuilder result = new StringBuilder();
                        //2.获取销售组织下第一个仓库组织
                        long stockOrgId = Convert.ToInt64(stockObjs[0]);
                        //查找组织下的默认仓库
                        int defaultStockId = StockServiceHelper.GetStockID(this.Context, stockOrgId, orgId);
                        // When a default warehouse is found, the warehouse check is done and only
                        // the closing date check below remains.
                        if (defaultStockId > 0) goto CheckCloseDate;
                        long cuurid = Convert.ToInt64(((DynamicObject)this.View.Model.DataObject)["Id"]);
                        var ids = new List<long>() { cuurid };
                        // Otherwise this fetches the bill's materials that have no default
                        // warehouse in the stock organization. Their organization name and
                        // material numbers build a two-line error that cancels the push.
                        var dos = StockServiceHelper.GetNonDefaultStockMat(this.Context, stockOrgId, ids);
                        // No materials missing a default warehouse also goes straight to the
                        // closing date check.
                        if (dos == null || dos.Count == 0) goto CheckCloseDate;
                        //获取仓储组织名称
                        stockOrgName = CommonExpand.GetDynamicValue<string>(dos.First(), "OrgName", null);
                        result.AppendLine(string.Format("组织【{0}】已设置委托扣库，但未设置受托组织【{1}】下对应组织为自己的仓库!", orgObj["Name"].ToString(), stockOrgName));
                        result.AppendLine(string.Format("且受托组织【{0}】下物料【{1}】未设置默认仓库!", stockOrgName, string.Join(",", dos.Select(p => CommonExpand.GetDynamicValue<string>(p, "MatNumber", null)))));
                        if (result.Length > 0)
                        {
                            e.Cancel = true;
                            this.View.ShowErrMessage(result.ToString(), "", MessageBoxType.Notice);
                            return;
                        }
                    }
                    //3.营业日期是否超过该组织的关账日期
                    CheckCloseDate:
                    long id = Convert.ToInt64(this.View.Model.DataObject["Id"]);
                    // The closing-date check runs only for a saved bill with a non-zero Id. The
                    // query returns the bill number when the business date is on or before the
                    // latest STK closing date of the bill's organization. A closing date of the
                    // 31st and a business date of the 31st blocks the push.
                    if (id != 0)
                    {
                        string sql = string.Format(@"SELECT DISTINCT FBILLNO FROM T_TALNOVEL_POSSalesBill a 
                                            INNER JOIN (SELECT forgid, max(fclosedate) as fclosedate from t_stk_closeprofile where fcategory = 'STK' group by forgid) b ON a.FORGID=b.forgid AND a.FBUSINESSDATE <= b.fclosedate
                                             where fid = {0}", id);
                        var result = DBUtils.ExecuteDynamicObject(Context, sql);
                        if (result.Count > 0)
                        {
                            this.View.ShowErrMessage("当前单据营业日期超过当前组织的库存关账日期，不可下推！", "", MessageBoxType.Notice);
                            e.Cancel = true;
                        }
                    }
                    break;
                default: break;
            }
        }
        #region 方法
        /// <summary>
        /// 设置默认币别和汇率类型和汇率
        /// </summary>
        private void SetDefault()
        {
            // The args name the organization, exchange type, local currency and settlement
            // currency fields that SetDefCurrencyAndExchangeType fills. The rate is then computed
            // from those values.
            GetLocalCurrencyArgs args = new GetLocalCurrencyArgs("1", "FOrgId", "FExchangeTypeId", "FLOCALCURRID", "FSettleCurrId", "", "");
            SCMCommon.SetDefCurrencyAndExchangeType(this, args);
            SetExchangeRate();
        }
        /// <summary>
        /// 设置汇率
        /// </summary>
        private void SetExchangeRate()
        {
            DynamicObject localCurr = (DynamicObject)this.View.Model.GetValue("FLocalCurrId");
            DynamicObject rateType = (DynamicObject)View.Model.GetValue("FExchangeTypeId");
            DynamicObject settleCurr = (DynamicObject)View.Model.GetValue("FSettleCurrId");
            // Until all three references are set, nothing changes and the rate keeps its current
            // value.
            if (localCurr == null || rateType == null || settleCurr == null) return;
            int localCurrId = Convert.ToInt32(localCurr["Id"]);
            int rateTypeId = Convert.ToInt32(rateType["Id"]);
            int settleCurrId = Convert.ToInt32(settleCurr["Id"]);
            DateTime currentDate = View.Model.GetValue("FBusinessDate") == null ? DateTime.MinValue : (DateTime)View.Model.GetValue("FBusinessDate");
            // The same currency on both sides, or no business date, gives a rate of 1 without a
            // lookup.
            if (localCurrId == settleCurrId || currentDate == DateTime.MinValue)
            {
                View.Model.SetValue("FExchangeRate", 1);
                return;
            }
            // The rate converts from settlement currency to local currency, with the business date
            // passed as both ends of the date range.
            KeyValuePair<decimal, int> exchangeRateDecimal = IxbeNo.DE.ServiceHelper.CommonServiceHelper.GetExchangeRateAndDecimal(
                 this.Context,
                 settleCurrId,
                 localCurrId,
                 rateTypeId,
                 currentDate,
                 currentDate
             );
            this.View.Model.SetValue("FExchangeRate", exchangeRateDecimal.Key);
            // The returned decimal count sets the display scale of the rate editor at row 0. A
            // result of (7.1234, 4) shows 7.1234 with four decimals.
            this.View.GetFieldEditor<DecimalFieldEditor>("FExchangeRate", 0).Scale = Convert.ToInt16(exchangeRateDecimal.Value);
        }
        /// <summary>
        /// 获取单据体中食品未设置成本卡的数据
        /// </summary>
        private DynamicObjectCollection GetNonFoodCardItem(List<long> foodIdLst)
        {
            // The food ids go in as one table-valued parameter split by fn_StrSplit, and their
            // count appears only in the cardinality hint. A food is returned when no material
            // definition for it is flagged default and matches the document and forbid status
            // filters.
            var sql = string.Format(@"SELECT PFL.FOODID,PFL.FNAME
FROM POS_FoodDEF_L PFL
INNER JOIN (select /*+ cardinality(b {0})*/ fid from table(fn_StrSplit(@FID,',',1)) b) ST ON ST.FID = PFL.FOODID
WHERE NOT EXISTS(SELECT 1 FROM POS_FoodMaterialDef ST
				WHERE ST.FFoodId = PFL.FOODID AND ST.FDOCUMENTSTATUS = 'C' AND ST.FFORBIDSTATUS = 'A' AND ST.FISDEFAULT = 1)", foodIdLst.Count());
            List<SqlParam> act = new List<SqlParam>();
            act.Add(new SqlParam("@FID", KDDbType.udt_inttable, foodIdLst.ToArray()));
            return DBUtils.ExecuteDynamicObject(Context, sql, null, null, CommandType.Text, act.ToArray());
        }
        #endregion
    }
}
