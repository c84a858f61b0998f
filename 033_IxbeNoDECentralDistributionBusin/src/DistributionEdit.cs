/*
 * Lets a user publish a record to more organizations. On bind it reads FID and FTYPE from the open
 * parameters and lists each active, approved organization that has no T_SCMS_AnnouncementEntity
 * row for that record yet. Clicking F_JALMEREN_QUERY copies the ticked organizations into a
 * DataTable and bulk-loads it into a newly created temporary table. It then inserts from that
 * table into T_SCMS_AnnouncementEntity. The temporary table's name lives in tmpORGIDTb, so
 * CreateOrderFcParamDataTable must run before the DataTable is built and before the final insert.
 * The number of organizations added goes back to the parent window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Metadata.QueryElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using System.Text;
using IxbeNo.Core.SCM;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("请选择发布组织表单插件")]
    public class DistributionEdit : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// Holds the temporary table name from CreateOrderFcParamDataTable; it names both the
        /// DataTable passed to BulkInserts and the table the final insert reads from.
        /// </summary>
        string tmpORGIDTb = string.Empty;
        string FTYPE = string.Empty;
        long FID;

        public override void AfterBindData(EventArgs e)
        {
            // FID passes through Convert.ToInt32 before widening to long, so the id must fit in an
            // int.
            FID = Convert.ToInt32(View.OpenParameter.GetCustomParameter("FID"));
            FTYPE = Convert.ToString(View.OpenParameter.GetCustomParameter("FTYPE"));
            ORGID();
        }

        public override void AfterButtonClick(AfterButtonClickEventArgs e)
        {
            base.AfterButtonClick(e);
            switch (e.Key.ToUpperInvariant())
            {
                case "F_JALMEREN_QUERY":
                    Save();
                    break;

            }
        }

        /// <summary>
        /// Rebuilds the grid inside BeginIniti and EndIniti after emptying it, so a repeated bind
        /// starts from a clean list.
        /// </summary>
        public void ORGID()
        {
            View.Model.BeginIniti();
            View.Model.DeleteEntryData("FEntity");

            //开始取出所有组织信息
            string sqlStrOrg = $@"select O.FORGID,O.FNUMBER,OL.FNAME from T_ORG_ORGANIZATIONS O
            inner join  T_ORG_ORGANIZATIONS_L OL on O.FORGID = OL.FORGID and OL.FLOCALEID = {Context.UserLocale.LCID} and O.FFORBIDSTATUS = 'A' and O.FDOCUMENTSTATUS = 'C'  ";
            DynamicObjectCollection returnObj = DBServiceHelper.ExecuteDynamicObject(Context, sqlStrOrg);
            List<long> orglist = IFORG();
            int k = 0;

            //写入单据
            foreach (var orgRow in returnObj)
            {
                // The negated test lists only organizations not yet published for this record, so
                // an organization that already has it is not offered again.
                if (!orglist.Contains(Convert.ToInt32(orgRow["FORGID"])))
                {
                    // SetValue addresses rows by index, so k tracks the row just created and
                    // advances only when one is added.
                    View.Model.CreateNewEntryRow("FEntity");
                    View.Model.SetValue("FOrgNumber", orgRow["FNUMBER"], k);
                    View.Model.SetValue("FOrgName", orgRow["FNAME"], k); ;
                    View.Model.SetValue("FORGID", orgRow["FORGID"], k); ;
                    k++;
                }
            }
            View.Model.EndIniti();
            View.UpdateView("FEntity");
        }

        /// <summary>
        /// Lists the org ids already published for FID and FTYPE; an empty result means each
        /// active, approved organization is offered.
        /// </summary>
        public List<long> IFORG()
        {
            List<long> ORG = new List<long>();
            DynamicObjectCollection returnObj;
            string Sql = $"select * from T_SCMS_AnnouncementEntity where FID = {FID} and FTYPE = @FTYPE ";
            returnObj = DBServiceHelper.ExecuteDynamicObject(Context, Sql, null, null, CommandType.Text, new SqlParam("@FTYPE", KDDbType.String, FTYPE));
            foreach (var distributionRow in returnObj)
            {
                ORG.Add(Convert.ToInt32(distributionRow["FORGID"]));
            }
            return ORG;
        }

        private void Save()
        {
            Entity entity = View.Model.BillBusinessInfo.GetEntity("FEntity");
            //获取整单数据
            DynamicObjectCollection returnObj = View.Model.GetEntityDataObject(entity);
            if (returnObj == null)
                return;
            string errMessage = string.Empty;
            try
            {
                // The temporary table must exist and tmpORGIDTb must be set before the DataTable
                // is made, because the DataTable takes its name from that field.
                CreateOrderFcParamDataTable();
                //获取主键参数临时表
                DataTable table = CreateOrderFcParamTempTable();
                table.BeginInit();
                //构造数据体
                foreach (var entryRow in returnObj)
                {
                   
                        // A row counts as ticked when its CheckBox value prints as True, in any
                        // case.
                        if (entryRow["CheckBox"].ToString().ToUpperInvariant().Equals("TRUE"))
                        {
                        DataRow row = table.NewRow();
                        row["FID"] = FID;
                        row["FORGID"] = Convert.ToInt32(entryRow["ORGID"]);
                        row["FTYPE"] = FTYPE;
                        // Each row takes its own DateTime.Now reading as its publication date.
                        row["FDistrDate"] = System.DateTime.Now;
                        table.Rows.Add(row);
                        }
                }
                table.EndInit();
                int nNum = table.Rows.Count;
                // With nothing ticked the user is asked to choose; the temporary table already
                // exists, but nothing is written to T_SCMS_AnnouncementEntity.
                if (nNum ==0)
                {
                    View.ShowMessage("请选择发布组织！");
                    return;
                }


                // Rows are loaded into the temporary table first, then one INSERT ... SELECT
                // copies all of them into T_SCMS_AnnouncementEntity.
                DBUtils.BulkInserts(Context, table);
                string Sql = $"insert into {"T_SCMS_AnnouncementEntity"} (FID,FORGID,FTYPE,FDistrDate) select FID,FORGID,FTYPE,FDistrDate from {tmpORGIDTb} ";
                DBUtils.Execute(Context, Sql);
              
                // nNum is the count of organizations added; ticking 3 returns 3 to the parent.
                View.ReturnToParentWindow(nNum);
                View.Close();
            }
            catch (Exception ex)
            {
                // Any failure in the table creation, bulk load or insert is shown as a message,
                // and the dialog stays open.
                View.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Gets a temporary table name from the platform's IDBService, stores it in tmpORGIDTb and
        /// creates a table whose four columns match the DataTable from CreateOrderFcParamTempTable.
        /// </summary>
        protected void CreateOrderFcParamDataTable()
        {
            IDBService service = Kingdee.BOS.App.ServiceHelper.GetService<Kingdee.BOS.Contracts.IDBService>();
            tmpORGIDTb = service.CreateTemporaryTableName(this.Context);
            StringBuilder builder = new StringBuilder();
            builder.AppendLine($"/*dialect*/ CREATE TABLE {tmpORGIDTb} ( ");
            builder.AppendLine(" FID int NOT NULL DEFAULT 0, ");
            builder.AppendLine(" FORGID int NOT NULL DEFAULT 0, ");
            builder.AppendLine(" FTYPE NVARCHAR(100) NOT NULL DEFAULT(''),");
            builder.AppendLine(" FDistrDate Datetime NOT NULL DEFAULT('') ");
            builder.AppendLine(" ); ");
            // The CREATE runs in a new transaction scope of its own that is completed at once, so
            // it commits apart from any surrounding transaction.
            using (KDTransactionScope transactionScope = new KDTransactionScope(System.Transactions.TransactionScopeOption.RequiresNew))
            {
                DBUtils.Execute(Context, builder.ToString());
                transactionScope.Complete();
            }
        }

        /// <summary>
        /// Builds an empty DataTable named after tmpORGIDTb, with the same four column names and
        /// types, in the same order, as the temporary table.
        /// </summary>
        protected DataTable CreateOrderFcParamTempTable()
        {
            DataTable dt = new DataTable(tmpORGIDTb);
            DataColumn column = new DataColumn("FID", typeof(Int32));
            dt.Columns.Add(column);
            column = new DataColumn("FORGID", typeof(Int32));
            dt.Columns.Add(column);
            column = new DataColumn("FTYPE", typeof(string));
            dt.Columns.Add(column);
            column = new DataColumn("FDistrDate", typeof(DateTime));
            dt.Columns.Add(column);
            return dt;
        }

        
    }
}
