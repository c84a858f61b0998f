/*
 * Lets a user withdraw a published record from chosen organizations. When the dialog binds, it
 * reads the record id and type from the open parameters. It then fills the FEntity grid with each
 * active, approved organization that already has a row for that id and type in
 * T_SCMS_AnnouncementEntity. Clicking the F_JALMEREN_QUERY button deletes the rows of the ticked
 * organizations. It then hands the count of rows still left for that record back to the parent
 * window and closes.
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
using IxbeNo.Core.SCM;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("请选择取消发布组织表单插件")]
    public class DistributionCancelEdit : AbstractDynamicFormPlugIn
    {
        string tmpORGIDTb = string.Empty;
        /// <summary>
        /// The record type and id come in from the opener; AfterBindData must set both before
        /// ORGID, IFORG or Save build their queries.
        /// </summary>
        string FTYPE=string.Empty;
        long FID;

        public override void AfterBindData(EventArgs e)
        {
            FTYPE =Convert.ToString(View.OpenParameter.GetCustomParameter("FTYPE"));
            // FID goes through Convert.ToInt32 before widening to long, so the passed id must fit
            // in a 32-bit int or the conversion throws.
            FID = Convert.ToInt32(View.OpenParameter.GetCustomParameter("FID"));
            ORGID();
        }

        public override void AfterButtonClick(AfterButtonClickEventArgs e)
        {
            base.AfterButtonClick(e);
            // The key is upper-cased before matching, so the button is found whatever case its key
            // was defined in.
            switch (e.Key.ToUpperInvariant())
            {
                case "F_JALMEREN_QUERY":
                    Save();
                    break;

            }
        }
        public void ORGID()
        {
            // BeginIniti and EndIniti bracket the rebuild, and the grid is emptied first so a
            // repeated bind does not add the same organizations twice.
            View.Model.BeginIniti();
            View.Model.DeleteEntryData("FEntity");
            //开始取出所有组织信息
            string sqlStrOrg = $@"select O.FORGID,O.FNUMBER,OL.FNAME from T_ORG_ORGANIZATIONS O
            inner join  T_ORG_ORGANIZATIONS_L OL on O.FORGID = OL.FORGID and OL.FLOCALEID = {Context.UserLocale.LCID} and O.FFORBIDSTATUS = 'A' and O.FDOCUMENTSTATUS = 'C' ";
            // Only organizations with forbid status A and document status C are read, each named
            // in the current user's locale.
            DynamicObjectCollection returnObj = DBServiceHelper.ExecuteDynamicObject(Context, sqlStrOrg);
            // IFORG gives the ids already published for this record; only those are listed, the
            // reverse of the filter the publish dialog uses.
            List<long> orglist = IFORG();
            int k = 0;
            //写入单据
            foreach (var orgRow in returnObj)
            {
                // The int from the row widens to long for the comparison against the list, so an
                // id of 100 matches 100L.
                if (orglist.Contains(Convert.ToInt32(orgRow["FORGID"])))
                {
                    // SetValue addresses rows by index, so k holds the index of the row just
                    // created and advances only when a row is added.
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
        /// Returns the FORGID of each T_SCMS_AnnouncementEntity row for the current FID and FTYPE,
        /// with FTYPE passed as a parameter; an empty list leaves the grid empty.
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
                string FgetOrgID = string.Empty;
                int i = 0;
               
                
                // The ticked rows are gathered into a comma-separated id string for the delete's
                // IN list.
                foreach (var dataRow in returnObj)
                {

                    // A row counts as ticked when its CheckBox value prints as True, in any case.
                    if (dataRow["CheckBox"].ToString().ToUpperInvariant().Equals("TRUE"))
                    {
                        // The first ticked id is written bare and each later one gets a leading
                        // comma, so ids 101, 205 and 310 give "101,205,310".
                        if (i == 0)
                        {
                            FgetOrgID += Convert.ToInt32(dataRow["ORGID"]);
                            i++;
                        }
                        else
                        {
                            FgetOrgID += "," + Convert.ToInt32(dataRow["ORGID"]);
                            i++;
                        }
                        
                    }
                }
                // With nothing ticked the string stays empty, so no delete runs, the user is asked
                // to choose and the dialog stays open.
                if (!string.IsNullOrWhiteSpace(FgetOrgID))
                {
                    string Sql;
                    Sql= $@"delete T_SCMS_AnnouncementEntity where FID = {FID} and FTYPE = @FTYPE and FORGID in ({FgetOrgID}) ";
                    DBUtils.Execute(Context, Sql, new List<SqlParam> { new SqlParam("@FTYPE", KDDbType.String, FTYPE) });
                    // Querying again after the delete gives the organizations still holding this
                    // record; 5 published with 2 ticked returns 3 to the parent.
                    Sql = $"select * from T_SCMS_AnnouncementEntity where FID = {FID} and FTYPE = @FTYPE ";
                    DynamicObjectCollection remainObj = DBServiceHelper.ExecuteDynamicObject(Context, Sql, null, null, CommandType.Text, new SqlParam("@FTYPE", KDDbType.String, FTYPE));
                    i = remainObj.Count;
                    View.ReturnToParentWindow(i);
                    View.Close();
                }
                else
                {
                    View.ShowMessage("请选择取消发布组织!");
                    return;
                }
              
            }
            catch (Exception ex)
            {
                // A failure during the delete or the query after it is shown as a message, and the
                // dialog stays open.
                View.ShowMessage(ex.Message);
            }
        }

    }
}
