/*
 * After the audit transaction for agent bills ends, sets FISAGENT on each agent's linked member in
 * t_crm_guest and sends that member a congratulation SMS through the cloud SMS service.
 * OnPreparePropertys loads FGuestId so that EndOperationTransaction can read GuestId_Id. SendSms
 * logs failures instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.BusinessEntity.CloudPlatform;
using Kingdee.BOS.Msg;
using Kingdee.BOS.Log;
using Kingdee.BOS.BusinessEntity;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("经纪人审核服务插件")]
    public class CRMAgentAudit : AbstractOperationServicePlugIn
    {
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // Adds the member field to the loaded properties so each audited entity carries the
            // GuestId_Id value read below.
            e.FieldKeys.Add("FGuestId");
            base.OnPreparePropertys(e);
        }
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            // Handles every audited entity, so each agent in a batch is flagged and texted.
            foreach (var entity in e.DataEntitys)
            {
            int fID = Convert.ToInt32(entity["GuestId_Id"]);
            // Entities with no member (id 0 or less) are skipped.
            if (fID > 0)
            {
                string sql = string.Format(@"/*dialect*/update t_crm_guest set FISAGENT='1' where FID={0}", fID); //是否是经纪人
                DBUtils.Execute(Context, sql);
                //消息推送
                string msgsql = string.Format(@"/*dialect*/select  dbo.cloudde(substring(t.FMOBILE, 10, 11))  as FPhone,a.FNAME  from T_CRM_GUEST t 
		left join  T_CRM_GUEST_L a on t.FID=a.FID
		where t.FID={0}", fID); //消息推送
                // The phone is FMOBILE characters 10–20 passed through dbo.cloudde; only the first
                // result row is used.
                DynamicObjectCollection dycMsg = DBUtils.ExecuteDynamicObject(this.Context, msgsql);
                if (dycMsg != null && dycMsg.Count > 0)
                {
                    string phoneT = dycMsg[0]["FPhone"].ToString();
                    string receiveName = dycMsg[0]["FNAME"].ToString();
                    // An empty phone skips the SMS, but the FISAGENT update has already run.
                    if (!string.IsNullOrEmpty(phoneT))
                    {
                        List<PhoneInfo> phoneInfos = new List<PhoneInfo>();
                        var pInfo = new PhoneInfo
                        {
                            Phone = phoneT,
                            ReceiverName = receiveName,
                            ReceiverUser = fID,
                        };
                        phoneInfos.Add(pInfo);
                        string msg = "恭喜您,经纪人审核通过!";
                        Logger.Info("CRM_AgentAuditSmsInfo", pInfo.ReceiverUser + "-" + pInfo.Phone + pInfo.ReceiverName);
                        SendSms(msg, phoneInfos);
                    }
                }
            }
            }
        }

        /// <summary>
        /// 发送短信提示信息
        /// </summary>
        /// <param name="msg">消息内容</param>
        /// <param name="phoneInfos">消息接收人信息</param>
        private void SendSms(string msg, List<PhoneInfo> phoneInfos)
        {
            // Any exception from the SMS service is caught and logged, so a send failure does not
            // escape this method; an unsuccessful result is logged at Info level.
            try
            {
                var smsMessage = msg; //可以在表单插件中获取到动态传入的值拼接到短信内容里，如：string.Format("您%s的积分余额变动。");
                var cloudSMSInfo = new CloudSMSInfo
                {
                    SMSMessage = smsMessage,
                    PhoneInfos = phoneInfos
                };
                var resultInfo = SMSServiceHelper.SendMessage(this.Context, cloudSMSInfo);
                if (!resultInfo.Successful)
                {
                    Logger.Info("CRM_AgentAuditSms", resultInfo.Message);
                }
            }
            catch (Exception exc)
            {
                Logger.Error("CRM_AgentAuditSms", "error：", exc);
            }
        }
    }
}
