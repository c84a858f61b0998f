/*
 * Keeps a food's default unit in step with the FIsDefault flag of the food unit record being
 * saved. BeforeSave records the flag as stored in pos_feels and the flag as entered on the form.
 * AfterSave compares the two and acts only when they differ. In that case it loads the
 * organizations listed in the locked FIsDefault control policy. When the flag was turned on, it
 * first demotes the other default units of the same food. It then writes this record's id, or 0
 * when the flag was turned off, into defFoodUnitId of pos_fooddef. AfterBindData fills in and
 * locks the food field when the form is opened inside a saved food form.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.DE.TALNOVEL.ServiceHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 描述：食品单位维护插件
    /// </summary>
    [Description("食品单位维护插件")]
    public class JALMERENFoodUnitEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// Flag as stored in pos_feels before this save, so AfterSave can tell whether the save
        /// changed it.
        /// </summary>
        bool beforeSaveCheck;
        /// <summary>
        /// Flag as entered on the form, captured in BeforeSave so AfterSave compares values taken
        /// at the same moment.
        /// </summary>
        bool afterSaveCheck;
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);
            string sqlBefore = $@"select isdefault from pos_feels where fid = {this.View.Model.DataObject["Id"]}";
            // The third argument is the fallback value, so a record with no stored row (for
            // example a new one) counts as not default.
            beforeSaveCheck = DBUtils.ExecuteScalar<bool>(Context, sqlBefore, false);
            afterSaveCheck = Convert.ToBoolean(this.View.Model.GetValue("FIsDefault"));
        }
        public override void AfterSave(AfterSaveEventArgs e)
        {
            base.AfterSave(e);
            int orgId = Convert.ToInt32(this.View.Model.DataObject["UseOrgId_Id"]);
            int id = Convert.ToInt32(this.View.Model.DataObject["Id"]);
            int foodId = Convert.ToInt32(this.View.Model.DataObject["UseUnitFood_Id"]);
            // A unit with no food linked has nothing in pos_fooddef to update, so the save ends
            // here.
            if (foodId == 0)
                return;
            string foodNumber = ((DynamicObject)this.View.Model.DataObject["UseUnitFood"])["Number"].ToString();
            // Only a change is propagated. For example, stored 0 and form 1 turns the default on,
            // and stored 1 and form 0 turns it off.
            if (beforeSaveCheck != afterSaveCheck)
            {
                List<int> orgIds = GetAllcateOrgIds();
                // Turning the flag on first demotes any other default unit of the same food in
                // this organization. This keeps a single default per food. Turning it off skips
                // this step.
                if (afterSaveCheck)
                {
                    HandleElseFoodDefaultUnit(orgId, orgIds, id, foodNumber);
                }
                // Writes f.fid when the flag is on and 0 when it is off, for the use organization
                // plus the policy's target organizations.
                UpdateFoodDefaultUnit(orgId, orgIds, id, afterSaveCheck);
            }
        }
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            var foodFormView = this.View.ParentFormView?.ParentFormView;
            // The grandparent view must be the food form and its food must already be saved (Id
            // not 0) before it is copied in and locked.
            if (foodFormView != null && foodFormView.BillBusinessInfo.GetForm().Id == "DE_TALNOVEL_Food"
                && Convert.ToInt32(foodFormView.Model.DataObject["Id"]) != 0)
            {
                this.View.Model.SetValue("FUseUnitFood", this.View.ParentFormView.ParentFormView.Model.DataObject["Id"]);
                this.View.GetControl("FUseUnitFood").Enabled = false;
            }
        }
        private List<int> GetAllcateOrgIds()
        {
            string sql = string.Format(@"SELECT  tobt.FTARGETORGID
FROM    T_ORG_BDCtrlPolicy TOB
        INNER JOIN T_ORG_BDCtrlTOrgEntry TOBT ON TOBT.FPOLICYID = TOB.FPOLICYID
        INNER JOIN T_ORG_BDCtrlPropEntry TOBP ON TOBP.FTARGETORGENTRYID = TOBT.FTARGETORGENTRYID
                                                 AND FKEY = 'FIsDefault'
                                                 AND FCONTROLTYPEID = 1
                                                 AND FLOCKED = 1
WHERE  FBASEDATATYPEID = 'JALMEREN_FoodUnitEntry'");
            // Returns the target organization ids of the policy. The list may be empty, in which
            // case AppendOrgId falls back to the single organization.
            return DBUtils.ExecuteEnumerable(this.Context, sql).Select(x => x.GetInt32(0)).ToList();
        }
        private void HandleElseFoodDefaultUnit(int orgId, List<int> orgIds, int id, string foodNumber)
        {
            string sql = $@"SELECT f.fid FROM  pos_feels f 
INNER JOIN pos_fooddef def ON def.FOODID = f.fuseunitfood
WHERE def.FNUMBER=@FNumber and f.ISDEFAULT = 1 AND f.fid<>{id} AND f.FMASTERID = f.fid and f.fuseorgid = {orgId}";
            // FMASTERID = fid keeps only rows that are their own master, and fid <> id leaves out
            // the record just saved.
            var feels = DBUtils.ExecuteEnumerable(this.Context, sql, CommandType.Text, new SqlParam("@FNumber", KDDbType.String, foodNumber));
            if (!feels.Any())
                return;
            foreach (var feel in feels)
            {
                int feelId = feel.GetInt32(0);
                SetElseNotDefault(feelId, orgId, orgIds);
            }
        }
        private void SetElseNotDefault(int id, int orgId, List<int> orgIds)
        {
            string sql = $@"update pos_feels set isdefault = 0 where FMASTERID = {id} and fuseorgid in ({AppendOrgId(orgId, orgIds)})";
            DBUtils.Execute(this.Context, sql);
            // The pos_fooddef reset below covers only the policy organizations. Without them the
            // IN list would be empty, so the method stops here.
            if (!orgIds.Any())
                return;
            sql = $@"/*dialect*/ UPDATE def set def.defFoodUnitId= 0 FROM pos_fooddef def
INNER JOIN pos_feels f ON def.FOODID = f.fuseunitfood
WHERE f.FMASTERID = {id} and f.fuseorgid in ({string.Join(",", orgIds)})";
            DBUtils.Execute(this.Context, sql);
        }
        private void UpdateFoodDefaultUnit(int orgId, List<int> orgIds, int id, bool afterSaveCheck)
        {
            string sql = $@"/*dialect*/ UPDATE def set def.defFoodUnitId= {(afterSaveCheck ? "f.fid" : "0")} FROM pos_fooddef def
INNER JOIN pos_feels f ON def.FOODID = f.fuseunitfood
WHERE f.FMASTERID = {id} and f.fuseorgid in ({AppendOrgId(orgId, orgIds)})";
            DBUtils.Execute(this.Context, sql);
        }
        /// <summary>
        /// Builds the IN list for SQL. For example, orgId 100 with orgIds [101,102] gives
        /// "100,101,102", and an empty list gives "100".
        /// </summary>
        private string AppendOrgId(int orgId, List<int> orgIds)
        {
            if (orgIds.Any())
            {
                return orgId + "," + string.Join(",", orgIds);
            }
            else
                return orgId.ToString();
        }
    }
}
