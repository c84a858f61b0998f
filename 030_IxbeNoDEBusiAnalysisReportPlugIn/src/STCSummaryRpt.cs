/*
 * Report client plugin whose only own behaviour is on the toolbar: the TBDESC item opens a
 * separate field-description form without blocking the report. The load, initialize and bind-data
 * hooks add nothing beyond the base class.
 */
using System;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Interaction;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;
using Kingdee.BOS.Core.Report.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using System.Data.SqlClient;
using Kingdee.BOS.Orm;
using IxbeNo.SCM.Stock.Report.PlugIn;
using Kingdee.BOS;
using System.ComponentModel;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    #region 时段营报告
    [Description("同期对比分析报表客户端插件")]
    public class STCSummaryRpt : AbstractCYSysReportPlugIn
    {
        private static Action<FormResult> fl;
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

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Upper-casing the key makes the match case-insensitive, so the case label must stay
            // in upper case.
            switch (e.BarItemKey.ToUpper())
            {
                case "TBDESC":
                    OpenFiledDesc(e);
                    break;

            }

        }




        private void OpenFiledDesc(BarItemClickEventArgs e)
        {


            DynamicFormShowParameter dParam = new DynamicFormShowParameter();
            dParam.FormId = "JALMEREN_STCSummaryRptDesc1";
            // Opened non-modally, so the report stays usable while the description window is open.
            dParam.OpenStyle.ShowType = ShowType.NonModal;
            // The callback is empty, so closing the description form does not change the report.
            this.View.ShowForm(dParam, delegate (FormResult result) { });
        }


    }
    #endregion
}
