/*
 * Sets up the distribution gross profit report view. On load, it hands the FList grid a fixed list
 * of thirty column keys for its simplified layout. A double-click on any cell opens that row's
 * source bill in view mode. The bill form and key come from the row's FFORMID and FBILLID values,
 * so each report row has to carry both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Report.PlugIn.Args;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    /// <summary>
    /// 配送毛利润表
    /// </summary>
    [Description("配送毛利润表表单插件")]
    public class DistributionGrossProfitRptEdit : IxbeNo.DE.Core.PlugIn.AbstractCYSysReportPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            this.InitialData();
        }

        private void InitialData()
        {
            ReportHeader reportHeader = new ReportHeader();
            // Adding or removing a key here changes which columns the grid's simplified layout
            // includes.
            List<string> Simplizationcols = new List<string>();
            Simplizationcols.Add("FSALORGNUMBER");
            Simplizationcols.Add("FSALORGNAME");
            Simplizationcols.Add("FMATERIELNUMBER");
            Simplizationcols.Add("FMATERIELNAME");
            Simplizationcols.Add("FMATERIELGROUP" );
            Simplizationcols.Add("FMODEL");
            Simplizationcols.Add("FCURRENCY");
            Simplizationcols.Add("FSALDEPTNUMBER");
            Simplizationcols.Add("FSALDEPTNAME");
            Simplizationcols.Add("FSALGROUPNUMBER");
            Simplizationcols.Add("FSALGROUPNAME");
            Simplizationcols.Add("FSALERNUMBER");
            Simplizationcols.Add("FSALERNAME");
            Simplizationcols.Add("FBILLTYPE");
            Simplizationcols.Add("FBILLNO");
            Simplizationcols.Add("FCUSTOMERNUMBER");
            Simplizationcols.Add("FCUSTOMERNAME");
            Simplizationcols.Add("FCUSTCOUNTRY");
            Simplizationcols.Add("FCUSTDIST");
            Simplizationcols.Add("FCUSTGROUP");
            Simplizationcols.Add("FCUSTTYPE");
            Simplizationcols.Add("FSALUNITNAME");
            Simplizationcols.Add("FSALQTY");
            Simplizationcols.Add("FOUTSTOCKQTY");
            Simplizationcols.Add("FSALRECEIPT");
            Simplizationcols.Add("FCOST");
            Simplizationcols.Add("FPRICE");
            Simplizationcols.Add("FPERCOST");
            Simplizationcols.Add("FSALPROFIT");
            Simplizationcols.Add("FSALPROFITRATE");

            EntryGrid entryGrid = this.View.GetControl<EntryGrid>("FList");
            entryGrid.SetSimplizationColumns(Simplizationcols);
        }

        public override void CellDbClick(CellEventArgs Args)
        {

            // The clicked column makes no difference: the header's field name and column index are
            // read, but the bill shown depends only on the current row.
            ReportHeader Header = Args.Header;
            string fieldName = Header.FieldName.ToString().Trim();
            int colIndex = Header.ColIndex;
            // Both row values are turned into text; FBILLID is passed as the primary key of the
            // bill to open.
            string fid = this.View.GetCurrentRowValue("FFORMID").ToString();
            string ID = this.View.GetCurrentRowValue("FBILLID").ToString();
            BillShowParameter billShowParameter = new BillShowParameter();
            billShowParameter.Status = OperationStatus.VIEW;
            billShowParameter.FormId = fid;
            billShowParameter.PKey = ID;
            // Rows whose id is blank or 0 open nothing. For example, FBILLID 0 is skipped, while
            // 1001 opens that bill of the form named in FFORMID.
            if ( ID.Trim() != "" && ID.Trim() != "0") 
            {
                this.View.ShowForm(billShowParameter);
                ID = string.Empty;
                billShowParameter = new BillShowParameter();
            }
        }
    }
}
