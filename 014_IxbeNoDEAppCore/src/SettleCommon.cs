/*
 * Hands out blocks of sequential bill numbers, kept as counters in T_BAS_SYSTEMPROFILE keyed by a
 * code, through one shared SettleCommon instance. GetBillNO locks the counter row, reads the next
 * free number, writes back the number after the block and formats the block as the code plus eight
 * digits.
 */
namespace IxbeNo.DE.App.Core
{
    using Kingdee.BOS;
    using Kingdee.BOS.App;
    using Kingdee.BOS.App.Data;
    using Kingdee.BOS.Orm.DataEntity;
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class SettleCommon
    {
        private static SettleCommon settlecommon = null;

        private SettleCommon()
        {
        }

        /// <summary>
        /// The constructor is private, so instances come only from here. The first call creates the
        /// object and later calls return that same object.
        /// </summary>
        public static SettleCommon GetCommonObject()
        {
            if (settlecommon == null)
            {
                settlecommon = new SettleCommon();
                return settlecommon;
            }
            return settlecommon;
        }

        public List<string> GetBillNO(Context ctx, int count, string code)
        {
            string strSql = "SELECT * FROM T_BAS_SYSTEMPROFILE WHERE FKEY = @code;";
            int endNo = 0;
            int startNo = 0;
            // Touch the row first so it stays write-locked until the caller's transaction ends.
            string lockSql = "UPDATE T_BAS_SYSTEMPROFILE SET FVALUE = FVALUE WHERE FKEY = @code;";
            DBUtils.Execute(ctx, lockSql, new List<SqlParam> { new SqlParam("@code", DbType.String, code) });
            // FVALUE holds the next number to issue, not the last one used.
            DynamicObjectCollection profiles = DBUtils.ExecuteDynamicObject(ctx, strSql, null, null, CommandType.Text, new SqlParam[] { new SqlParam("@code", DbType.String, code) });
            if (profiles.Count > 0)
            {
                startNo = Convert.ToInt32(profiles[0]["FVALUE"]);
                // For example, FVALUE "15" with a count of 3 gives startNo 15 and endNo 18; "18"
                // is stored and numbers 15 to 17 are returned.
                endNo = startNo + count;
                string updateSql = "UPDATE T_BAS_SYSTEMPROFILE SET FVALUE = @value WHERE FKEY = @code;";
                List<SqlParam> updateParams = new List<SqlParam>();
                updateParams.Add(new SqlParam("@value", DbType.String, endNo.ToString()));
                updateParams.Add(new SqlParam("@code", DbType.String, code));
                DBUtils.Execute(ctx, updateSql, updateParams);
            }
            else
            {
                // A code with no row starts at 1. The new row is filled by column position with
                // the fixed values shown, then the code and the next free number.
                startNo = 1;
                endNo = startNo + count;
                string insertSql = "INSERT INTO T_BAS_SYSTEMPROFILE VALUES('GL','0','1',@code,@value)";
                List<SqlParam> insertParams = new List<SqlParam>();
                insertParams.Add(new SqlParam("@code", DbType.String, code));
                insertParams.Add(new SqlParam("@value", DbType.String, endNo.ToString()));
                DBUtils.Execute(ctx, insertSql, insertParams);
            }
            List<string> billNos = new List<string>();
            for (int i = startNo; i < endNo; i++)
            {
                // D8 pads to eight digits, as in code + "00000015". A count of 0 returns an empty
                // list but still writes the counter row.
                billNos.Add(code + i.ToString("D8"));
            }
            return billNos;
        }
    }
}
