/*
 * Form plug-in that lets a user define a recurring POS bill generation job. On load it fills
 * default values. When FSave is clicked, the fields are checked in a fixed order, and the first
 * failure shows a message and keeps the form open. After the checks pass, a platform schedule
 * record and a JALMEREN_SchedulePOS record that references it are saved. The user is then asked
 * whether to open the schedule list, and the form closes whichever answer is given. FCancel just
 * closes the form.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.SCM.Business;
using IxbeNo.Core.SCM.Args;
using IxbeNo.Core.SCM;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.DynamicForm;
using System.Data;
using IxbeNo.DE.ServiceHelper;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// Form plug-in that turns the filled-in schedule form into a platform scheduled task plus a
    /// JALMEREN_SchedulePOS record that points at it.
    /// </summary>
    [Description("创建POS销售单与POS营收帐单定时生成插件")]
    public class GeneratePOS : AbstractDynamicFormPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            // Defaults are written at load time, so they show before the user edits anything.
            SetScheduleDefault();
        }
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            // The button key is compared ignoring case.
            if (StringUtils.EqualsIgnoreCase(e.Key, "FSave"))
            {
                if (!CheckScheduled())
                {
                    // CheckScheduled has already shown the reason, so returning here keeps the
                    // form open for correction.
                    return;
                }
                CreateScheduled();
                View.ShowMessage(ResManager.LoadKDString("创建定时任务成功，当前界面将会关闭，立即打开定时核算列表查看状态？", "003192000020022", SubSystemType.SCM), MessageBoxOptions.YesNo, new Action<MessageBoxResult>(
                    delegate(MessageBoxResult result)
                    {
                        if (result == MessageBoxResult.Yes)
                        {
                            // The schedule list is opened only when no view is found for the
                            // parent page id. Otherwise the form just closes.
                            if (View.GetView(View.ParentFormView.PageId) == null)
                            {                            
                                ListShowParameter showParameter = new ListShowParameter();
                                showParameter.FormId = "JALMEREN_SchedulePOS";
                                showParameter.OpenStyle.ShowType = ShowType.Floating;
                                View.ShowForm(showParameter);                           
                            }
                        }
                        // Closing happens for both answers, after the list has been opened when
                        // requested.
                        View.Close();
                    }
                ));
            }
            if (StringUtils.EqualsIgnoreCase(e.Key, "FCancel"))
            {
                View.Close();
            }
        }

        protected void CreateScheduled()
        {
            // One transaction covers both saves. If the second save fails, the scheduled task is
            // not committed on its own without its JALMEREN_SchedulePOS record.
            using (KDTransactionScope scope = new KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
            {
                FormMetadata formMetaData = MetaDataServiceHelper.Load(Context, "BOS_SCHEDULETYPE") as FormMetadata;
                DynamicObject scheduleDynamicObject = new DynamicObject(formMetaData.BusinessInfo.GetDynamicObjectType());
                DynamicObject curObj = this.Model.DataObject;
                // The child row is built from the item type of the SCHEDULEINFO collection, so it
                // matches the schedule's entity metadata.
                DynamicObject scheduleInfoDynamicObject = new DynamicObject((scheduleDynamicObject["SCHEDULEINFO"] as DynamicObjectCollection).DynamicCollectionItemPropertyType);
                scheduleDynamicObject["NAME"] = curObj["TASKNAME"];
                scheduleDynamicObject["DESCRIPTION"] = curObj["TASKREMARKS"];
                // Server time is used rather than the client's clock, the same as for the
                // defaults.
                scheduleDynamicObject["CREATETIME"] = TimeServiceHelper.GetSystemDateTime(this.Context);
                // The task class is given as "type name, assembly name", and this is the job the
                // schedule runs.
                scheduleDynamicObject["SCHEDULECLASS"] = "IxbeNo.DE.TALNOVEL.App.Core.POSBillGenerateService,IxbeNo.DE.TALNOVEL.App.Core";
                scheduleInfoDynamicObject["EXECUTETIME"] = curObj["EXECUTETIME"];
                scheduleInfoDynamicObject["EXECUTEINTERVALUNIT"] = curObj["EXECUTEINTERVALUNIT"];
                scheduleInfoDynamicObject["EXECUTEINTERVAL"] = curObj["EXECUTEINTERVAL"];
                scheduleInfoDynamicObject["BEGINTIME"] = curObj["BEGINDATE"];
                scheduleInfoDynamicObject["ENDTIME"] = curObj["ENDDATE"];
                scheduleInfoDynamicObject["ISASYNCJOB"] = true;
                // The NoStart enum value is stored as a decimal string ("D" format).
                scheduleInfoDynamicObject["STATUS"] = ((int)ScheduleStatus.NoStart).ToString("D");
                (scheduleDynamicObject["SCHEDULEINFO"] as DynamicObjectCollection).Add(scheduleInfoDynamicObject);
                BusinessDataServiceHelper.Save(Context, scheduleDynamicObject);
                FormMetadata binfo = MetaDataServiceHelper.Load(Context, "JALMEREN_SchedulePOS") as FormMetadata;
                DynamicObject obj = new DynamicObject(binfo.BusinessInfo.GetDynamicObjectType());  
                // This relies on the Save above having filled ID on scheduleDynamicObject. Without
                // that, the link record would point at no schedule.
                obj["SCHEDULEID_ID"] = scheduleDynamicObject["ID"];
                obj["GenerateType"] = Convert.ToString(this.View.Model.GetValue("FGenerateType"));
                // With no org chosen the link stores 0. Otherwise it stores the org's ID. A
                // single-store generate type cannot reach this point without an org.
                obj["ORGID_Id"] = this.View.Model.GetValue("FORGID")==null?0:(this.View.Model.GetValue("FORGID") as DynamicObject)["ID"];
                BusinessDataServiceHelper.Save(Context, binfo.BusinessInfo, obj);
                // Commits both saves. If an exception skips this call, disposing the scope rolls
                // both back.
                scope.Complete();
            }
        }
        /// <summary>
        /// 设置定时核算默认值
        /// </summary>
        protected void SetScheduleDefault()
        {
            View.Model.SetValue("FTASKNAME", "营业帐单定时处理任务");
            DateTime current = TimeServiceHelper.GetSystemDateTime(this.Context);
            // The first run is 03:00 on the next server day. For example, a current time of 14:20
            // gives 03:00 tomorrow.
            View.Model.SetValue("FEXECUTETIME", current.Date.AddDays(1).AddHours(3));
            View.Model.SetValue("FBEGINDATE", current);
            // DateTime.MaxValue.Date is the last representable day at midnight, so the plan has no
            // practical end.
            View.Model.SetValue("FENDDATE", DateTime.MaxValue.Date);
            View.Model.SetValue("FEXECUTEINTERVALUNIT", 2);
        }
        /// <summary>
        /// 检查保存参数
        /// </summary>
        protected bool CheckScheduled()
        {
            // The checks run in this order, and only the first failing one is reported.
            if (string.IsNullOrWhiteSpace(Convert.ToString(View.Model.GetValue("FTASKNAME"))))
            {
                View.ShowMessage(ResManager.LoadKDString("任务名称必录！", "003192000020024", SubSystemType.SCM));
                return false;
            }
            // Generate type "1" needs an org. Other types may leave FORGID empty.
            if (Convert.ToString(View.Model.GetValue("FGenerateType")) == "1" && View.Model.GetValue("FORGID") == null)
            {
                View.ShowMessage(ResManager.LoadKDString("生成方式为单一门店时，组织必录！", "003192000020030", SubSystemType.SCM));
                return false;
            }
            if (View.Model.GetValue("FEXECUTETIME") == null)
            {
                View.ShowMessage(ResManager.LoadKDString("执行时间必录！", "003192000020025", SubSystemType.SCM));
                return false;
            }
            if (View.Model.GetValue("FBEGINDATE") == null)
            {
                View.ShowMessage(ResManager.LoadKDString("计划开始时间必录！", "003192000020026", SubSystemType.SCM));
                return false;
            }
            if (View.Model.GetValue("FENDDATE") == null)
            {
                View.ShowMessage(ResManager.LoadKDString("计划结束时间必录！", "003192000020027", SubSystemType.SCM));
                return false;
            }
            // The start must be strictly earlier than the end. Equal times are rejected, as are a
            // start of 10:00 and an end of 09:00.
            if (Convert.ToDateTime(View.Model.GetValue("FBEGINDATE")) >=
              Convert.ToDateTime(View.Model.GetValue("FENDDATE")))
            {
                View.ShowMessage(ResManager.LoadKDString("计划结束时间必须大于计划开始时间！", "003192000020028", SubSystemType.SCM));
                return false;
            }
            if (View.Model.GetValue("FExecuteIntervalUnit") == null)
            {
                View.ShowMessage(ResManager.LoadKDString("执行间隔单位必录！", "003192000020029", SubSystemType.SCM));
                return false;
            }
            // Convert.ToInt32 turns a null into 0, so an empty interval fails here together with
            // zero and negative values.
            if (Convert.ToInt32(View.Model.GetValue("FExecuteInterval")) <= 0)
            {
                View.ShowMessage(ResManager.LoadKDString("执行间隔必录！", "003192000020030", SubSystemType.SCM));
                return false;
            }
            return true;
        }

    }
}
