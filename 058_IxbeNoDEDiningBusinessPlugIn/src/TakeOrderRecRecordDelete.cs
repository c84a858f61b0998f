/*
 * After the delete of takeaway order reconciliation records commits, sets fcheckstatus back to '1'
 * on the matching rows of T_TALNOVEL_MTTakeAwayOrder and T_TALNOVEL_ELMTakeAwayOrder, and sets
 * FTAKEORDERRECSTATUS to '1' on POS_BILLInfo. OnPreparePropertys makes the deleted entities carry
 * org, shop date and channel. EndOperationTransaction then builds one SqlObject per record and
 * sends them all in a single batch.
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
    [Description("外卖订单对账记录单删除插件")]
    public class TakeOrderRecRecordDelete : AbstractOperationServicePlugIn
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
                // The org id is formatted in as an integer, and the date and channel are passed as
                // parameters. Order rows are matched on the date part of FORDERTIME, so an order
                // at any time of the shop date matches.
                sql = string.Format(@"/*dialect*/ update T_TALNOVEL_MTTakeAwayOrder set fcheckstatus='1'  where FORGID={0} and cast(FORDERTIME as date ) =@ShopDate and FTAKEOUTCHANNEL=@ChannelId;
                     update T_TALNOVEL_ELMTakeAwayOrder set fcheckstatus='1'  where FORGID={0} and cast(FORDERTIME as date ) =@ShopDate and FTAKEOUTCHANNEL=@ChannelId;
                     update  POS_BILLInfo   set  FTAKEORDERRECSTATUS = '1'   where FSHOPID = {0} AND SHOPDAY = @ShopDate and FBILLSOURCEID=@ChannelId;", 
                     Convert.ToInt32(dyo["OrgId_id"]));
                List<SqlParam> paras = new List<SqlParam>();
                // The shop date is passed as a date value and
                // compared against the date columns.
                paras.Add(new SqlParam("@ShopDate", KDDbType.Date, Convert.ToDateTime(dyo["FShopDate"]).Date));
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
