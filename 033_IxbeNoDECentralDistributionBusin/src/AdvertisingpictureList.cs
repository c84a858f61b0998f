/*
 * A list plugin turns the toolbar's publish, cancel-publish and publish-query buttons into modal
 * dialogs for the selected advertising-picture bills. Each dialog gets the selected bill key or
 * keys in FID and the fixed type JALMEREN_SCMS_Advertisingpicture in FTYPE. The publish query also
 * gets the bill numbers in Ftitle. When a dialog closes, its integer return code decides whether
 * the list runs its Release or Unpublish operation. Publish and cancel-publish accept exactly one
 * selected row. The query accepts several rows, provided at least one of them has status C.
 */
using System;
using System.ComponentModel;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("广告图片轮播列表插件")]
    public class AdvertisingpictureList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // The key is upper-cased, so matching ignores case. TB_RELEASE and TBRELEASE both open
            // the publish dialog, and any other key does nothing beyond the base handler.
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TB_RELEASE":
                    ShowDistribution();
                    break;
                case "TBRELEASE":
                    ShowDistribution();
                    break;
                case "TBUNPUBLISH":
                    ShowDistributionCancel();    
                    break;
                case "JALMEREN_TBFBQUERY":
                    ShowDistributionQuery();
                    break;
            }
        }

        /// <summary>
        /// 发布Form显示
        /// </summary>
        private void ShowDistribution()
        {
            ListSelectedRowCollection rows = this.ListView.SelectedRowsInfo;
            string id = string.Empty;
            // Only a selection of exactly one row opens the dialog. An empty selection gets the
            // select-a-bill prompt, and two or more rows get the single-bill message.
            if (rows != null && rows.Count == 1)
            {
                // The selection holds one row, so this loop only picks up that row's primary key.
                foreach (var item in rows)
                {
                    id = item.PrimaryKeyValue;
                }
                // A blank key opens nothing and shows no message.
                if (!string.IsNullOrWhiteSpace(id))
                {
                    DynamicFormShowParameter form = new DynamicFormShowParameter();
                    form.OpenStyle.ShowType = ShowType.Modal;
                    form.FormId = "JALMEREN_SCMS_Distribution";
                    form.MultiSelect = false;
                    form.CustomParams.Add("FID", id);
                    form.CustomParams.Add("FTYPE", "JALMEREN_SCMS_Advertisingpicture");
                    // AfterShowLock receives the dialog's FormResult when the modal form closes.
                    this.View.ShowForm(form, new Action<FormResult>(this.AfterShowLock));
                }
            }
            else
            {
                if (rows.Count == 0)
                {
                    this.View.ShowMessage("请选择单据发布!");
                    return;
                }
                this.View.ShowMessage("只允许单个单据发布!");
            }
        }
        /// <summary>
        /// 取消Form显示
        /// </summary>
        private void ShowDistributionCancel()
        {
            ListSelectedRowCollection rows = this.ListView.SelectedRowsInfo;
            string id = string.Empty;
            if (rows != null && rows.Count ==1)
            {
                IDataRow listRow;
                foreach (var item in rows)
                {
                    listRow = item.DataRow;
                    id = item.PrimaryKeyValue;
                    // Cancel-publish requires document status C. Any other status shows the
                    // not-yet-published message and returns before the dialog is built.
                    if (!listRow["FDOCUMENTSTATUS"].ToString().ToUpperInvariant().Equals("C"))
                    {
                        this.View.ShowMessage("单据还未发布!");
                        return;
                    }
                }

                DynamicFormShowParameter form = new DynamicFormShowParameter();
                form.OpenStyle.ShowType = ShowType.Modal;
                form.FormId = "JALMEREN_SCMS_DistributionCancel";
                form.MultiSelect = false;
                form.CustomParams.Add("FID", id);
                form.CustomParams.Add("FTYPE", "JALMEREN_SCMS_Advertisingpicture");
                this.View.ShowForm(form, new Action<FormResult>(this.AfterShowLockCancel));
            }
            else
            {
                if (rows.Count == 0)
                {
                    this.View.ShowMessage("请选择单据取消发布!");
                    return;
                }
                this.View.ShowMessage("只允许单个单据取消发布!");
            }
        }
        /// <summary>
        /// 发布查询Form显示
        /// </summary>
        private void ShowDistributionQuery()
        {
            ListSelectedRowCollection rows = this.ListView.SelectedRowsInfo;
            string id = string.Empty;
            string title = string.Empty;
            bool nonePublished = true;
            // Unlike the other two buttons, the query accepts any number of selected rows.
            if (rows != null && rows.Count > 0)
            {
                int i = 0;
                IDataRow listRow;
                foreach (var item in rows)
                {
                    listRow = item.DataRow;
                    // nonePublished stays true only when no selected row has status C. One published row
                    // among the selection is enough to open the query.
                    if (listRow["FDOCUMENTSTATUS"].ToString().ToUpperInvariant().Equals("C"))
                    {
                        nonePublished = false;
                    }
                    if (i == 0)
                    {
                        // The keys are joined with commas and no leading separator, so keys 100
                        // and 101 give "100,101". The title always prefixes a comma, so bill
                        // numbers A1 and A2 give ",A1,A2".
                        id += item.PrimaryKeyValue;
                        title = title + "," + listRow["FBILLNO"];
                        i++;
                    }
                    else
                    {
                        id += "," + item.PrimaryKeyValue;
                        title = title + "," + listRow["FBILLNO"];
                    }
                }
                if (nonePublished)
                {
                    this.View.ShowMessage("选择的单据未发布!");
                    return;
                }
                DynamicFormShowParameter form = new DynamicFormShowParameter();
                form.OpenStyle.ShowType = ShowType.Modal;
                form.FormId = "JALMEREN_SCMS_DistributionQuery";
                form.MultiSelect = false;
                form.CustomParams.Add("FID", id);
                form.CustomParams.Add("Ftitle", title);
                form.CustomParams.Add("FTYPE", "JALMEREN_SCMS_Advertisingpicture");
                // The query dialog shares AfterShowLockCancel with cancel-publish, so a return
                // code of 0 from it also runs Unpublish.
                this.View.ShowForm(form, new Action<FormResult>(this.AfterShowLockCancel));
            }
            else
            {
                if (rows.Count == 0)
                {
                    this.View.ShowMessage("请选择单据发布查询!");
                    return;
                }
            }
        }

        protected void AfterShowLockCancel(FormResult result)
        {
            if (result.ReturnData != null)
            {
                // A null ReturnData, such as a dialog closed without data, skips everything.
                // Otherwise the value goes through Convert.ToInt32.
                int returnCode = Convert.ToInt32(result.ReturnData);
                if (returnCode == 0)
                {
                    // Only a return code of 0 runs Unpublish and reports success. Other codes
                    // leave the bill untouched.
                    this.View.InvokeFormOperation("Unpublish");
                    this.View.ShowMessage("取消发布成功!");
                }
            }
        }

        protected void AfterShowLock(FormResult result)
        {
            if (result.ReturnData != null)
            {
                int returnCode = Convert.ToInt32(result.ReturnData);
                // In the publish callback the test is reversed: any non-zero code runs Release,
                // and 0 does nothing.
                if (returnCode != 0)
                {
                    this.View.InvokeFormOperation("Release");
                }
            }
        }
    }
}
