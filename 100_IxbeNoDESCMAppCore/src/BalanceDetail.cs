/*
 * Pages through balance detail records for the mobile client. ExecuteService deserializes the
 * argument, and GetBalanceDetail builds one SQL query whose filter comes from GetWhere. The query
 * numbers rows by FId descending and keeps only a window of them. Each row is then copied into a
 * JSON object, with FAccountType converted to int.
 */
using System;
using Kingdee.BOS;
using IxbeNo.DE.App.Core.Mobile;
using Kingdee.BOS.JSON;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.ServiceHelper;

using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.SCM.App.Core
{
    public class BalanceDetailService
    {
        public JSONObject ExecuteService(string parameter, Context ctx)
        {
            var arg = parameter.DeserializeObject<BalanceDetailArg>();
            JSONArray result = new JSONArray();

            var dy = this.GetBalanceDetail(ctx, arg);
            foreach (var info in dy)
            {
                var rd = new JSONObject();
                rd.Add("FId", info["FId"]);
                rd.Add("FDate", info["FDate"]);
                rd.Add("FPaymentType", info["FPaymentType"]);
                rd.Add("FPayAmount", info["FPayAmount"]);
                rd.Add("FBillType", info["FBillType"]);
                rd.Add("FBillNo", info["FBillNo"]);
                rd.Add("FFormOperationType", info["FFormOperationType"]);
                // Only FAccountType is converted; the other fields pass through as read from the
                // query.
                rd.Add("FAccountType", Convert.ToInt32(info["FAccountType"]));
                result.Add(rd);
            }
            return MobileCommonService.WrapSuccess(result);
        }

        /// <summary>
        /// 获取授信账户明细查询结果
        /// </summary>
        public DynamicObjectCollection GetBalanceDetail(Context ctx, BalanceDetailArg arg)
        {
            // Turns the zero-based StartRow and Limit into an inclusive one-based row range; a
            // Limit of 0 means 2000 rows. For example, StartRow 40 with Limit 20 gives rows 41 to
            // 60, and StartRow 0 with Limit 0 gives rows 1 to 2000.
            int start = arg.StartRow + 1;
            int end = (arg.Limit == 0 ? 2000 : arg.Limit) + start - 1;
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("/*dialect*/ select * from (");
            // Rows are numbered after the WHERE filter, ordered by FId descending, so page one
            // holds the highest ids.
            sb.AppendLine("select row_number()over(order by FId desc) rownumber,* from (");
            sb.AppendLine("select");
            sb.AppendLine("b.FId,");
            sb.AppendLine("CONVERT(varchar(19), b.FDate, 20) as FDate,");
            sb.AppendLine("b.FPaymentType,");
            sb.AppendLine("b.FPayAmount,");
            sb.AppendLine("bl.FName as FBillType,");
            sb.AppendLine("b.FBillNo,");
            // A zero operation type id yields an empty string instead of the joined name.
            sb.AppendLine("(case when b.FFormOperationTypeId = 0 then '' else fotl.FNAME end) as FFormOperationType, --单据操作类型");
            sb.AppendLine("b.FAccountType");
            sb.AppendLine("from T_MOB_BalanceDetail b");
            // Bill type and operation type names are joined in the current user's locale.
            sb.AppendLine($"left join T_BAS_BILLTYPE_L bl on b.FBillTypeId = bl.FBILLTYPEID and bl.FLOCALEID = {ctx.UserLocale.LCID}");
            sb.AppendLine($"left join T_MDL_FORMOPERATIONTYPE_L fotl on b.FFORMOPERATIONTYPEID = fotl.FID and fotl.FLOCALEID = {ctx.UserLocale.LCID}");
            sb.AppendLine(GetWhere(arg));
            sb.AppendLine(") a1");
            sb.AppendLine(") a2 " + $"where rownumber between {start} and {end}");
            return DBUtils.ExecuteDynamicObject(ctx, sb.ToString(), null);
        }

        private string GetWhere(BalanceDetailArg arg)
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine($"where FOrgId = {arg.FOrgId}");
            if (arg.FDeptId != 0)
            {
                sb.AppendLine($" and b.FDeptId = {arg.FDeptId}");
            }
            if (!string.IsNullOrEmpty(arg.StartDate))
            {
                // Convert.ToDateTime throws on text it cannot parse, and ToShortDateString formats
                // in the current culture.
                DateTime dt = Convert.ToDateTime(arg.StartDate);
                var startDate = dt.Date;
                sb.Append($" and b.FDate >= '{startDate.ToShortDateString()}'");
            }
            if (!string.IsNullOrEmpty(arg.EndDate))
            {
                var endDate = Convert.ToDateTime(arg.EndDate).Date;
                // The end bound is exclusive at midnight of the next day, so every record on the
                // end date itself is included.
                endDate = endDate.AddDays(1);
                sb.Append($" and b.FDate < '{endDate.ToShortDateString()}'");
            }
            if (arg.FAccountTypes != null && arg.FAccountTypes.Count > 0)
            {
                // Account type ids are joined into a comma-separated IN list; a null or empty list
                // applies no account type filter.
                sb.AppendLine($" and FAccountType in ({string.Join(",", arg.FAccountTypes)})");
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// 查询授信大账户明细参数数据结构定义
    /// </summary>
    public class BalanceDetailArg
    {
        public int FOrgId { get; set; }

        public int FDeptId { get; set; }

        /// <summary>
        ///账户类型
        /// </summary>
        public List<int> FAccountTypes { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public string StartDate { get; set; }

        /// <summary>
        /// 截至日期
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 每次请求记录数
        /// </summary>
        public int Limit { get; set; }

        /// <summary>
        /// 起始行
        /// </summary>
        public int StartRow { get; set; }
    }

}
