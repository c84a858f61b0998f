/*
 * Runs a base-data check for one organization and one base-data id when the TBCHECK toolbar button
 * is pressed, then lists the results in the FEntity grid. Check reads FOrgID and FBasedataId from
 * the header and passes them to PermissionControlServiceHelper.Check. Show then reads
 * PermissionControlServiceHelper.ShowResult and rebuilds the grid from it.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.ServiceHelper;
using System;
using System.ComponentModel;
using System.Data;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("基础资料数据检测客户端插件")]
    public class BaseDataCheck : AbstractDynamicFormPlugIn
    {
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpper())
            {
                case "TBCHECK":
                    Check();
                    // Check's return value is not tested here, so Show runs after it in every
                    // case.
                    Show();
                    break;
            }
        }


        private bool Check()
        {
            long orgID = 0;
            string basedataid = string.Empty;
            DynamicObject obj = View.Model.GetValue("FOrgID") as DynamicObject;
            if (obj == null)
            {
                View.ShowErrMessage("使用组织必须录入！");
                return false;
            }
            // The organization id is read from the "Id" property of the referenced organization
            // object.
            orgID = Convert.ToInt64(obj["Id"]);
            basedataid = View.Model.GetValue("FBasedataId").ToString();
            PermissionControlServiceHelper.Check(base.Context, orgID, basedataid);
            return true;
        }
        private bool Show()
        {
            DynamicObjectCollection dyndata = PermissionControlServiceHelper.ShowResult(base.Context);
            // The grid is emptied before it is filled, so each click shows only the latest result
            // set. UpdateView after EndIniti redraws the grid.
            View.Model.BeginIniti();
            View.Model.DeleteEntryData("FEntity");
            for (int i = 0; i < dyndata.Count; i++)
            {
                // Each result record gets a new row, and its six columns are copied field by
                // field.
                int row = AddNewRowToEntity("FEntity");
                View.Model.SetValue("FCreateOrgID", dyndata[i]["FCreateOrgID"], row);
                View.Model.SetValue("FUseOrgID", dyndata[i]["FUseOrgID"], row);
                View.Model.SetValue("FBaseDataType", dyndata[i]["FBaseDataType"], row);
                View.Model.SetValue("FNumber", dyndata[i]["FNumber"], row);
                View.Model.SetValue("FName", dyndata[i]["FName"], row);
                View.Model.SetValue("FNote", dyndata[i]["FNote"], row);
            }
            View.Model.EndIniti();
            View.UpdateView("FEntity");
            return true;
        }

        protected int AddNewRowToEntity(string entryKey)
        {
            View.Model.CreateNewEntryRow(entryKey);
            // Returns the index of the last row, which is the count minus one; after a third row
            // is created the index is 2.
            return View.Model.GetEntryRowCount(entryKey) - 1;
        }
    }
}
