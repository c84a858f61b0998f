/*
 * Runs as a scheduled job that sends each memorial-day guest their prepared text by SMS, one
 * recipient per call, and records every sent message in a log table with a generated id.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using IxbeNo.DE.CRM.Contracts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;

namespace IxbeNo.DE.CRM.App.Core
{
    [Description("生日提醒邮件发送")]
    public class SMSCustomerCareService : IScheduleService
    {
        public void Run(Context ctx, Schedule Schedule)
        {
            this.sendSms(ctx);
        }

        private void sendSms(Context ctx)
        {
            ICustomerCareService customerCareService = IxbeNo.DE.CRM.Contracts.ServiceFactory.GetService<ICustomerCareService>(ctx);
            ISMSService smsService = Kingdee.BOS.Contracts.ServiceFactory.GetService<ISMSService>(ctx);
            List<string> mobileList = new List<string>();
            
            DataTable memorialData = customerCareService.GetMemorialGuest(ctx);
            if (memorialData.Rows.Count > 0)
            {
                foreach (DataRow row in memorialData.Rows)
                {
                    // Column lookups ignore case, so FMobile finds the FMOBILE column. A DBNull
                    // mobile becomes an empty string, so the empty test is what skips guests
                    // without a number.
                    if (row["FMobile"] != null && row["FMobile"].ToString() != "")
                    {
                        // The one list is reused, so it is cleared before each send to hold only
                        // the current number.
                        mobileList.Clear();
                        mobileList.Add(row["FMobile"].ToString());
                        smsService.SendSMS(ctx, 
                            mobileList, row["FMsgText"].ToString());

                        string sql = " INSERT INTO T_DECRM_SMSCustomerCareLog(FID, FSENDMOBILE, FSENDCONTENT, FSENDDATE)";
                        sql += " VALUES(NEWID(), @FSENDMOBILE, @FSENDCONTENT, GETDATE())";
                        List<SqlParam> paramList = new List<SqlParam>{
                            new SqlParam("@FSENDMOBILE", KDDbType.String, row["FMobile"].ToString())
                            ,new SqlParam("@FSENDCONTENT", KDDbType.String, row["FMsgText"].ToString())
                        };

                        // The log row is written only after SendSMS returns, so an exception from
                        // the send leaves sendSms before that message is logged.
                        DBUtils.Execute(ctx, sql, paramList);
                    }
                    
                }
            }
            
        }

        private static readonly object ExecuteObject = new object();
    }
}
