/*
 * Report plug-in that opens the business detail report in a new main tab when a FQUERYDETAIL
 * button cell in the entry grid is clicked.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn;

namespace IxbeNo.DE.GM.Report.PlugIn
{
	[Description("团餐营业汇总报表表单插件")]
	public class GmBusinessDataSumEdit : AbstractSysReportPlugIn
    {
		public override void EntryButtonCellClick(EntryButtonCellClickEventArgs e)
		{
			base.EntryButtonCellClick(e);
            string fieldKey = e.FieldKey.ToUpperInvariant();
            if(fieldKey != null && fieldKey == "FQUERYDETAIL")
			{
				// Row -1 means no data row was hit, so nothing opens.
				if (e.Row == -1)
				{
					return;
				}
				// The detail report opens without its filter form, as a child of this page, with
				// IsConnDetail set.
				SysReportShowParameter sysReportShowParameter = new SysReportShowParameter
				{
					FormId = "JALMEREN_GM_BusinessDataDetailRpt",
					ParentPageId = View.PageId,
					IsShowFilter = false,
					IsConnDetail = true
				};
                sysReportShowParameter.OpenStyle.ShowType = ShowType.MainNewTabPage;
                View.ShowForm(sysReportShowParameter);
			}
		}
	}
}
