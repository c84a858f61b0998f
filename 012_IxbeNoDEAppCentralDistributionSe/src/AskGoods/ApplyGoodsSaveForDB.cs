/*
 * Stops a store goods-request bill from being saved when any entry's arrival comes too soon after
 * the bill was created. The operation plugin registers the validator and asks the platform to load
 * the org, creation date and arrival date fields. For each bill, the validator reads the org's
 * stock-up hours and arrival time of day from T_TALNOVEL_StockUpTime. It then checks every entry
 * row against those values, and each failing check adds a fatal error that blocks the save for
 * that bill.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using System;
using System.ComponentModel;
using System.Data;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.AskGoods
{
    /// <summary>
    /// 门店要货申请单保存操作服务插件——Save
    /// </summary>
    [Description("恒远门店要货申请单保存操作服务插件——Save")]
    public class ApplyGoodsSaveForDB : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 操作执行前添加校验器
        /// </summary>
        /// <param name="e"></param>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            // 检查是否满足下单时间备货条件
            ApplyGoodsSaveForDBValidator validator = new ApplyGoodsSaveForDBValidator();
            validator.AlwaysValidate = true;    //始终执行
            // The check runs on the bill header entity, so each ExtendedDataEntity passed to
            // Validate is one whole bill.
            validator.EntityKey = "FBillHead";
            e.Validators.Add(validator);
        }

        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // Fields not listed here may be missing from the data package the validator gets, and
            // the validator reads the org id, the creation date and each entry's arrival date.
            e.FieldKeys.Add("FApplicationOrgId");
            e.FieldKeys.Add("FCreateDate");         // 单据日期
            e.FieldKeys.Add("FArrivalDate");         // 到货日期
        }
    }

    /// <summary>
    /// 检查是否满足下单时间备货条件
    /// </summary>
    public class ApplyGoodsSaveForDBValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            // With no bills passed in there is nothing to check.
            if (dataEntities == null || dataEntities.Length == 0)
            {
                return;
            }

            string msg = string.Empty;

            // 遍历数据包
            foreach (ExtendedDataEntity entity in dataEntities)
            {

                //下单时间
                DateTime createDate = Convert.ToDateTime(entity["CreateDate"]);

                //要货申请组织
                int orgId = Convert.ToInt32(entity.DataEntity["ApplicationOrgId_Id"]);

                // 根据组织获取配置的备货时长和到货时间
                var stockUpTimeObj = GetStockUpTime(this.Context, orgId);
                // An org with no config row can't be checked at all, so the bill gets a single
                // fatal error and its entry rows are skipped.
                if (stockUpTimeObj == null)
                {
                    validateContext.AddError(entity.DataEntity,
                     new ValidationErrorInfo(
                    "",
                    entity.DataEntity["Id"].ToString(),
                    entity.DataEntityIndex,
                    entity.RowIndex,
                    "index", "当前申请组织没有维护门店备货时长，不能保存！",
                    "保存时检验",
                    ErrorLevel.FatalError));

                    continue;
                }

                //备货时长
                var stockUpTime = Convert.ToInt32(stockUpTimeObj["FStockUpTime"]);

                // 到货时间
                var arrivalTime = Convert.ToDateTime(stockUpTimeObj["FArrivalTime"]).ToString("HH:mm:ss");

                //  计算分录
                var entryRows = entity["FEntity"] as DynamicObjectCollection;
                foreach (DynamicObject entryRow in entryRows)
                {
                    // The entry's calendar date is joined with the configured time of day to give
                    // the arrival deadline; the text is formatted and re-parsed under the current
                    // culture. The gap back to the creation time is compared in hours. Example:
                    // created at 20:00, arriving the next day with a configured time of 08:00,
                    // gives 12 hours, so with 24 stock-up hours the row fails.
                    DateTime arrivalDate = Convert.ToDateTime(entryRow["ArrivalDate"]);

                    // 根据配置单时长和到货时间获取当前申请单到货日期截止时间，计算与下单时间的时间戳天数

                    var diff = Convert.ToDateTime($"{arrivalDate.ToShortDateString()} {arrivalTime}") - createDate;
                    // 判断与下单时间大小
                    if (diff.TotalHours < stockUpTime)
                    {
                        // 下单时间与到货日期小于备货时长，不可下单
                        msg = $"下单时间与到货日期的时间差（{Math.Round(diff.TotalHours, 2)}小时）小于备货时长（{stockUpTime}小时），不可下单！";
                        // One error is added for each failing entry row, so a bill can collect
                        // several, all reported against the bill with the same row index.
                        validateContext.AddError(entity.DataEntity,
                            new ValidationErrorInfo(
                            "",
                            entity.DataEntity["Id"].ToString(),
                            entity.DataEntityIndex,
                            entity.RowIndex,
                            "index", msg,
                            "保存时检验",
                            ErrorLevel.FatalError));
                    }
                }

            }
        }

        /// <summary>
        /// 根据组织获取备货时长和到货时间
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>
        private DynamicObject GetStockUpTime(Context ctx, int orgId)
        {
            string strSql = " select FOrgId,FStockUpTime,FArrivalTime FROM T_TALNOVEL_StockUpTime where FOrgId=@OrgId ";

            // The org id is passed as a typed parameter, not joined into the SQL text.
            DynamicObjectCollection data = DBUtils.ExecuteDynamicObject(ctx, strSql, null, null, CommandType.Text, new SqlParam("@OrgId", KDDbType.Int32, orgId));

            if (data != null && data.Count > 0)
            {
                // If the org has several config rows, only the first one returned is used; an
                // empty result gives null, which the validator treats as not configured.
                return data[0];
            }
            return null;
        }


    }
}
