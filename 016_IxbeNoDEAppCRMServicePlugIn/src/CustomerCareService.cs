/*
 * Scheduled job that gets a table of guests from the customer-care service and sends each guest
 * with a mobile number the text from that row's FMsgText by SMS. Each row leads to its own send,
 * so a number that appears in several rows gets several messages.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Contracts;
using System.Collections.Generic;
using System.ComponentModel;
using IxbeNo.DE.CRM.Contracts;
using System.Data;



namespace IxbeNo.DE.App.CRM.ServicePlugIn
{
    /// <summary>
    /// 生日提醒短信发送
    /// </summary>
    [Description("生日提醒邮件发送")]
    public class CustomerCareService : IScheduleService
    {
        private static readonly object ExecuteObject = new object();

        #region IScheduleService 成员

        /// <summary>
        /// The schedule argument is not read; every run does the same SMS pass with the given
        /// context.
        /// </summary>
        public void Run(Context ctx, Schedule Schedule)
        {
            this.sendSms(ctx);
        }

        /// <summary>
        /// 短信提醒
        /// </summary>
        /// <param name="ctx"></param>
        private void sendSms(Context ctx)
        {
            // Two services are needed: the guest query comes from the CRM contracts factory and
            // the SMS sender from the platform factory.
            ICustomerCareService memorialService = IxbeNo.DE.CRM.Contracts.ServiceFactory.GetService<ICustomerCareService>(ctx);
            ISMSService smsService = Kingdee.BOS.Contracts.ServiceFactory.GetService<ISMSService>(ctx);
            List<string> phoneList = new List<string>();

            DataTable dt = memorialService.GetMemorialGuest(ctx);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // A DBNull mobile becomes an empty string through ToString, so rows with no
                    // number are skipped like empty ones.
                    if (dr["FMobile"] != null && dr["FMobile"].ToString() != "")
                    {
                        // One list is reused for each row and cleared first, so each send goes to
                        // exactly one number.
                        phoneList.Clear();
                        phoneList.Add(dr["FMobile"].ToString());
                        smsService.SendSMS(ctx, phoneList, dr["FMsgText"].ToString());
                    }
                }
            }
        }

        #endregion
    }
}
