/*
 * Guards and fills in a revenue bookkeeping bill while it is edited. When a food row's FFoodId
 * changes, its FDeptId is looked up from the food's kind. When a row's FLeviedTotal changes, FTax
 * and FNonTaxAmount are split off using the kind's tax rate, and the header FBillTax is
 * recomputed. Before save and submit, DataVerify checks the food, service and bill totals against
 * each other. GetRate must store the row's food id in ffoodId before rateSql is read, because the
 * query text is built from that field. The settlement entry buttons are locked or unlocked from
 * FBillStatus after binding and after the approve buttons.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System.Data;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("营收-财务记账单单据插件")]
  public class RevenueFinancialEdit: IxbeNo.DE.Core.PlugIn.AbstractCYBillPlugIn
    {
        /// <summary>
        /// Food id of the row whose rate is being looked up; GetRate sets it and rateSql reads it,
        /// so it only holds a value while a rate lookup is running.
        /// </summary>
        private string ffoodId = string.Empty;
        /// <summary>
        /// Joins the food definition to its kind and the kind's tax-rate record to fetch FTaxRate;
        /// int.Parse throws when ffoodId is empty or not numeric, and DataChanged catches that and
        /// shows it as an error.
        /// </summary>
        public string rateSql
        {
            get
            {
               return string.Format(@"SELECT c.FTaxRate  FROM POS_FOODDEF  a
  INNER JOIN POS_FOODKIND b ON a.KINDNO=b.FID
  INNER JOIN T_BD_TAXRATE c ON b.FRate=c.FID
  AND a.FOODID={0}",int.Parse(ffoodId));
            }
        }
        public override void AfterBindData(EventArgs e)
        {
            // The lock state depends on the loaded FBillStatus, so it is applied only after the
            // data is bound.
            base.AfterBindData(e);
            LockEntityButton();
        }

        public override void AfterBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterBarItemClick(e);
            // Both approve buttons can change FBillStatus, so the button lock is re-evaluated
            // after either one.
            switch (e.BarItemKey.ToUpper())
            {
                case "TBAPPROVE":  //审核
                case "TBSPLITAPPROVE":  //拆分审核
                    LockEntityButton();
                    break;
            }
        }
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            try
            {
                // e.Cancel is set only when DataVerify returns false; an exception from the check
                // is shown as a message instead.
                if (!DataVerify())
                {
                    e.Cancel = true;
                    return;
                }
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage(string.Format("保存校验失败，详细信息：{0}", ex.Message));
            }
        }
            
        /// <summary>
        /// Runs four checks in order, and the first to fail shows its message and returns false.
        /// With no food rows, nothing is checked and the bill passes. For example, food rows
        /// totalling 80, service total 20 and bill total 100 pass every check, while a bill total
        /// of 90 fails the equality check.
        /// </summary>
        private bool DataVerify()
        {
            var entity = this.View.Model.BillBusinessInfo.GetEntity("FFoodEntity");
            var entryRows = this.View.Model.GetEntityDataObject(entity);
            if (entryRows != null && entryRows.Count > 0)
            {
                // Convert.ToDecimal turns a null FLeviedTotal into 0, so empty rows add nothing to
                // the sum.
                decimal totalFoodTax = entryRows.Sum(a => Convert.ToDecimal(a["FLeviedTotal"]));
                decimal totalBillTax = Convert.ToDecimal(this.View.Model.GetValue("FTotalBillTax"));
                //食品价税合计小于等于结算方式结算金额的合计
                if (totalFoodTax > totalBillTax)
                {
                    this.View.ShowErrMessage("食品价税合计不可大于结算方式结算金额的合计。");
                    return false;
                }

                decimal totalServiceTax = Convert.ToDecimal(this.View.Model.GetValue("FTotalServiceFeeTax"));
                //食品价税合计 + 服务费价税合计=结算方式结算金额的合计，
                if (totalBillTax != totalFoodTax + totalServiceTax)
                {
                    this.View.ShowErrMessage("不符合条件：食品价税合计+服务费价税合计=结算金额合计");
                    return false;
                }

                decimal serviceFeeTax = Convert.ToDecimal(this.View.Model.GetValue("FServiceFeeTax"));
                //服务费价税合计 >= 服务费税额，
                if (serviceFeeTax > totalServiceTax)
                {
                    this.View.ShowErrMessage("服务费税额不可大于服务费价税合计");
                    return false;
                }

                // Checked last, so it only catches bills where every earlier check passed, such as
                // food rows and a service total that are all 0.
                if(totalBillTax==0)
                {
                    this.View.ShowErrMessage("账单价税合计不能为0");
                    return false;
                }
            }
            return true; 
        }

        public override void BeforeSubmit(BeforeSubmitEventArgs e)
        {
            base.BeforeSubmit(e);
            try
            {
                // Runs the same checks as save, so their messages also appear on submit.
                if (!DataVerify())
                {

                    return;
                }
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage(string.Format("提交校验失败，详细信息：{0}", ex.Message));
            }
        }

        public override void AfterEntryBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterEntryBarItemClick(e);
            try
            {
                var key = e.BarItemKey.ToUpper();
                // TBBTDELENTRY changes the set of food rows, so FBillTax is rebuilt from the rows
                // that remain.
                switch (key)
                {
                    case "TBBTDELENTRY":
                        SetFbillTac();
                        break;
                }
            }
            catch(Exception ex)
            {
                this.View.ShowErrMessage(ex.Message);
            }
        }
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            try
            {
                // Field keys are upper-cased before matching, so the cases below must be written
                // in upper case.
                switch (e.Field.Key.ToUpper())
                {
                    case "FFOODID":
                        var  foodid = GetFoodId(e);
                        // With no food chosen, the row's department is cleared rather than left at
                        // its old value.
                        if (string.IsNullOrEmpty(foodid))
                        {
                            this.View.Model.SetValue("FDeptId_id", "",e.Row);
                            this.View.UpdateView("FDeptId", e.Row);
                        }
                        else
                        {
                            //从进销存餐饮的菜肴分类/班组中获取营收中心
                            string strSql = string.Format(@"  SELECT b.DEPTID  FROM POS_FOODDEF  a
  INNER JOIN POS_FOODKIND b ON a.KINDNO=b.FID
  AND a.FOODID={0}", int.Parse(foodid));
                            var reader = DBUtils.ExecuteDynamicObject(this.Context, strSql);
                            string DeptId = string.Empty;
                            // A department is taken only when exactly one row comes back; no rows
                            // or several rows both leave the department empty.
                            if (reader != null&&reader.Count==1)
                            {
                                DeptId = reader[0]["DEPTID"] == null ? "" : reader[0]["DEPTID"].ToString();
                            }
                            else
                            {
                               DeptId = "";
                            }
                            //加载营收中心
                            DynamicObject[] model = string.IsNullOrEmpty(DeptId) ? null : BusinessDataServiceHelper.Load(this.Context, new object[] { Convert.ToInt32(DeptId) }, (MetaDataServiceHelper.Load(this.Context, "BD_Department", true) as FormMetadata).BusinessInfo.GetDynamicObjectType()); ;
                            this.View.Model.SetValue("FDeptId", model != null && model.Length > 0 ? model[0] : null, e.Row);
                            this.View.UpdateView("FDeptId", e.Row);
                        }
                        break;
                    // Computes tax = total × rate / 100 and non-tax = total − tax. For example, a
                    // total of 106 at rate 6 gives FTax 6.36 and FNonTaxAmount 99.64, after which
                    // FBillTax is recomputed from all rows.
                    case "FLEVIEDTOTAL":
                        var entity = this.View.Model.BillBusinessInfo.GetEntity("FFoodEntity");
                        var entryRow = this.View.Model.GetEntityDataObject(entity, e.Row);//明细行
                        decimal total = entryRow["FLEVIEDTOTAL"] != null ? Convert.ToDecimal(entryRow["FLEVIEDTOTAL"].ToString()) : 0;
                        var rate = GetRate(e);
                        this.View.Model.SetValue("FTax", total * Convert.ToDecimal(rate) / 100, e.Row);
                        this.View.UpdateView("FTax", e.Row);
                        this.View.Model.SetValue("FNonTaxAmount", total - total * Convert.ToDecimal(rate) / 100, e.Row);
                        this.View.UpdateView("FNonTaxAmount", e.Row);

                        var fooEntryRow = this.View.Model.GetEntityDataObject(entity);
                        SetFbillTac();
                        break;
                    case "FTOTALSERVICEFEETAX":
                        // With no organization on the bill, there is no settings row to read, so
                        // FServiceFeeTax is left unchanged.
                        if (this.View.Model.DataObject["OrgId_Id"] == null || string.IsNullOrEmpty(this.View.Model.DataObject["OrgId_Id"].ToString()))
                        {
                            return;
                        }
                        // TOP(1) returns at most one row, so Count == 1 below means the
                        // organization has a settings record with status 'C' and forbid status
                        // 'A'. ISNULL turns a missing rate into 0.
                        string sql = string.Format(@"/*dialect*/ SELECT TOP(1) ISNULL(f.FTaxRate,0) FTaxRate FROM  pos_sysset e 
 left join T_BD_TAXRATE f ON e.FSERVICETAX=f.FID
 WHERE  e.FUSEORGID={0} AND e.FDOCUMENTSTATUS='C' AND e.FFORBIDSTATUS='A' ", Convert.ToInt32(this.View.Model.DataObject["OrgId_Id"]));
                        var sysReader = DBUtils.ExecuteDynamicObject(this.Context, sql);
                        if (sysReader.Count == 1)
                        {
                            // Service fee tax = total × rate / 100; for example, 200 at rate 6
                            // gives 12. FBillTax is not recomputed here.
                            this.View.Model.SetValue("FServiceFeeTax", Convert.ToDecimal(this.View.Model.GetValue("FTotalServiceFeeTax")) * (Convert.ToDecimal(sysReader[0]["FTaxRate"]) / 100));
                        }
                        else
                        {
                            this.View.Model.SetValue("FServiceFeeTax", 0);
                        }
                        break;
                }
            }
            catch(Exception ex)
            {
                this.View.ShowErrMessage(ex.Message);
            }
        }
        /// <summary>
        /// Sets FBillTax to FServiceFeeTax plus the sum of every food row's FTax, or to
        /// FServiceFeeTax alone when there are no rows. For example, service tax 12 and row taxes
        /// 6.36 and 3 give 21.36.
        /// </summary>
        private void SetFbillTac()
        {
            try
            {
                var entity = this.View.Model.BillBusinessInfo.GetEntity("FFoodEntity");
                var entryRows = this.View.Model.GetEntityDataObject(entity);
                decimal FServiceFeeTax = Convert.ToDecimal(this.View.Model.GetValue("FServiceFeeTax"));
                if (entryRows == null || entryRows.Count == 0)
                {
                    this.View.Model.SetValue("FBillTax", FServiceFeeTax);
                }
                else
                {
                    this.View.Model.SetValue("FBillTax", FServiceFeeTax + entryRows.Sum(a => Convert.ToDecimal(a["FTax"])));
                }
                this.View.UpdateView("FBillTax");
            }
            catch (Exception ex)
            {
                // Only the message is rethrown; callers catch it and show it to the user.
                throw new Exception(ex.Message);
            }
        }

        private string GetFoodId(DataChangedEventArgs e)
        {
            var entity = this.View.Model.BillBusinessInfo.GetEntity("FFoodEntity");
            var entryRow = this.View.Model.GetEntityDataObject(entity, e.Row);
            // Returns an empty string when no food is set on the row, so callers can test for that
            // instead of null.
            var foodId = entryRow["FFoodId_id"] == null ? "" : entryRow["FFoodId_id"].ToString();
            return foodId;
        }
        private string GetRate(DataChangedEventArgs e)
        {
            var entity = this.View.Model.BillBusinessInfo.GetEntity("FFoodEntity");
            var entryRow = this.View.Model.GetEntityDataObject(entity, e.Row);
            // Must be assigned before rateSql is read on the next line, because the query text is
            // built from this field.
            ffoodId = entryRow["FFoodId_id"] == null ? "" : entryRow["FFoodId_id"].ToString();

            var reader = DBUtils.ExecuteDynamicObject(this.Context, rateSql);
            string rate = string.Empty;
            // The rate falls back to "0" unless exactly one row is found, so a food with no kind
            // or no rate produces zero tax.
            if (reader != null && reader.Count == 1)
            {
                rate = reader[0]["FTaxRate"] == null ? "" : reader[0]["FTaxRate"].ToString();
            }
            else
            {
                rate = "0";
            }
            return rate;
        }

        /// <summary>
        /// 单据审核后锁定操作
        /// </summary>
        private void LockEntityButton()
        {
            try
            {
                // FBillStatus "C" disables all six settlement entry buttons; any other status,
                // including empty, enables them.
                var FBillStatus = Convert.ToString(this.View.Model.GetValue("FBillStatus"));
                if (FBillStatus != "C")
                {
                    this.View.GetBarItem("FSettlementEntity", "tbSplitNewEntry").Enabled = true;  //拆分行
                    this.View.GetBarItem("FSettlementEntity", "tbNewEntry").Enabled = true;//下插
                    this.View.GetBarItem("FSettlementEntity", "tbInsertEntry").Enabled = true; //插行
                    this.View.GetBarItem("FSettlementEntity", "tbDelEntry").Enabled = true;  //删行
                    this.View.GetBarItem("FSettlementEntity", "tbCopyEntry").Enabled = true;  //复制行
                    this.View.GetBarItem("FSettlementEntity", "tbBatchFill").Enabled = true;  //批量填充
                }
                else  //已审核
                {
                    this.View.GetBarItem("FSettlementEntity", "tbSplitNewEntry").Enabled = false; //拆分行
                    this.View.GetBarItem("FSettlementEntity", "tbNewEntry").Enabled = false; //下插
                    this.View.GetBarItem("FSettlementEntity", "tbInsertEntry").Enabled = false; //插行
                    this.View.GetBarItem("FSettlementEntity", "tbDelEntry").Enabled = false; //删行
                    this.View.GetBarItem("FSettlementEntity", "tbCopyEntry").Enabled = false; //复制行
                    this.View.GetBarItem("FSettlementEntity", "tbBatchFill").Enabled = false; //批量填充
                }
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage(string.Format("锁定明细按钮出错！详细信息：{0}", ex.Message));
                return;
            }
        }
    }
}
