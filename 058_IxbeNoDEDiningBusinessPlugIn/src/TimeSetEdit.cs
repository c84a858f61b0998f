/*
 * Checks a shop time set before it is saved. BeforeSave joins the business start and end days with
 * the opening and closing times into two date-time strings and writes the parsed values to
 * FBeginTime and FEndTime. It adds a message for each bad format, for an end that is not after the
 * begin, for a span of 24 hours or more, and for each overlapping time set that
 * BusinessSettingListServiceHelper reports. Any message cancels the save and is shown in one
 * advisory box.
 */
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using IxbeNo.DE.Business;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using System;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    public class TimeSetEdit : AbstractBillPlugIn
    {
        #region event
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            string FNumber = "";//当前门店编码
            if (this.View.Model.GetValue("FNumber") != null)
            {
                FNumber = this.View.Model.GetValue("FNumber").ToString();
            }
            // FUseOrgId must be filled, because its Id is read at once and passed as text to the
            // overlap check.
            DynamicObject orgid = this.View.Model.GetValue("FUseOrgId") as DynamicObject;//当前门店编码
            string FUseOrgId = orgid["Id"].ToString();
            //业务起始日
            string FDayStart = this.View.Model.GetValue("FDayStart").ToString();
            //业务截止日
            string FDayEnd = this.View.Model.GetValue("FDayEnd").ToString();
            //营业开始时间
            string FTimeStart = this.View.Model.GetValue("FTimeStart").ToString();
            //营业结束时间
            string FTimeEnd = this.View.Model.GetValue("FTimeEnd").ToString();
            // Day and time are joined with a space, so each result must parse as one date-time for
            // the checks below.
            string FBeginTimess = FDayStart + " " + FTimeStart;
            string FEndTimeStartss = FDayEnd + " " + FTimeEnd;
            string errMsg = "";
            //开始时间格式
            if (!StringHelper.IsDate(FBeginTimess))
            {
                errMsg = errMsg + ResManager.LoadKDString("开始时间格式不正确，请重新填写！", "016035000000022", SubSystemType.HM);
            }
            else
            {
                // The parsed value stays in the model even if the save is cancelled later.
                this.View.Model.SetValue("FBeginTime", DateTime.Parse(FBeginTimess));//营业时间
                this.View.UpdateView();
            }
            //结束时间格式
            if (!StringHelper.IsDate(FEndTimeStartss))
            {
                errMsg = errMsg + ResManager.LoadKDString("结束时间格式不正确，请重新填写！", "016035000000023", SubSystemType.HM);
            }
            else
            {

                this.View.Model.SetValue("FEndTime", DateTime.Parse(FEndTimeStartss));//营业结束时间
            }
            //判断开始和结束时间关系
            if (StringHelper.IsDate(FBeginTimess) && StringHelper.IsDate(FEndTimeStartss))
            {
                // Equal times are rejected too, since the test uses <=.
                if (DateTime.Parse(FEndTimeStartss) <= DateTime.Parse(FBeginTimess))
                {
                    errMsg = errMsg + ResManager.LoadKDString("结束时间必须大于开始时间！", "016035000000024", SubSystemType.HM);
                }
                //判断营业时间大于24小时
                TimeSpan ts = DateTime.Parse(FEndTimeStartss) - DateTime.Parse(FBeginTimess);
                // The two span checks run independently. A begin at 22:00 and an end at 02:00 the
                // next day gives 4 hours and passes, while exactly 24 hours fails.
                if (ts.TotalHours >= 24)
                {
                    errMsg = errMsg + ResManager.LoadKDString("营业时间（结束时间 - 开始时间）不能大于24小时！\n", "016035000000024", SubSystemType.HM);
                }
                // Runs only when both strings parse, and each returned row names one clashing time
                // set by its FNUMBER and FNAME.
                DynamicObjectCollection overlapList = BusinessSettingListServiceHelper.GetTimeSetIsOverlap(this.View.Context, DateTime.Parse(FBeginTimess), DateTime.Parse(FEndTimeStartss), FNumber, FUseOrgId);
                if (overlapList != null && overlapList.Count > 0)
                {
                    foreach (var item in overlapList)
                    {
                        errMsg += $"时段设置与【{item["FNUMBER"]}】【{item["FNAME"]}】重叠，请重新设置时段！\n";
                    }
                    // The whole message built so far, earlier errors included, is passed through
                    // LoadKDString as its default text.
                    errMsg = ResManager.LoadKDString(errMsg,"016035000000025",SubSystemType.HM);
                }
            }
            if (errMsg != "")
            {
                this.View.ShowErrMessage(errMsg, errMsg, Kingdee.BOS.Core.DynamicForm.MessageBoxType.Advise);
                // Cancelling stops the save, and the begin and end values set above stay in the
                // model.
                e.Cancel = true;
                return;

            }
            else
            {
                // With no errors, the view is redrawn so that the computed begin and end times
                // appear.
                this.View.UpdateView();
            }
        }

        #endregion
    }
}
