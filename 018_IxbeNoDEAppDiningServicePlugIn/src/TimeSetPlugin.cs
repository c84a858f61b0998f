/*
 * Checks business time slots inside the save transaction. Each slot's start and end are built from
 * a day field plus a time field, written back as DateTime values, and then checked for format,
 * order, a span under 24 hours, and overlap with slots returned by the service helper. The first
 * entity that fails throws, with all of its messages joined, which stops the whole save.
 */
using System;
using System.ComponentModel;

using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.App.Data;

using IxbeNo.DE.Business;
using IxbeNo.DE.TALNOVEL.ServiceHelper;

namespace IxbeNo.DE.App.Dining.ServicePlugIn
{
    /// <summary>
    /// 时段保存服务插件
    /// </summary>
    [Description("时段保存服务插件")]
    public class TimeSetPlugin : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 操作开始时执行
        /// </summary>
        /// <param name="e"></param>
        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);

            string strMessage = string.Empty;
            // Each data entity is checked, and any message aborts the transaction by
            // throwing.
            foreach (DynamicObject dataEntity in e.DataEntitys)
            {
                // true means invalid, and strMessage then holds one line for each problem found.
                if (CheckDateTime(dataEntity, out strMessage))
                {
                    throw new Exception(strMessage);
                }
            }
        }

        /// <summary>
        /// 重复性校验规则
        /// </summary>
        /// <param name="dataEntity"></param>
        /// <param name="strMessage"></param>
        /// <returns></returns>
        private bool CheckDateTime(DynamicObject dataEntity, out string strMessage)
        {
            strMessage = "";
            string stritemNumber = "";
            if (dataEntity["Number"] != null)
            {
                stritemNumber = dataEntity["Number"].ToString();
            }
            // The number and use organisation are passed to the overlap lookup together with the
            // two times.
            string strUseOrgId = dataEntity["UseOrgId_Id"].ToString();

            string strBeginDate = dataEntity["FDayStart"].ToString();
            string strEndDate = dataEntity["FDayEnd"].ToString();
            string strSecond = dataEntity["FText"].ToString();
            string strTimeEnd = dataEntity["FTimeEnd"].ToString();
            // Begin is the start-day text, a space, then the FText value. End is built the same
            // way from the end day and FTimeEnd.
            string strBeginTime = strBeginDate + " " + strSecond;
            string strEndTime = strEndDate + " " + strTimeEnd;

            if (!StringHelper.IsDate(strBeginTime))
            {
                strMessage += string.Format("开始时间格式不正确，请重新填写！{0}", Environment.NewLine);
            }
            else
            {
                dataEntity["BeginTime"] = DateTime.Parse(strBeginTime);
            }

            if (!StringHelper.IsDate(strEndTime))
            {
                strMessage += string.Format("结束时间格式不正确，请重新填写！{0}", Environment.NewLine);
            }
            else
            {
                dataEntity["EndTime"] = DateTime.Parse(strEndTime);
            }
            // Returns early on a bad format, so the DateTime.Parse calls below only ever see
            // strings that passed IsDate.
            if (strMessage != "")
            {
                return true;
            }
            // Because the days are part of the values, a slot from 22:00 to 06:00 on the next day
            // passes as 8 hours. The same times on one day are rejected.
            if (DateTime.Parse(strEndTime) <= DateTime.Parse(strBeginTime))
            {
                strMessage += string.Format("结束时间必须大于开始时间！{0}", Environment.NewLine);
            }
            // The check uses >=, so a span of exactly 24 hours is rejected. A span of 23.5 hours
            // passes.
            if ((DateTime.Parse(strEndTime) - DateTime.Parse(strBeginTime)).TotalHours >= 24)
            {
                strMessage += string.Format("营业时间（结束时间 - 开始时间）不能大于24小时！{0}", Environment.NewLine);
            }
            //获取所有时段
            DynamicObjectCollection dyob = BusinessSettingListServiceHelper.GetTimeSetIsOverlap(this.Context, DateTime.Parse(strBeginTime), DateTime.Parse(strEndTime), stritemNumber, strUseOrgId);

            // One message is added for each overlapping slot, naming its number and name. This
            // runs even if the order checks failed, so all the messages pile up.
            if (dyob != null && dyob.Count > 0)
            {
                foreach (var item in dyob)
                {
                    strMessage += string.Format("时段设置与【{0}】【{1}】重叠，请重新设置时段！{2}", item["FNUMBER"], item["FNAME"], Environment.NewLine);
                }
            }

            // Any text collected above marks the entity as invalid.
            if (strMessage != "")
            {
                return true;
            }

            return false;

        }
    }
}
