/*
 * Adds a header-level validator to an operation on shop time sets that rejects a record whose
 * period overlaps another period of the same use org. For each entity, TimeOverlapValidator
 * queries POS_ShopPeriod for other periods that overlap the entity's stored period and adds one
 * error per clash. Entities are checked in order, and each id is remembered afterwards. Later
 * entities in the same batch are then compared with it even when its FFORBIDSTATUS is B.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 时段反禁用插件
    /// </summary>
    [Description("时段反禁用插件")]
    public class TimeSetEnablePlugin : AbstractOperationServicePlugIn
    {
        #region method
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            var timeOverlapValidator = new TimeOverlapValidator();
            timeOverlapValidator.AlwaysValidate = true;
            // FBillHead makes the validator work on record headers rather than entry rows.
            timeOverlapValidator.EntityKey = "FBillHead";
            e.Validators.Add(timeOverlapValidator);
            base.OnAddValidators(e);
        }
        #endregion
    }

    /// <summary>
    /// 时间重叠校验
    /// 不同门店、同一业务起始日-不同营业开始/结束时间 不能重叠，即允许相同时间段存在不同门店
    /// </summary>
    internal class TimeOverlapValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            // Null or empty input adds no errors.
            if (dataEntities == null || dataEntities.Length == 0)
            {
                return;
            }
            List<string> fidList = new List<string>();
            // For the first entity, only rows with FFORBIDSTATUS A count as clashes.
            string fStatusSql = "A.FFORBIDSTATUS = 'A'";
            foreach (ExtendedDataEntity entity in dataEntities)
            {
                // The id must be numeric text, since Convert.ToInt64 reads it back.
                var id = entity["Id"].ToString();
                var parameters = new List<SqlParam> { new SqlParam("@FID", KDDbType.Int64, Convert.ToInt64(id)) };

                // 构建动态 SQL 查询语句
                if (fidList.Count > 0)
                {
                    // Example: for the third entity, with earlier ids 10 and 11, parameters @FID0
                    // and @FID1 are added, and rows with status B then count when their FID is 10
                    // or 11.
                    var fidParamNames = new List<string>();
                    for (int i = 0; i < fidList.Count; i++)
                    {
                        fidParamNames.Add("@FID" + i);
                        parameters.Add(new SqlParam("@FID" + i, KDDbType.Int64, Convert.ToInt64(fidList[i])));
                    }
                    fStatusSql = $"(A.FFORBIDSTATUS = 'A' OR (A.FFORBIDSTATUS = 'B' AND A.FID IN ({string.Join(",", fidParamNames)})))";
                }

                // B is the entity being validated and A is any other period of the same use org.
                // The comparisons are inclusive, so a period ending at 10:00 clashes with one
                // starting at 10:00.
                var sql = $@"SELECT  A.FNUMBER, SPL.FNAME
FROM    POS_ShopPeriod A
        INNER JOIN POS_SHOPPERIOD_L SPL ON A.FID = SPL.FID
WHERE   EXISTS ( SELECT 1
                 FROM   POS_ShopPeriod B
                 WHERE  ( ( B.BeginTime <= A.BEGINTIME
                            AND B.EndTime >= A.BeginTime
                          )
                          OR ( B.BeginTime <= A.EndTime
                               AND B.EndTime >= A.EndTime
                             )
                          OR ( B.BeginTime >= A.BeginTime
                               AND B.EndTime <= A.EndTime
                             )
                          OR ( B.BeginTime <= A.BeginTime
                               AND B.EndTime >= A.EndTime
                             )
                        )
                        AND A.FID <> B.FID
                        AND A.FUSEORGID = B.FUSEORGID
                        AND B.FID = @FID )
        AND {fStatusSql}";

                var result = DBUtils.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, parameters.ToArray());

                if (result != null && result.Count > 0)
                {
                    foreach (var item in result)
                    {
                        string errMsg = $"时段设置与【{item["FNUMBER"]}】【{item["FNAME"]}】重叠，请重新设置时段！";
                        // The entity id fills both key slots of the error, and the bill number,
                        // data index and row index tie the error to its record.
                        var error = new ValidationErrorInfo(entity.BillNo.ToString(), id, entity.DataEntityIndex, entity.RowIndex,
                            id, errMsg, "时段重叠", ErrorLevel.Error);
                        validateContext.AddError(entity.DataEntity, error);
                    }
                }

                // The id is added only after the query, so each entity is compared with the ones
                // before it and never with itself.
                fidList.Add(id);
            }
        }
    }
}
