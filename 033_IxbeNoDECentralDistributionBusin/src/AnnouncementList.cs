/*
 * Offers the same publish, unpublish and publish-query actions as the announcement bill form, but
 * from the list, taking bill keys and statuses from the selected rows instead of an open model.
 * Publishing and unpublishing each require exactly one selected row, and unpublishing also
 * requires that row's FDOCUMENTSTATUS to be "C". The publish query accepts several rows and passes
 * their keys and titles as comma-joined strings. Each action opens a modal dialog, and the
 * callbacks invoke Release or Unpublish according to the integer the dialog returns.
 */
using System;
using System.ComponentModel;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.ServiceHelper;


namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("公告消息列表插件")]
    public class AnnouncementList : AbstractListPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // The base handler runs before the custom keys are dispatched; keys with no case here
            // get no extra action.
            base.BarItemClick(e);

            // TB_RELEASE and TBRELEASE both start publishing.
            switch (e.BarItemKey.ToUpperInvariant())
            {
                //发布
                case "TB_RELEASE":
                    ShowDistribution();
                    break;
                case "TBRELEASE":
                    ShowDistribution();
                    break;    
                //取消发布
                case "TBUNPUBLISH":
                    ShowDistributionCancel();
                    break;
                //发布查询
                case "JALMEREN_TBFBQUERY":
                    ShowDistributionQuery();
                    break;
                        
            }
        }


        /// <summary>
        /// 发布门店
        /// </summary>
        private void ShowDistribution()
        {
            //选择的行
            ListSelectedRowCollection currrowinfo = this.ListView.SelectedRowsInfo;
            #region 判断方式
            string strFID = string.Empty;
            //判断情况
            //确定必须选择一条数据
            if (currrowinfo != null && currrowinfo.Count == 1)
            {
                #region 开始发布发布门店
                // With exactly one selected row, this loop runs once and only captures its primary
                // key. Unlike cancelling, publishing does not check the row's status.
                foreach (ListSelectedRow row in currrowinfo)
                {
                    strFID = row.PrimaryKeyValue;
                }
                // A blank key skips the dialog, and because the else branch is not reached, no
                // message is shown either.
                if (!string.IsNullOrWhiteSpace(strFID))
                {
                    DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
                    showParameter.OpenStyle.ShowType = ShowType.Modal;
                    showParameter.FormId = "JALMEREN_SCMS_Distribution";
                    showParameter.MultiSelect = false;
                    showParameter.CustomParams.Add("FID", strFID);
                    showParameter.CustomParams.Add("FTYPE", "JALMEREN_Announcement");
                    this.View.ShowForm(showParameter, new System.Action<FormResult>(AfterShowLock));
                    return;
                }
                #endregion
            }
            else
            {
                // This branch covers both zero rows and two or more, e.g. three selected rows
                // produce the single-bill message.
                bool noneSelected = currrowinfo.Count == 0;
                if (noneSelected)
                {
                    this.View.ShowMessage("请选择单据发布!");
                }
                else
                {
                    this.View.ShowMessage("只允许单个单据发布!");
                }
            }




            #endregion
        }

        private void ShowDistributionCancel()
        {
            //选择的行
            ListSelectedRowCollection currrowinfo = this.ListView.SelectedRowsInfo;
            #region 判断方式
            string strFID = string.Empty;
            //判断情况
            //确定必须选择一条数据
            if (currrowinfo != null && currrowinfo.Count == 1)
            {
                #region 开始发布发布门店
                // The status is read from the row's list data, so it reflects the values as loaded
                // into the list.
                foreach (ListSelectedRow row in currrowinfo)
                {
                    IDataRow dataRow = row.DataRow;
                    string strFDOCUMENTSTATUS = dataRow["FDOCUMENTSTATUS"].ToString();
                    strFID = row.PrimaryKeyValue;
                    // Any status other than "C", in any case, stops with a not-published message
                    // before the dialog opens.
                    if (!strFDOCUMENTSTATUS.ToUpperInvariant().Equals("C"))
                    {
                        this.View.ShowMessage("单据还未发布!");
                        return;
                    }
                }
                DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
                showParameter.OpenStyle.ShowType = ShowType.Modal;
                showParameter.FormId = "JALMEREN_SCMS_DistributionCancel";
                showParameter.MultiSelect = false;
                showParameter.CustomParams.Add("FID", strFID);
                showParameter.CustomParams.Add("FTYPE", "JALMEREN_Announcement");
                this.View.ShowForm(showParameter, new System.Action<FormResult>(AfterShowLockCancel));
                return;
                #endregion
            }
            else
            {
                // Separates nothing selected from too many selected, so the user gets a matching
                // message.
                if (currrowinfo == null || currrowinfo.Count == 0)
                {
                    this.View.ShowMessage("请选择单据取消发布!");
                }
                else
                {
                    this.View.ShowMessage("只允许单个单据取消发布!");
                }
            }
            #endregion
        }

        private void ShowDistributionQuery()
        {
            //选择的行
            ListSelectedRowCollection currrowinfo = this.ListView.SelectedRowsInfo;
            #region 判断方式
            string strFID = string.Empty;
            string strnumber = string.Empty;
            // Stays true only while no selected row is published; a single "C" row is enough to
            // clear it.
            bool boolist = true;
            //判断情况
            //确定必须选择一条数据
            if (currrowinfo != null && currrowinfo.Count > 0)
            {
                // Records whether the first row has been written, so that later keys get a leading
                // comma.
                int i = 0;

                #region 开始发布发布门店
                foreach (ListSelectedRow row in currrowinfo)
                {
                    IDataRow dataRow = row.DataRow;
                    string strFDOCUMENTSTATUS = dataRow["FDOCUMENTSTATUS"].ToString();
                    if (strFDOCUMENTSTATUS.ToUpperInvariant().Equals("C"))
                    {
                        boolist = false;
                    }
                    if (i == 0)
                    {
                        // Keys are joined as "101,102,103", with no leading comma.
                        strFID = strFID + row.PrimaryKeyValue;//当前单据Pkvalue
                        // Unlike keys, titles always get a comma first, so titles A and B give
                        // ",A,B".
                        strnumber = strnumber + "," + dataRow["Ftitle"];
                        i += 1;
                    }
                    else
                    {
                        strFID = strFID + "," + row.PrimaryKeyValue;//当前单据Pkvalue
                        strnumber = strnumber + "," + dataRow["Ftitle"];
                    }

                }
                // The query is refused only when every selected row is unpublished; with statuses
                // C and A, both keys still go to the dialog.
                if (boolist)
                {
                    this.View.ShowMessage("选择的单据未发布!");
                    return;
                }
                DynamicFormShowParameter showParameter = new DynamicFormShowParameter();
                showParameter.OpenStyle.ShowType = ShowType.Modal;
                showParameter.FormId = "JALMEREN_SCMS_DistributionQuery";
                showParameter.MultiSelect = false;
                showParameter.CustomParams.Add("FID", strFID);
                showParameter.CustomParams.Add("Ftitle", strnumber);
                showParameter.CustomParams.Add("FTYPE", "JALMEREN_Announcement");
                // Shares AfterShowLockCancel with the cancel dialog, so a 0 returned here also
                // runs Unpublish.
                this.View.ShowForm(showParameter, new System.Action<FormResult>(AfterShowLockCancel));
                return;
                #endregion
            }
            else
            {

                // Reached only when nothing is selected, since any selection count above zero
                // takes the branch above.
                this.View.ShowMessage("请选择单据发布查询!");
            }
            #endregion
        }

        /// <summary>
        /// 取消发布后回调操作
        /// </summary>
        /// <param name="result"></param>
        protected void AfterShowLockCancel(FormResult result)
        {
            if (result.ReturnData != null)
            {
                // Only 0 runs Unpublish and reports success; other integers do nothing.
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
                // Any non-zero result, e.g. 1, runs Release; 0 leaves the selection unpublished.
                if (type != 0)
                {
                    this.View.InvokeFormOperation("Release");//执行发布操作
                }
            }
        }
    }
}
