/*
 * Maintains a consumer category with a food entry (FEntity) and a flavour sub-entry
 * (FFeelSubEntity). Food and flavour lookups and edits both go through Common.SetNoUniqe, and in
 * BeforeUpdateValue its result decides whether the edit is cancelled. Picking a food rebuilds the
 * flavour rows from POS_FOODFEELRELATION with their default flags. DataChanged keeps the two
 * default flags consistent: ticking FIsDefault clears it on the other filled rows, and ticking
 * FIsGroupDefault clears it on other rows of the same flavour kind.
 */
using Kingdee.BOS.Orm.DataEntity;
using System;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using IxbeNo.DE.Core.PlugIn;
using System.ComponentModel;
using Newtonsoft.Json;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("消费者类别维护插件")]
    public class CustomerFoodTypeEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// F7过滤
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            Common cm = new Common();
            // Keys are upper-cased so the case labels match whatever case the field key arrives
            // in.
            switch (e.FieldKey.ToUpper())
            {
                case "FFOOD":
                    // The same helper serves both events: here the F7 args are passed and the
                    // update args are null, the reverse of BeforeUpdateValue.
                    cm.SetNoUniqe(this.View, null, e, "FEntity", "FOODID");
                    break;
                case "FFEELID":
                    cm.SetNoUniqe(this.View, null, e, "FFeelSubEntity", "FID");
                    break;
                default:
                    break;
            }
        }

        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            Common cm = new Common();
            switch (e.Key.ToUpper())
            {
                case "FFOOD":
                    // A cancelled edit returns at once, so the flavour rows are only rebuilt for a
                    // food the helper accepted.
                    e.Cancel = cm.SetNoUniqe(this.View, e, null, "FEntity", "FOODID");
                    if (e.Cancel)
                        return;
                    // A cleared value gives null, and then the flavour rows are left as they are.
                    var food = e.Value as DynamicObject;
                    if (food == null) break;
                    // Every flavour row is replaced by those linked to the new food, so manual
                    // flavour edits are lost when the food changes.
                    this.SetDefaultSubEntry(Convert.ToInt64(food["Id"]));
                    break;
                case "FFEELID":
                    e.Cancel = cm.SetNoUniqe(this.View, e, null, "FFeelSubEntity", "FID");
                    break;
                default:
                    break;
            }
        }

        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.FieldName.ToUpper())
            {
                case "FISDEFAULT":
                    // Only ticking acts. The SetValue(false) calls below raise DataChanged again
                    // with false and stop here, so they do not recurse.
                    if (!Convert.ToBoolean(e.NewValue)) break;
                    var fFeelSubEntityItems = AbstractBillPlugInExt.GetEntryItems(this, "FFeelSubEntity");
                    for (var ii = 0; ii < fFeelSubEntityItems.Count; ii++)
                    {
                        // Rows without a flavour and the row just ticked are skipped.
                        if (fFeelSubEntityItems[ii]["FFeelID"] != null && ii != e.Row)
                        {
                            this.View.Model.SetValue("FIsDefault", false, ii);
                        }
                    }
                    break;
                case "FISGROUPDEFAULT":
                    if (!Convert.ToBoolean(e.NewValue)) break;
                    var fFeelSubEntityItemss = AbstractBillPlugInExt.GetEntryItems(this, "FFeelSubEntity");
                    var rowFeel = fFeelSubEntityItemss[e.Row]["FFeelID"] as DynamicObject;
                    if (rowFeel == null) break;
                    // The group is the flavour's FeelKindEntry_Id. Example: rows 0, 1 and 2 have
                    // kinds 5, 5 and 7; ticking row 1 clears row 0 and leaves row 2.
                    var fFeel_Id = Convert.ToInt64(rowFeel["FeelKindEntry_Id"]);
                    for (var ii = 0; ii < fFeelSubEntityItemss.Count; ii++)
                    {
                        if (fFeelSubEntityItemss[ii]["FFeelID"] != null)
                        {
                            var FFeelID_FeelKindEntry_Id = Convert.ToInt64(((fFeelSubEntityItemss[ii]["FFeelID"]) as DynamicObject)["FeelKindEntry_Id"]);
                            if (ii != e.Row && FFeelID_FeelKindEntry_Id == fFeel_Id)
                            {
                                this.View.Model.SetValue("FIsGroupDefault", false, ii);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// 设置口味默认
        /// </summary>
        /// <param name="foodId"></param>
        private void SetDefaultSubEntry(long foodId)
        {
            // foodId is a long, so only digits are concatenated into the SQL.
            var sql = "SELECT FFeelID, IsDefault, FISGroupDefault FROM POS_FOODFEELRELATION WHERE FOODID = " + foodId;
            var jsonArr = DBUtils.ExecuteDynamicObject(Context, sql);
            // Old rows are deleted first so the new rows start at index 0 and line up with i.
            this.View.Model.DeleteEntryData("FFeelSubEntity");
            for (var i = 0; i < jsonArr.Count; i++)
            {
                this.View.Model.CreateNewEntryRow("FFeelSubEntity");
                this.View.Model.SetValue("FFeelID", jsonArr[i]["FFeelID"], i);
                // The stored flag is read as a number: 0 gives "False" and any other value gives
                // "True".
                this.View.Model.SetValue("FIsDefault", Convert.ToInt16(jsonArr[i]["IsDefault"]) == 0 ? false.ToString() : true.ToString(), i);
                this.View.Model.SetValue("FISGroupDefault", Convert.ToInt16(jsonArr[i]["FISGroupDefault"]) == 0 ? false.ToString() : true.ToString(), i);
            }
            // Redraws the sub-entry grid after it has been filled through the model.
            this.View.UpdateView("FFeelSubEntity");
        }
    }
}
