/*
 * Scheduled job that turns expired annual-fee member cards back into their previous card type. It
 * reads cards in T_CRM_GUESTCARD whose FISANNUITY is '1' and whose FANNUITYENDTIME is earlier than
 * the database server's current time. It then updates each card by its number and writes two log
 * entries as comma-separated lists: the numbers that changed and the numbers that did not.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 会员卡自动由年费卡转为其他卡
    /// </summary>
    public class AutoAnnuityCardChangeSchedule : Kingdee.BOS.Contracts.IScheduleService
    {
        public void Run(Context ctx, Schedule schedule)
        {
            ExecuteSchedule(ctx);
        }
        private void ExecuteSchedule(Context ctx)
        {
            string sqlSelect="/*dialect*/select t.FID,t.FNUMBER,t.FANNUITYENDTIME,t.FOLDCARDTYPEID,t.FCARDTYPEID,t.FISANNUITY from T_CRM_GUESTCARD t where t.FISANNUITY='1' and  FANNUITYENDTIME<GetDate() ";
            StringBuilder strTrackRecord = new StringBuilder();//记录更换成功的日志
            StringBuilder strNotTrackRecord =new StringBuilder();//记录该次更换失败的日志
            DynamicObjectCollection dydata = DBUtils.ExecuteDynamicObject(ctx, sqlSelect);
            foreach (DynamicObject item in dydata)
            {
                string strNumber = item["FNUMBER"].ToString();
                // The card is restored to the type it held before it became an annual-fee card. A
                // card with no previous type is left as it is and goes to the failure log.
                if (item["FOLDCARDTYPEID"] == null)
                {
                    strNotTrackRecord.Append(strNumber + ",");
                    continue;
                }
                string strOldCardType = item["FOLDCARDTYPEID"].ToString();
                // Setting FISANNUITY to '0' keeps the card out of the next run's selection. The
                // update matches on FNUMBER, so every row with that number is changed.
                string strExec = "/*dialect*/ update T_CRM_GUESTCARD set FCARDTYPEID=@FCARDTYPEID ,FISANNUITY='0' where FNUMBER=@FNUMBER";
                List<SqlParam> paras = new List<SqlParam>();
                paras.Add(new SqlParam("@FCARDTYPEID", KDDbType.String, strOldCardType));
                paras.Add(new SqlParam("@FNUMBER", KDDbType.String, strNumber));
                int execCount = DBUtils.Execute(ctx, strExec, paras);//修改会员卡状态
                // A zero count means no row with that number was updated, so the card goes into
                // the failure list.
                if (execCount > 0)
                {
                    strTrackRecord.Append(strNumber + ",");
                }
                else
                {
                    strNotTrackRecord.Append(strNumber + ",");
                }
            }
            // Both lists are logged even when empty; two successful cards give a text such as
            // "A1,A2,".
            Logger.Info("CY_AutoAnnuityCardSuccess", strTrackRecord.ToString());
            Logger.Info("CY_AutoAnnuityCardFail", strNotTrackRecord.ToString());
        }
    }
}
