/*
 * Handles the toolbar of the business detail report. BarItemClick upper-cases the clicked item key
 * and, for TBDESC or TBDESC_NEW, opens a modal field-description form, each with its own form id.
 * Any other key is ignored.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Core;
using Kingdee.BOS;
using IxbeNo.DE.App.BusiAnalysis.Report;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// Report plug-in whose only added behavior is the toolbar handling below.
    /// </summary>
    [Description("营业明细报表客户端插件")]
    public class BizDetailRpt : AbstractCYSysReportPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
          }

        public override void OnInitialize(InitializeEventArgs e)
        {
         }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
         }

        //按钮事件
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Upper-casing the key lets mixed-case keys such as tbDesc match the upper-case case
            // labels.
            switch (e.BarItemKey.ToUpper())
            {
                //字段说明
                case "TBDESC":
                    OpenFiledDesc(e);
                    break;
                //字段说明
                case "TBDESC_NEW":
                    OpenFiledDesc_New(e);
                    break;

            }
        }


        //打开字段说明
        private void OpenFiledDesc(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter openParameter = new DynamicFormShowParameter();
            // Opened modally, so the user must close the description form before returning to the
            // report.
            openParameter.FormId = "JALMEREN_BizDetailRptDesc1";
            openParameter.OpenStyle.ShowType = ShowType.Modal;
            // The callback is empty, so whatever the description form returns is discarded and the
            // report stays unchanged after it closes.
            this.View.ShowForm(openParameter, delegate (FormResult result)
            {

            });
        }

        //打开字段说明
        private void OpenFiledDesc_New(BarItemClickEventArgs e)
        {
            DynamicFormShowParameter openParameter = new DynamicFormShowParameter();
            // This method differs from OpenFiledDesc only in the form id it opens.
            openParameter.FormId = "JALMEREN_BizDetailRptDesc_New";
            openParameter.OpenStyle.ShowType = ShowType.Modal;
            this.View.ShowForm(openParameter, delegate (FormResult result)
            {

            });
        }

      }
}
