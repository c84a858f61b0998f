/*
 * Looks up material lot code rule settings that match an organisation, materials or material
 * types, and returns each rule header joined with its entry rows. One method builds the SQL text
 * step by step, adds a condition for each filter that is given, and runs the text through DBUtils
 * as a dynamic object collection.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using IxbeNo.DE.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

namespace IxbeNo.DE.App.Core
{
    public class LotRuleCodeSetService : ILotRuleCodeSetService
    {
        public DynamicObjectCollection CheckRuleCodeSet(Context ctx, List<long> matTypeList, List<long> matIdList, int creatOrgID, List<long> fidList)
        {
            StringBuilder stb = new StringBuilder();
            List<SqlParam> listPara = new List<SqlParam>();
            DynamicObjectCollection ReCode = null;
            // The left join keeps a rule header with no entries as one row with null material
            // columns. Such rows drop out whenever a material or type filter is used, since those
            // filters test T2 columns.
            stb.AppendLine("SELECT T1.FID,T1.FCREATEORGID,T2.FMATERIALID,T2.FMATERIALTYPEID,T1.FFORBIDSTATUS ");
            stb.AppendLine("FROM T_STK_MATERIALLOTCODESET T1 LEFT OUTER JOIN T_STK_MATERIALLOTCODESETETY T2");
            stb.AppendLine("ON T1.FID=T2.FID ");
            stb.AppendLine("WHERE T1.FID IS NOT NULL  ");

            // Zero means no organisation filter. The organisation is the only value bound as a
            // parameter.
            if (0 != creatOrgID)
            {
                stb.AppendLine(" AND T1.FCREATEORGID=@ORGID ");
                listPara.Add(new SqlParam("@ORGID", DbType.Int64, creatOrgID));
            }

            // An empty list skips its condition, but each list must not be null because Count is
            // read. Ids are written into the text as numbers, so 10 and 12 give IN (10,12).
            if (matIdList.Count > 0)
            {
                stb.AppendLine(string.Format(" AND T2.FMATERIALID IN ({0})", string.Join(",", matIdList)));
            }

            if (matTypeList.Count > 0)
            {
                stb.AppendLine(string.Format("AND T2.FMATERIALTYPEID IN({0})", string.Join(",", matTypeList)));
            }

            if (fidList.Count > 0)
            {
                // fidList holds rule ids to leave out of the result.
                stb.AppendLine(string.Format(" AND T1.FID NOT IN ({0})", string.Join(",", fidList)));
            }

            ReCode = DBUtils.ExecuteDynamicObject(ctx, stb.ToString(), null, null, CommandType.Text, listPara.ToArray());



            return ReCode;
        }
    }
}
