/*
 * Validates an add/reduce rate bill before save and switches which dimension field is visible.
 * Visibility is reset after data binding and whenever FDimension changes, both times through
 * SetFDimensionFieldVisible. On save, the required fields and the date order are checked first.
 * Then t_talnovel_AddReduceRate is queried for stored records with the same dimension and rate
 * type whose date range overlaps the entered one, and any match cancels the save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    /// <summary>
    /// 增减量表单插件
    /// </summary>
    [Description("增减量表单插件")]
    public class AddReduceRateEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// Runs once the model is bound, so the visible dimension field matches the loaded data,
        /// including bills opened for editing.
        /// </summary>
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            this.SetFDimensionFieldVisible();
        }

        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            // The checks run in order, and the first failure cancels the save and returns, so only
            // one message appears at a time.
            if (this.View.Model.GetValue("FDateFrom") == null || this.View.Model.GetValue("FDateTo") == null)
            {
                this.View.ShowErrMessage("起始日期,结束日期不能为空！");
                e.Cancel = true;
                return;
            }
            if (this.View.Model.GetValue("FDimension") == null || this.View.Model.GetValue("FAddReRateType") == null)
            {
                this.View.ShowErrMessage("增量维度,增减率类型不能为空！");
                e.Cancel = true;
                return;
            }

            // The null checks above guarantee both dates exist before conversion. The parameters
            // below pass only the date part, so the time of day never affects the overlap test.
            var dateFrom = Convert.ToDateTime(this.View.Model.GetValue("FDateFrom"));
            var dateTo = Convert.ToDateTime(this.View.Model.GetValue("FDateTo"));
            if(dateFrom > dateTo)
            {
                this.View.ShowErrMessage("起始日期不能大于结束日期！");
                e.Cancel = true;
                return;
            }

            var sql = "";
            var sqlParams = new List<SqlParam>
            {
                new SqlParam("@Dimension", KDDbType.String, this.View.Model.GetValue("FDimension").ToString()),
                new SqlParam("@AddReRateType", KDDbType.String, this.View.Model.GetValue("FAddReRateType").ToString()),
                new SqlParam("@DateFrom", KDDbType.DateTime, dateFrom.Date),
                new SqlParam("@DateTo", KDDbType.DateTime, dateTo.Date)
            };
            // A new bill has no stored row yet, so it needs no self-exclusion. When editing, the
            // second query adds fid <> @Id so the bill being saved does not collide with its own
            // stored record.
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                // Together, the four inclusive BETWEEN tests match any stored range that touches
                // the entered one. For example, stored days 1–10 and entered 10–15 match through
                // @DateFrom BETWEEN, and stored 3–5 inside entered 1–10 matches through FDateFrom
                // BETWEEN.
                sql = @"SELECT FNumber,FDimension,FAddReRateType,FDateFrom,FDateTo FROM t_talnovel_AddReduceRate 
                                                    WHERE FDimension=@Dimension AND FAddReRateType=@AddReRateType 
                                                    AND (( @DateFrom BETWEEN FDateFrom and FDateTo) OR (@DateTo between FDateFrom and FDateTo) OR (FDateFrom between @DateFrom and @DateTo) OR (FDateTo between @DateFrom and @DateTo))";
            }
            else
            {
                sql = @"SELECT FNumber,FDimension,FAddReRateType,FDateFrom,FDateTo FROM t_talnovel_AddReduceRate 
                                                    WHERE FDimension=@Dimension AND FAddReRateType=@AddReRateType 
                                                    AND (( @DateFrom BETWEEN FDateFrom and FDateTo) OR (@DateTo between FDateFrom and FDateTo) OR (FDateFrom between @DateFrom and @DateTo) OR (FDateTo between @DateFrom and @DateTo))
                                                    AND fid <> @Id;";
                sqlParams.Add(new SqlParam("@Id", KDDbType.Int32, Convert.ToInt32(this.Model.DataObject["Id"])));
            }

            var dyCol = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, sqlParams.ToArray());
            // Only the first matching row's FNumber is reported, even when several records
            // overlap.
            if(dyCol != null && dyCol.Count > 0)
            {
                this.View.ShowErrMessage(string.Format("增减量数据重叠，（判定条件为'起始日期-结束日期'日期范围、增量维度、增减率类型），重复数据编码为{0}",dyCol[0]["FNumber"])
                    .ToString());
                e.Cancel = true;
            }
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            string fieldName = e.FieldKey.ToUpper();
        }

        /// <summary>
        /// Keeps field visibility in step when the user changes FDimension; changes to other fields
        /// are ignored.
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpperInvariant())
            {
                case "FDIMENSION":
                    this.SetFDimensionFieldVisible();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// All four dimension fields are hidden first, so switching dimension never leaves the
        /// previous one visible. Then at most one is shown: FDimension value 1 shows FOrgid, 2
        /// shows FServiceProviderID, 3 shows FAreaID and 4 shows FBrandID. An empty or other value
        /// leaves all four hidden.
        /// </summary>
        private void SetFDimensionFieldVisible()
        {
            this.View.StyleManager.SetVisible("FOrgid", "", false);
            this.View.StyleManager.SetVisible("FServiceProviderID", "", false);
            this.View.StyleManager.SetVisible("FAreaID", "", false);
            this.View.StyleManager.SetVisible("FBrandID", "", false);
            var value = this.View.Model.GetValue("FDimension") == null ? "" : this.View.Model.GetValue("FDimension").ToString();
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            switch (value)
            {
                case "1":
                    this.View.StyleManager.SetVisible("FOrgid", "", true);
                    break;
                case "2":
                    this.View.StyleManager.SetVisible("FServiceProviderID", "", true);
                    break;
                case "3":
                    this.View.StyleManager.SetVisible("FAreaID", "", true);
                    break;
                case "4":
                    this.View.StyleManager.SetVisible("FBrandID", "", true);
                    break;
            }
        }
    }
}
