/*
 * Turns the per-table maximum ids read for one shop into a JSON-ready result. On success it holds
 * a true flag and a list of table-name/max-id pairs, and on failure a false flag and a message
 * with the status code.
 */
using IxbeNo.DE.Exchange.Area.Pos.DAL;
using IxbeNo.DE.Exchange.DBAdapter;
using System;
using System.Collections.Generic;
using System.Data;

namespace IxbeNo.DE.Exchange.Area.Pos.BLL
{
    public class POS_Bill_Oper
    {
        /// <summary>
        /// One shared static data-access instance, used by every call.
        /// </summary>
        public static POS_Bill m_POS_Bill = new POS_Bill();

        /// <summary>
        /// 获取pos单据中各表的最大编号，返回值是包含各表名称和最大编号的结果
        /// </summary>
        /// <returns></returns>
        public  static object GetPosMaxId(string dbId,int shopId)
        {
            DataSet dsResult = new DataSet();
            int iResult = m_POS_Bill.GetPosMaxId(dbId,shopId, ref dsResult);
            
            object objDataList = null;
            if (iResult == IxbeNo.DE.Command.ReturnCode.OK)
            {
                List<object> list = new List<object>();
                // Only the first table is read. Every query row carries FName and FMaxID, and an
                // empty table yields 0 rather than null, so Int64.Parse gets "0".
                foreach (DataRow drRow in dsResult.Tables[0].Rows)
                {
                    list.Add(new PgClient<string, Int64>(drRow["FName"].ToString(), Int64.Parse(drRow["FMaxID"].ToString())));
                }
                objDataList = new SResult<bool, List<object>>(true, list);
            }
            else
            {
                // The message embeds the numeric status returned by the data layer.
                objDataList = new SResult<bool, string>(false, "获取数据失败，状态值："+ iResult);
            }
            return objDataList;
        }
    }
}
