/*
 * Reads the account type value FOrderAccoType from a report's custom filter. IsInteAccByFilter
 * returns true only when that value converts to 2. GetAccountTypeName loads enum items through
 * GetChargeType and appends the entry whose FVALUE equals the filter value. A null or empty filter
 * value gives false or an empty string without querying the database.
 */
using System;
using System.Collections;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity; 
using Kingdee.BOS.Orm.Metadata.DataEntity; 
using Kingdee.BOS.App.Data; 
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;


namespace IxbeNo.DE.App.Mobile.Report.Common
{
    public class BaseFunc
    {
        #region 积存金账户类型相关
        /// <summary>
        /// 根据积存金账户类型返回报表是否需要集成企业账户
        /// </summary> 
        public static bool IsInteAccByFilter(IRptParams filter)
        {
            bool isAccrueAcco = false;
            DynamicObject condition = filter.FilterParameter.CustomFilter;
            if (condition["FOrderAccoType"] != null && condition["FOrderAccoType"].ToString() != "")
            {
                int orderAccoType = Convert.ToInt32(condition["FOrderAccoType"]);
                // Any other number, or an empty value, falls through to the false result.
                if (orderAccoType == 2)
                {
                    return true;
                }
            }
            return isAccrueAcco;
        }

        /// <summary>
        /// 根据积存金账户类型返回积存金账户类型对应名称
        /// </summary>
        public static string GetAccountTypeName(Context ctx, DynamicObject dyFilter)
        {
            StringBuilder sbNameStr = new StringBuilder();
            if (dyFilter["FOrderAccoType"] != null && dyFilter["FOrderAccoType"].ToString() != "")
            {
                Hashtable chargeTypeHashtable = GetChargeType(ctx);
                string orderAccoType = dyFilter["FOrderAccoType"].ToString();
                // A value with no matching enum item leaves the builder empty, and the stored
                // LocaleValue is appended only on a match.
                if (chargeTypeHashtable.ContainsKey(orderAccoType))
                {
                    sbNameStr.Append(chargeTypeHashtable[orderAccoType]);
                }
            }
            return sbNameStr.ToString();
        }
 

        /// <summary>
        /// 级别获取枚举
        /// </summary>
        private static Hashtable GetChargeType(Context ctx)
        {
            Hashtable chargeTypeHashtable = new Hashtable();
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(@"SELECT A.FENUMID,A.FVALUE,B.FCAPTION FROM T_META_FORMENUMITEM A ");
            sql.AppendLine(@" INNER JOIN T_META_FORMENUMITEM_L B ON A.FENUMID=B.FENUMID ");
            sql.AppendLine(@" WHERE A.FID='64167397-a0c7-4ce5-b5a5-794038b5f1f6' ");
            sql.AppendLine(@" ORDER BY A.FSEQ ASC");
            // The caption table is joined on FENUMID alone, so one enum value can come back in
            // several rows.
            DynamicObjectCollection resData = DBUtils.ExecuteDynamicObject(ctx, sql.ToString());
            foreach (DynamicObject cd in resData)
            {
                string tempkeyStr = cd["FVALUE"].ToString();
                // Only the first row returned for each FVALUE is stored. Later rows with the same
                // value are skipped, which prevents Hashtable.Add from failing on a duplicate key.
                if (!chargeTypeHashtable.ContainsKey(tempkeyStr))
                {
                    chargeTypeHashtable.Add(tempkeyStr, new LocaleValue(cd["FCAPTION"].ToString()));
                }
            }
            return chargeTypeHashtable;
        }
        #endregion
    }
}
