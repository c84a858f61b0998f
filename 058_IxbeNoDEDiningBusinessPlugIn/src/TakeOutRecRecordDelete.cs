/*
 * After the delete of takeaway bill reconciliation records commits, sets fcheckstatus back to '1'
 * on the matching rows of T_TALNOVEL_MTTakeAway and T_TALNOVEL_ELMTakeAway, and sets
 * FTAKEOUTRECSTATUS to '1' on POS_BILLInfo. The fields it prepares and the per-record batch are
 * built the same way as in the order reconciliation delete plugin.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.Metadata.DataEntity;



namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("外卖账单对账记录单删除插件")]
    public class TakeOutRecRecordDelete : AbstractOperationServicePlugIn
    {

        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            base.OnPreparePropertys(e);
            e.FieldKeys.Add("FORGID");
            e.FieldKeys.Add("FSHOPDATE");
            e.FieldKeys.Add("FTAKEOUTCHANNEL");
        }


        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            List<SqlObject> actions = new List<SqlObject>();
            string sql = "";
            foreach (DynamicObject dyo in e.DataEntitys)
            {
                // These tables are matched on the FSHOPDAY column directly, not on a cast order
                // time. On the POS bills, FTAKEOUTRECSTATUS is reset rather than the order flag.
                sql = string.Format(@"/*dialect*/ update T_TALNOVEL_MTTakeAway set fcheckstatus='1'  where FORGID={0} and FSHOPDAY=@ShopDate and FTAKEOUTCHANNEL=@ChannelId;
                     update T_TALNOVEL_ELMTakeAway set fcheckstatus='1'  where FORGID={0} and FSHOPDAY=@ShopDate and FTAKEOUTCHANNEL=@ChannelId;
                     update  POS_BILLInfo   set  FTAKEOUTRECSTATUS = '1'   where FSHOPID = {0} AND SHOPDAY = @ShopDate and FBILLSOURCEID=@ChannelId;", 
                     Convert.ToInt32(dyo["OrgId_id"]));
                List<SqlParam> paras = new List<SqlParam>();
                // The date is sent as a date value, so matching does not depend on regional formats.
                paras.Add(new SqlParam("@ShopDate", KDDbType.DateTime, Convert.ToDateTime(dyo["FShopDate"]).Date));
                paras.Add(new SqlParam("@ChannelId", KDDbType.String, dyo["FTakeoutchannel_id"].ToString()));
                SqlObject so = new SqlObject(sql, paras);
                actions.Add(so);
            }
            //批量执行动态SQL
            if(actions.Count>0)
            {
                DBUtils.ExecuteBatch(this.Context, actions);
            }
        }

    }
}
