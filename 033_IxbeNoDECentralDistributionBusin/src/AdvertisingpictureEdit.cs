/*
 * Controls the carousel advertising bill's rotation-length field and its publish buttons. When a
 * picture changes, and after data binding, the code counts how many of the five fields FPicture1
 * to FPicture5 hold a non-blank value, and that count decides whether FRotationLength can be
 * edited. After a change, the count also decides whether the field must be filled in. Toolbar
 * clicks check FDOCUMENTSTATUS and then open one of three modal distribution forms, passing the
 * bill's primary key and its form type key. Each form's return value comes back through a
 * callback, which may then run the bill's Release or Unpublish operation.
 */
using System;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.Common;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 广告图片轮播表单插件
    /// </summary>
    [Description("广告图片轮播表单插件")]
    public class AdvertisingpictureEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// 值更改后，判断什么值被更改，执行对应的逻辑。
        /// </summary>
        /// <param name="e">传递参数，包括发生修改的行以及列对应属性。</param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // The counter starts at zero on every call, so it reflects all five fields as they are
            // now rather than a running total.
            int fpictureNumber = 0;

            switch (e.Field.Key.ToUpper())
            {
                // Each of the five cases repeats the same full count over all five pictures, so
                // which field fired does not matter; e.g. with FPicture1 and FPicture3 filled the
                // count is 2 either way. Changes to any other field fall to default and leave the
                // editor unchanged.
                case "FPICTURE1":
                    for (int i = 1; i <= 5; i++)
                    {
                        // A picture counts when Convert.ToString of its value is not null, empty
                        // or whitespace; a null value converts to an empty string and is not
                        // counted.
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(View.Model.GetValue("FPicture" + i))))
                        {
                            fpictureNumber += 1;
                        }
                    }
                    Enabled(fpictureNumber);
                    break;
                case "FPICTURE2":
                    for (int i = 1; i <= 5; i++)
                    {
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(View.Model.GetValue("FPicture" + i))))
                        {
                            fpictureNumber += 1;
                        }
                    }
                    Enabled(fpictureNumber);
                    break;
                case "FPICTURE3":
                    for (int i = 1; i <= 5; i++)
                    {
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(View.Model.GetValue("FPicture" + i))))
                        {
                            fpictureNumber += 1;
                        }
                    }
                    Enabled(fpictureNumber);
                    break;
                case "FPICTURE4":
                    for (int i = 1; i <= 5; i++)
                    {
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(View.Model.GetValue("FPicture" + i))))
                        {
                            fpictureNumber += 1;
                        }
                    }
                    Enabled(fpictureNumber);
                    break;
                case "FPICTURE5":
                    for (int i = 1; i <= 5; i++)
                    {
                        if (!string.IsNullOrWhiteSpace(Convert.ToString(View.Model.GetValue("FPicture" + i))))
                        {
                            fpictureNumber += 1;
                        }
                    }
                    Enabled(fpictureNumber);
                    break;
                default:
                    break;
            }

        }
        private DynamicObject GetObjectValue(string key)
        {
            return View.Model.GetValue(key) != null ? (DynamicObject)View.Model.GetValue(key) : null;
        }
        /// <summary>
        /// 在界面上所有数据绑定完成后触发。
        /// </summary>
        /// <param name="e"></param>
        public override void AfterBindData(EventArgs e)
        {
            // Same count as in DataChanged, run once the data is bound so a reopened bill starts
            // with the matching editable state.
            int fpictureNumber = 0;
            for (int i = 1; i <= 5; i++)
            {
                if (!string.IsNullOrWhiteSpace(Convert.ToString(View.Model.GetValue("FPicture" + i))))
                {
                    fpictureNumber += 1;
                }
            }
            // Only Enabled is set here; the must-input flag keeps its previous value until a
            // picture field changes and Enabled(int) runs.
            if (fpictureNumber > 1)
            {
                View.GetFieldEditor("FRotationLength", 0).Enabled = true;
            }
            else
            {
                View.GetFieldEditor("FRotationLength", 0).Enabled = false;
            }
        }

        /// <summary>
        /// 控制轮播时长是否可编辑及必录
        /// </summary>
        /// <param name="payType">图片数量</param>
        public void Enabled(int payType)
        {
            //多于一张图片时轮播时长可编辑且必录
            if (payType > 1)
            {
                // Two or more pictures make rotation length editable and required; with 0 or 1
                // picture the else branch locks it and clears the requirement, e.g. a count of 1
                // disables it.
                View.GetFieldEditor("FRotationLength", 0).Enabled = true;
                View.GetFieldEditor<FieldEditor>("FRotationLength", 0).SetCustomPropertyValue("MUSTINPUT", true);
            }
            else
            {
                View.GetFieldEditor("FRotationLength", 0).Enabled = false;
                View.GetFieldEditor<FieldEditor>("FRotationLength", 0).SetCustomPropertyValue("MUSTINPUT", false);
            }
        }
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            string fdocumentstatus;
            // Keys are upper-cased invariantly, so both the TB_RELEASE and TBRELEASE spellings
            // reach the release branch; unmatched keys do nothing.
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TB_RELEASE":
                case "TBRELEASE":
                    //检查单据状态
                    fdocumentstatus = Convert.ToString(View.Model.GetValue("FDOCUMENTSTATUS"));
                    // Release is offered for any status except "Z", including an empty status; a
                    // bill in status "Z" gets the save-first message instead.
                    if (!fdocumentstatus.ToUpperInvariant().Equals("Z"))
                    {
                        this.ShowDistribution();
                    }
                    else
                    {
                        View.ShowMessage("请先保存单据!");
                    }
                    break;
                case "TBUNPUBLISH":
                    //检查单据状态
                    fdocumentstatus = Convert.ToString(View.Model.GetValue("FDOCUMENTSTATUS"));
                    // Unpublish, like the distribution query below, requires status "C"; any other
                    // status shows the not-yet-published message.
                    if (fdocumentstatus.ToUpperInvariant().Equals("C"))
                    {
                        this.ShowDistributionCancel();
                    }
                    else
                    {
                        this.View.ShowMessage("单据还未发布!");
                    }
                    break;
                case "JALMEREN_TBFBQUERY":
                    //检查单据状态
                    fdocumentstatus = Convert.ToString(View.Model.GetValue("FDOCUMENTSTATUS"));
                    if (fdocumentstatus.ToUpperInvariant().Equals("C"))
                    {
                        this.ShowDistributionQuery();
                    }
                    else
                    {
                        this.View.ShowMessage("单据还未发布!");
                    }
                    break;
            }
        }

        private void ShowDistribution()
        {
            DynamicFormShowParameter formShowParameter = new DynamicFormShowParameter();
            formShowParameter.OpenStyle.ShowType = ShowType.Modal;
            formShowParameter.FormId = "JALMEREN_SCMS_Distribution";//分发公司 
            formShowParameter.MultiSelect = false;
            // FID carries the bill's primary key and FTYPE this bill's form id, both passed to the
            // modal form as custom parameters.
            formShowParameter.CustomParams.Add("FID", View.Model.GetPKValue().ToString());
            formShowParameter.CustomParams.Add("FTYPE", "JALMEREN_SCMS_Advertisingpicture");
            // AfterShowLock receives the form's result once the modal form closes.
            this.View.ShowForm(formShowParameter, AfterShowLock);

        }
        private void ShowDistributionCancel()
        {
            DynamicFormShowParameter formShowParameter = new DynamicFormShowParameter();
            formShowParameter.OpenStyle.ShowType = ShowType.Modal;
            formShowParameter.FormId = "JALMEREN_SCMS_DistributionCancel";//分发公司 
            formShowParameter.MultiSelect = false;
            formShowParameter.CustomParams.Add("FID", View.Model.GetPKValue().ToString());
            formShowParameter.CustomParams.Add("FTYPE", "JALMEREN_SCMS_Advertisingpicture");
            this.View.ShowForm(formShowParameter, AfterShowLockCancel);
        }
        private void ShowDistributionQuery()
        {
            DynamicFormShowParameter formShowParameter = new DynamicFormShowParameter();
            formShowParameter.OpenStyle.ShowType = ShowType.Modal;
            formShowParameter.FormId = "JALMEREN_SCMS_DistributionQuery";//分发公司 
            formShowParameter.MultiSelect = false;
            formShowParameter.CustomParams.Add("FID", View.Model.GetPKValue().ToString());
            // The query form also receives the bill number as Ftitle.
            formShowParameter.CustomParams.Add("Ftitle", View.Model.GetValue("FBILLNO").ToString());
            formShowParameter.CustomParams.Add("FTYPE", "JALMEREN_SCMS_Advertisingpicture");
            // This shares the cancel callback, so a 0 returned from the query form also runs
            // Unpublish and shows the cancel-success message.
            this.View.ShowForm(formShowParameter, AfterShowLockCancel);
        }
        protected void AfterShowLockCancel(FormResult result)
        {
            if (result.ReturnData != null)
            {
                // ReturnData is converted to an int and 0 triggers the Unpublish operation; a null
                // ReturnData does nothing.
                int isok = Convert.ToInt32(result.ReturnData);
                if (isok == 0)
                {
                    this.View.InvokeFormOperation("Unpublish");
                    this.View.ShowMessage("取消发布成功!");
                }
            }
        }
        protected void AfterShowLock(FormResult result)
        {
            if (result.ReturnData != null)
            {
                int isok = Convert.ToInt32(result.ReturnData);
                // This is the opposite rule from the cancel callback: any non-zero result runs
                // Release, and no message is shown.
                if (isok != 0)
                {
                    this.View.InvokeFormOperation("Release");
                }
            }
        }
    }
}
