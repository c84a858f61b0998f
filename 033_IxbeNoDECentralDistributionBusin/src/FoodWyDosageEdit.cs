/*
 * Limits and fills the food rows of entry FFoodWyDosageEntry by the department on each row. A new
 * bill that is not a copy gets its default currency and exchange-type fields from SetDefault. When
 * a food is picked in the lookup dialog or typed in by number, the list is filtered to foods with
 * forbid status 'A' and document status 'C' whose kind belongs to that row's department. If the
 * row has no department, the choice is cancelled with advice. Choosing several departments or
 * foods at once is spread over rows by a batch service helper, after which the grid is redrawn and
 * focus returns to the starting row.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.Core.SCM.Args;
using IxbeNo.DE.ServiceHelper;
using IxbeNo.SCM.ServiceHelper;
using IxbeNo.SCM.Stock.Business.PlugIn;
using System;
using System.ComponentModel;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using IxbeNo.SCM.Business;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("食品万元用量表单据插件")]
    public class FoodWyDosageEdit : AbstractCYBillPlugIn
    {
        public override void AfterCreateModelData(EventArgs e)
        {
            // Defaults are set only for a newly added bill; a copied bill keeps the currency
            // fields it was copied with.
            if (View.OpenParameter.Status == Kingdee.BOS.Core.Metadata.OperationStatus.ADDNEW && View.OpenParameter.CreateFrom != Kingdee.BOS.Core.Metadata.CreateFrom.Copy)
            {
                this.SetDefault();
            }
        }

        /// <summary>
        /// 重写BeforeF7Select事件
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            try
            {
                // Upper-casing makes the key match regardless of case, so "FFoodId" also takes
                // this branch.
                string fieldKey = e.FieldKey.ToUpperInvariant();
                if (fieldKey != null && fieldKey == "FFOODID")
                {
                    // The department is read from the same row as the food (e.Row), so each row is
                    // filtered by its own department.
                    DynamicObject department = Model.GetValue("FDepartmentId", e.Row) as DynamicObject;
                    if (department == null)
                    {
                        View.ShowErrMessage("请先输入部门的内容！", "", MessageBoxType.Advise);
                        e.Cancel = true;
                        // This early return also skips base.BeforeF7Select at the end of the
                        // method.
                        return;
                    }
                    // Example: a department with id 1001 gives a filter that keeps only foods
                    // whose kind row has DEPTID = 1001.
                    long departmentId = Convert.ToInt64(department["id"]);
                    // Assigning Filter replaces any filter already on the list parameter instead
                    // of adding to it.
                    e.ListFilterParameter.Filter = string.Format(@"FOODID in (SELECT DISTINCT PFD.foodid FROM POS_FOODDEF PFD
 INNER JOIN POS_FOODKIND PFK ON PFK.fid = PFD.KindNo 
 WHERE PFD.FFORBIDSTATUS = 'A' AND PFD.FDOCUMENTSTATUS = 'C' AND 
 PFK.DEPTID = {0})", departmentId);
                    F7FilterHasChosenCommon f7FilterHasChosenCommon = new F7FilterHasChosenCommon();
                    // This is the lookup path, so the helper gets the F7 args and null in place of
                    // update args, the reverse of BeforeUpdateValue.
                    f7FilterHasChosenCommon.SetNoUniqe(this.View, null, e, "FFoodWyDosageEntry", "FOODID");
                }
            }
            catch (Exception ex)
            {
                // The exception is shown as a notice and swallowed, so base.BeforeF7Select below
                // still runs.
                View.ShowErrMessage(string.Format("BeforeF7事件报错，详细信息：{0}", ex.Message), "", MessageBoxType.Notice);
            }
            base.BeforeF7Select(e);
        }

        /// <summary>
        /// 根据编码设置字段前事件
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSetItemValueByNumber(BeforeSetItemValueByNumberArgs e)
        {
            // Here base runs first, while BeforeF7Select calls base last.
            base.BeforeSetItemValueByNumber(e);
            try
            {
                string fieldKey = e.BaseDataFieldKey.ToUpperInvariant();
                if (fieldKey != null && fieldKey == "FFOODID")
                {
                    DynamicObject department = Model.GetValue("FDepartmentId", e.Row) as DynamicObject;
                    if (department == null)
                    {
                        View.ShowErrMessage("请先输入部门的内容！", "", MessageBoxType.Advise);
                        e.Cancel = true;
                        return;
                    }
                    long departmentId = Convert.ToInt64(department["id"]);
                    // This is the same filter as the lookup dialog, so a number typed into the
                    // cell can only resolve to a food the dialog would also offer.
                    e.Filter = string.Format(@"FOODID in (SELECT DISTINCT PFD.foodid FROM POS_FOODDEF PFD
 INNER JOIN POS_FOODKIND PFK ON PFK.fid = PFD.KindNo 
 WHERE PFD.FFORBIDSTATUS = 'A' AND PFD.FDOCUMENTSTATUS = 'C' AND 
 PFK.DEPTID = {0})", departmentId);
                }
            }
            catch (Exception ex)
            {
                View.ShowErrMessage(string.Format("BeforeSetItemValueByNumber事件报错，详细信息：{0}", ex.Message), "", MessageBoxType.Notice);
            }
        }

        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            try
            {
                string fieldKey = e.Key.ToUpper();
                if (fieldKey != null && fieldKey == "FFOODID")
                {
                    F7FilterHasChosenCommon f7FilterHasChosenCommon = new F7FilterHasChosenCommon();
                    // The helper's boolean result decides whether the new value is rejected; it
                    // gets the update args and null for the F7 args.
                    e.Cancel = f7FilterHasChosenCommon.SetNoUniqe(View, e, null, "FFoodWyDosageEntry", "FOODID");
                }
            }
            catch (Exception ex)
            {
                View.ShowErrMessage(string.Format("BeforeF7事件报错，详细信息：{0}", ex.Message), "", MessageBoxType.Notice);
            }
            base.BeforeUpdateValue(e);
        }

        /// <summary>
        /// 重写AfterF7Select事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterF7Select(AfterF7SelectEventArgs e)
        {
            base.AfterF7Select(e);
            switch (e.FieldKey.ToUpper())
            {
                case "FDEPARTMENTID":
                {
                    // Only a selection of more than one row is handled here; with a single row
                    // this method does nothing.
                    if (e.SelectRows.Count > 1)
                    {
                        int rowIndex = Model.GetEntryCurrentRowIndex("FFoodWyDosageEntry");
                        // currentRow is a separate copy passed by ref so the helper can move it
                        // forward, while rowIndex keeps the starting row for restoring focus.
                        int currentRow = rowIndex;
                        try
                        {
                            IxbeNo.DE.ServiceHelper.CommonServiceHelper.DoDataLookUpSetValueBatch(Context, View, e.FieldKey, "", ref currentRow, e.SelectRows);
                        }
                        finally
                        {
                            // Inside finally, so the grid is redrawn and focus reset even if the
                            // batch write throws.
                            View.UpdateView("FFoodWyDosageEntry");
                            this.Model.SetEntryCurrentRowIndex("FFoodWyDosageEntry", rowIndex);
                            View.SetEntityFocusRow("FFoodWyDosageEntry", rowIndex);
                        }
                    }
                    break;
                }
                case "FFOODID": // 分录物料
                {
                    if (e.SelectRows.Count > 1)
                    {
                        int rowIndex = Model.GetEntryCurrentRowIndex("FFoodWyDosageEntry");
                        // Unlike the department case, which passes an empty string, foods pass
                        // FDepartmentId as the second key to the batch helper.
                        int currentRow = rowIndex;
                        try
                        {
                            //循环写入物料相关字段信息
                            IxbeNo.DE.ServiceHelper.CommonServiceHelper.DoDataLookUpSetValueBatch(Context, View, e.FieldKey, "FDepartmentId", ref currentRow, e.SelectRows);
                        }
                        finally
                        {
                            View.UpdateView("FFoodWyDosageEntry");
                            this.Model.SetEntryCurrentRowIndex("FFoodWyDosageEntry", rowIndex);
                            View.SetEntityFocusRow("FFoodWyDosageEntry", rowIndex);
                        }
                    }
                    break;
                }
            }
        }

        private void SetDefault()
        {
            // Passes the field keys FOrgId, FExchangeTypeId, FCurrencyIdBase and FCurrencyId to
            // the shared SCM routine that sets the default currency and exchange type.
            GetLocalCurrencyArgs getLocalArgs = new GetLocalCurrencyArgs("1", "FOrgId", "FExchangeTypeId", "FCurrencyIdBase", "FCurrencyId", "", "");
            SCMCommon.SetDefCurrencyAndExchangeType(this, getLocalArgs);
        }
    }
}
