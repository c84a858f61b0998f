/*
 * Handles the publish toolbar actions on an announcement bill form. Each button first checks
 * FDOCUMENTSTATUS from the model. Publishing is refused while the status is "Z", and unpublishing
 * and the publish query run only when it is "C". An allowed action opens a modal dialog keyed by
 * the bill's primary key, with FTYPE JALMEREN_Announcement. The dialog's ReturnData, read in a
 * callback, decides whether the Release or Unpublish operation is then invoked on this bill.
 */
using System;
using System.ComponentModel;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("公告消息表单插件")]
    public class AnnouncementEdit : AbstractBillPlugIn
    {

        /// <summary>
        /// 点击事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Invariant upper-casing lets keys such as "tbRelease" match. TB_RELEASE and TBRELEASE
            // are two keys for the same publish action and get identical handling.
            switch (e.BarItemKey.ToUpperInvariant())
            {
                //发布
                case "TB_RELEASE":
                    {
                        //获取单据状态
                        string strFDOCUMENTSTATUS = Convert.ToString(this.View.Model.GetValue("FDOCUMENTSTATUS"));
                        //判断是否新增单据，退出return
                        if (!strFDOCUMENTSTATUS.ToUpperInvariant().Equals("Z"))
                        {
                            // Convert.ToString turns a null status into "", which is not "Z", so
                            // such a bill still reaches the dialog.
                            ShowDistribution();
                        }
                        else
                        {
                            this.View.ShowMessage("请先保存单据!");
                        }
                        break;
                    }
                case "TBRELEASE":
                    {
                        //获取单据状态
                        string strFDOCUMENTSTATUS = Convert.ToString(this.View.Model.GetValue("FDOCUMENTSTATUS"));
                        //判断是否新增单据，退出return
                        if (!strFDOCUMENTSTATUS.ToUpperInvariant().Equals("Z"))
                        {
                            ShowDistribution();
                        }
                        else
                        {
                            this.View.ShowMessage("请先保存单据!");
                        }
                        break;
                    }
                //取消发布
                case "TBUNPUBLISH":
                    {
                        //获取单据状态
                        string strFDOCUMENTSTATUS = Convert.ToString(this.View.Model.GetValue("FDOCUMENTSTATUS"));
                        //判断是否是发布状态
                        if (strFDOCUMENTSTATUS.ToUpperInvariant().Equals("C"))
                        {
                            // Only a status equal to "C" after upper-casing (so "c" also passes)
                            // opens the cancel dialog.
                            ShowDistributionCancel();
                        }
                        else
                        {
                            this.View.ShowMessage("单据还未发布!");
                        }
                        break;
                        
                    }
                //发布查询
                case "JALMEREN_TBFBQUERY":
                    {
                        //获取单据状态
                        string strFDOCUMENTSTATUS = Convert.ToString(this.View.Model.GetValue("FDOCUMENTSTATUS"));
                        //判断是否是发布状态
                        if (strFDOCUMENTSTATUS.ToUpperInvariant().Equals("C"))
                        {
                            // The query dialog gets the same "C" status check as unpublishing.
                            ShowDistributionQuery();
                        }
                        else
                        {
                            this.View.ShowMessage("单据还未发布!");
                        }
                        break;
                        
                    }
            }
           }

        /// <summary>
        /// 发布门店
        /// </summary>
        private void ShowDistribution()
        {
            // Opens the distribution dialog modally; its answer arrives only through
            // AfterShowLock, so nothing after ShowForm here depends on it.
            DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
            showParameter.OpenStyle.ShowType = ShowType.Modal;
            showParameter.FormId = "JALMEREN_SCMS_Distribution";
            showParameter.MultiSelect = false;
            //当前单据Pkvalue
            showParameter.CustomParams.Add("FID", this.View.Model.GetPKValue().ToString());
            showParameter.CustomParams.Add("FTYPE", "JALMEREN_Announcement");
            this.View.ShowForm(showParameter, new Action<FormResult>(AfterShowLock));
        }

        private void ShowDistributionCancel()
        {
            // Uses the same parameters as ShowDistribution but a different form and callback, so a
            // result of 0 leads to Unpublish.
            DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
            showParameter.OpenStyle.ShowType = ShowType.Modal;
            showParameter.FormId = "JALMEREN_SCMS_DistributionCancel";
            showParameter.MultiSelect = false;
            //当前单据Pkvalue
            showParameter.CustomParams.Add("FID", this.View.Model.GetPKValue().ToString());
            showParameter.CustomParams.Add("FTYPE", "JALMEREN_Announcement");
            this.View.ShowForm(showParameter, new Action<FormResult>(AfterShowLockCancel));
        }

        private void ShowDistributionQuery()
        {
            DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
            showParameter.OpenStyle.ShowType = ShowType.Modal;
            showParameter.FormId = "JALMEREN_SCMS_DistributionQuery";
            showParameter.MultiSelect = false;
            //当前单据Pkvalue
            showParameter.CustomParams.Add("FID", this.View.Model.GetPKValue().ToString());
            // Adds the title alongside the key. Here exactly one key and one title are sent,
            // whereas the list plugin passes comma-joined strings.
            showParameter.CustomParams.Add("Ftitle", this.View.Model.GetValue("Ftitle").ToString());
            showParameter.CustomParams.Add("FTYPE", "JALMEREN_Announcement");
            // This dialog reuses AfterShowLockCancel, so a ReturnData of 0 from the query dialog
            // also runs Unpublish and shows the cancel message.
            this.View.ShowForm(showParameter, new Action<FormResult>(AfterShowLockCancel));
        }




        /// <summary>
        /// 取消发布后回调操作
        /// </summary>
        /// <param name="result"></param>
        protected void AfterShowLockCancel(FormResult result)
        {
            // A null ReturnData leaves the bill untouched.
            if (result.ReturnData != null)
            {
                // ReturnData must convert to an integer. Only 0 triggers unpublishing, e.g. 0 runs
                // Unpublish while 1 does nothing.
                int type = Convert.ToInt32(result.ReturnData);
                if (type == 0)
                {
                    this.View.InvokeFormOperation("Unpublish");//执行取消发布操作
                    this.View.ShowMessage("取消发布成功!");
                }
            }
        }

        /// <summary>
        /// 发布后回调操作
        /// </summary>
        /// <param name="result"></param>
        protected void AfterShowLock(FormResult result)
        {
            if (result.ReturnData != null)
            {
                int type = Convert.ToInt32(result.ReturnData);
                // This is the opposite test to the cancel callback: any non-zero value, e.g. 1 or
                // -1, runs Release, while 0 leaves the bill unpublished.
                if (type != 0)
                {
                    this.View.InvokeFormOperation("Release");//执行发布操作
                }
            }
        }
    }
}
