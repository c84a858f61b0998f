/*
 * At the end of a user delete transaction, gathers the Ids of the deleted users, looks them up in
 * V_POS_UsedEmployee joined to the user table, and throws an exception listing the number and name
 * of each match. The delete is refused when any of these users is in front-end use.
 */
using System;
using System.Linq;
using System.Text;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.DataEntity;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.App.Dining.ServicePlugIn.UserInfo
{
    /// <summary>
    /// 用户在结束删除事务时候执行
    /// </summary>
    public class Delete:AbstractOperationServicePlugIn
    {
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            if(!ObjectUtils.IsNullOrEmpty(e))
            {
                StringBuilder sb = new StringBuilder();
                foreach (DynamicObject bill in e.DataEntitys)
                {
                    // Each Id is converted to long, so the list holds only digits and commas.
                    sb.Append(string.Format("{0},",Convert.ToInt64(bill["Id"])));
                }

                if(sb.Length>0)
                {
                    // Drops the trailing comma, so Ids 5 and 9 become "5,9" for the IN clause.
                    string strIds = sb.ToString().Substring(0, sb.Length - 1);
                    string strInfo = UsedEmployees(strIds);

                    if(strInfo.Length>0)
                    {
                        throw new Exception(string.Format(ResManager.LoadKDString("用户{0}已在前台使用，不允许删除", "016083000000701", SubSystemType.DIS), strInfo));
                    }
                }
            }
        }

        /// <summary>
        /// 已经使用的用户
        /// </summary>
        /// <param name="strIds"></param>
        /// <returns></returns>
        private string UsedEmployees(string strIds)
        {
            string strInfo = string.Empty;

            // Columns 1 and 2 of each result row are the user number and name, read by index
            // below.
            string strSql = string.Format("SELECT U.FUSERID, U.FNUMBER, U.FNAME FROM V_POS_UsedEmployee E INNER JOIN T_SEC_USER U ON U.FUSERID = E.FUSERID WHERE U.FUSERID IN ({0})", strIds);
            DynamicObjectCollection rst = DBUtils.ExecuteDynamicObject(this.Context, strSql, null, null, CommandType.Text, new Kingdee.BOS.SqlParam[] { });

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < rst.Count; i++)
            {
                // Each match becomes "number[name]," on its own line.
                sb.AppendLine(string.Format("{0}[{1}],", Convert.ToString(rst[i][1]), Convert.ToString(rst[i][2])));
            }

            if (sb.Length > 0)
            {
               string strMsg = sb.ToString().Substring(0, sb.Length-1);
               strInfo=strMsg;
            }

            // An empty string means no deleted user is in use, which lets the delete go ahead.
            return strInfo;
        }

    }
}
