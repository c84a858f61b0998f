/*
 * Edit-form plug-in that limits which files the FInstructionFileName upload control accepts and
 * tracks whether an upload is running. The upload control's StateChanged custom event sets the
 * shared isUploading flag. When an upload starts, it also opens a progress form driven by a
 * background task. That task raises a simulated progress value in the view session, then polls the
 * flag until the upload ends, and finally reports completion and releases the form. BeforeSave
 * reads the same flag to block saving mid-upload, and DataChanged switches the upload filter when
 * FInstructionType changes.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.JSON;
using Kingdee.BOS.KDThread;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;


namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    [HotUpdate]
    [Description("作业指南编辑插件")]
    public class EngineeringInstructionEdit : AbstractCKBillPlugin
    {

        /// <summary>
        /// Shared between the UI events and the background progress task: set true when the upload
        /// control reports state 0 and cleared on state 2; the task and BeforeSave both read it.
        /// </summary>
        private bool isUploading = false;

        /// <summary>
        /// 展示进度条
        /// </summary>
        private void ShowProgressBar(bool userTruePro)
        {
            // Opens the platform progress form with an empty close callback; the bar's value comes
            // from the session key written by the task below.
            ViewUtils.ShowProcessFormDefault(this.View, formResult =>
            {
            }, userTruePro, true, "正在上传文件");

            //开启线程--填充进度条
            MainWorker.QuequeTask(this.View.Context, () =>
            {
                try
                {
                    //进度条进度值
                    for (decimal i = 1.0m; i < 30m; i++)
                    {
                        // Each step waits 100 ms, so the 29 steps take about three seconds unless
                        // the upload ends first.
                        Thread.Sleep(100);

                        if (!isUploading)
                        {
                            break;
                        }
                        // Progress is i/30 of 100, rounded: i = 15 gives 50, and the last step, i
                        // = 29, gives 97, so the bar only reaches 100 in the finally block.
                        this.View.Session["ProcessRateValue"] = Convert.ToInt32(((i / 30.0m) * 100));
                    }
                    //进度完成之后，进入等待状态
                    while (isUploading)
                    {
                        // Holds the bar near full while the upload continues, checking the flag
                        // every 200 ms.
                        Thread.Sleep(200);
                    }
                    if (!isUploading)
                    {
                        this.View.ShowMessage("上传指南文件已经完成!!!");
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the task is shown to the user, and the finally block still
                    // closes out the bar.
                    this.View.ShowErrMessage(ex.Message);
                }
                finally
                {
                    //发送动作--释放进度条
                    this.View.Session["ProcessRateValue"] = 100;
                    // Pushes the session change to the client; writing 100 first lets the progress
                    // form finish whether the task ended normally or by exception.
                    this.View.SendDynamicFormAction(this.View);
                }
            }, null);
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // On each bind the upload control starts with the image filter, the same one that type
            // 1 selects below.
            this.View.GetControl("FInstructionFileName").SetCustomPropertyValue("UploadFilter", "图片|*.jpg;*.png;*.bmp;*.gif;*.jpeg");
        }

        public override void CustomEvents(CustomEventsArgs e)
        {
            base.CustomEvents(e);
            switch (e.Key)
            {
                case "FINSTRUCTIONFILENAME":
                    {
                        //上传附件有没有结束？
                        if (e.EventName.EqualsIgnoreCase("StateChanged"))
                        {
                            // The event arguments arrive as a JSON string; a null result ends
                            // handling without touching the flag.
                            JSONObject jo = KDObjectConverter.DeserializeObject<JSONObject>(e.EventArgs);
                            if (jo == null)
                                break;

                            //开始上传
                            if (Convert.ToInt32(jo["State"]) == 0)
                            {
                                // The flag is set before the task starts so that the task's first
                                // check does not break out of the loop at once.
                                isUploading = true;
                                this.ShowProgressBar(true);
                            }

                            //终止上传
                            if (Convert.ToInt32(jo["State"]) == 2)
                            {
                                // Clearing the flag lets the waiting task finish and show its
                                // message, and lets BeforeSave allow the save again.
                                isUploading = false;
                            }
                        }
                        break;
                    }
            }
        }

        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            if (isUploading)
            {
                // Cancelling keeps the record from being saved while the file upload is still
                // running.
                e.Cancel = true;
                this.View.ShowErrMessage("指南文件没有上传完毕，请等待!");
            }
        }

        /// <summary>
        /// 状态变更处理
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key)
            {
                case "FInstructionType":
                    {
                        // Types 1 to 4 choose image, video, PDF or any-file filters; any other
                        // value leaves the current filter in place.
                        switch (Convert.ToInt32(e.NewValue))
                        {
                            case 1:
                                {
                                    this.View.GetControl("FInstructionFileName").SetCustomPropertyValue("UploadFilter", "图片|*.jpg;*.png;*.bmp;*.gif;*.jpeg");
                                    break;
                                }
                            case 2:
                                {
                                    this.View.GetControl("FInstructionFileName").SetCustomPropertyValue("UploadFilter", "视频文件|*.avi;*.rmvb");
                                    break;
                                }
                            case 3:
                                {
                                    this.View.GetControl("FInstructionFileName").SetCustomPropertyValue("UploadFilter", "pdf文件|*.pdf");
                                    break;
                                }
                            case 4:
                                {
                                    this.View.GetControl("FInstructionFileName").SetCustomPropertyValue("UploadFilter", "所有文件|*.*");
                                    break;
                                }
                        }
                        // Refreshes the control so the new filter reaches the client.
                        this.View.UpdateView("FInstructionFileName");
                        break;
                    }
            }
        }
    }
}
