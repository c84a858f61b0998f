/*
 * A dialog that lists influence factors for an organization and estimate date, lets the user tick
 * the ones that apply and returns the ticked rows to the parent form. On bind, setEntry fills
 * FEntity from UnitsApplyGoodsServiceHelper.GetFoodInfluence using the orgId, estimateDate and
 * incloudFood open parameters, and ticks rows whose NatureCompute is "1". setSelect then ticks
 * rows that match a list passed in earlier and locks the checkbox on those NatureCompute "1" rows.
 * OK turns the ticked rows into InfluenceFactorArg objects and returns them; Cancel closes the
 * dialog.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using IxbeNo.DE.Core.TALNOVEL;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("影响因子插件")]
    public class InfluenceFactorEdit : AbstractDynamicFormPlugIn
    {
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // setEntry must run first, because setSelect works on the rows it creates.
            this.setEntry();
            this.setSelect();
        }

        public override void ButtonClick(ButtonClickEventArgs e)
        {
            base.ButtonClick(e);
            switch (e.Key.ToUpperInvariant())
            {
                case "FBTNOK":
                    List<InfluenceFactorArg> influenceFactorArgList = new List<InfluenceFactorArg>();
                    // Rows are read through the data object collection JALMEREN_Influence by
                    // property names (CheckBox, EffectValue, ...), not by field keys.
                    DynamicObjectCollection influences = View.Model.DataObject["JALMEREN_Influence"] as DynamicObjectCollection;
                    foreach (DynamicObject influence in influences)
                    {
                        if (Convert.ToBoolean(influence["CheckBox"]) == true)
                        {
                            InfluenceFactorArg influenceFactorArg = new InfluenceFactorArg();
                            influenceFactorArg.InfluenceFactor = influence["InfluenceFactor"].ToString();
                            influenceFactorArg.EffectValue = Convert.ToDecimal(influence["EffectValue"]);
                            influenceFactorArg.EntryText = influence["EntryText"].ToString();
                            influenceFactorArg.Type = influence["Type"].ToString();
                            influenceFactorArg.NatureCompute = influence["NatureCompute"].ToString();
                            influenceFactorArg.EstimateDate = Convert.ToDateTime(influence["EstimateDate"]);
                            influenceFactorArg.SpecialType = influence["SpecialType"].ToString();
                            influenceFactorArg.EventName = influence["EventName"].ToString();
                            influenceFactorArgList.Add(influenceFactorArg);
                        }
                    }
                    // Without a parent view the method returns here: the dialog stays open and the
                    // list just built is dropped.
                    if (View.ParentFormView == null)
                    {
                        return;
                    }
                    View.ReturnToParentWindow(influenceFactorArgList);
                    View.Close();
                    break;

                case "FBTNCANCEL":
                    View.Close();
                    break;
            }
        }

        /// <summary>
        /// 设置分录（返回餐厅、门店等行的影响因子集合）
        /// </summary>
        private void setEntry( )
        {
            object orgExp = View.OpenParameter.GetCustomParameter("orgId");
            long orgId = Convert.ToInt64(orgExp);
            DateTime estimateDate = Convert.ToDateTime(View.OpenParameter.GetCustomParameter("estimateDate"));
            // The flag is true only when the parameter is absent; any value passed, even true,
            // makes it false.
            bool incloudFood = View.OpenParameter.GetCustomParameter("incloudFood") == null ? true : false;
            DynamicObjectCollection influenceRows = UnitsApplyGoodsServiceHelper.GetFoodInfluence(Context, orgId, estimateDate, 1, incloudFood);
            // Existing rows are cleared first so that rebinding does not duplicate factors, and
            // row index i then lines up with the new rows.
            View.Model.DeleteEntryData("FEntity");
            for (int i = 0; i < influenceRows.Count; i++)
            {
                DynamicObject dObj = influenceRows[i];
                View.Model.CreateNewEntryRow("FEntity");
                // Rows are appended in order to an empty entry, so result i fills grid row i; for
                // example, the third result (i = 2) goes to the third row.
                View.Model.SetValue("FInfluenceFactor", dObj["FSENAME"].ToString(), i);
                View.Model.SetValue("FEffectValue", Convert.ToDecimal(dObj["FEFFECTVALUE"]), i);
                View.Model.SetValue("FEntryText",  dObj["FENTRYID"].ToString(), i);
                View.Model.SetValue("FType", dObj["FDataType"].ToString(), i);
                View.Model.SetValue("FNatureCompute", dObj["FNatureCompute"].ToString(), i);
                View.Model.SetValue("FEstimateDate", Convert.ToDateTime(dObj["EstimateDate"]), i);
                View.Model.SetValue("FSpecialType", dObj["SpecialType"].ToString(), i);
                View.Model.SetValue("FEventName", dObj["EventName"].ToString(), i);
                // Rows with NatureCompute "1" start ticked; setSelect later disables their
                // checkbox so they cannot be unticked.
                bool FCheckBox = (dObj["FNatureCompute"].ToString() == "1" ? true : false);
                View.Model.SetValue("FCheckBox", FCheckBox, i);
            }
        }

        /// <summary>
        /// 设置默认选中
        /// </summary>
        private void setSelect()
        {
            // Absent when no earlier selection is passed in; the method then returns, so only the
            // NatureCompute defaults are ticked and no checkbox is locked.
            object isNull = View.OpenParameter.GetCustomParameter("influenceFactorArgList");
            if(isNull == null)
            {
                return;
            }
            List < InfluenceFactorArg > influenceFactorArgList = isNull as List<InfluenceFactorArg>;
            EntryEntity en = this.View.BusinessInfo.GetEntryEntity("FEntity");
            DynamicObjectCollection dycl = View.Model.GetEntityDataObject(en);
            foreach (var item in dycl)
            {
                string entryText = item["EntryText"].ToString();
                string type = item["Type"].ToString();
                // A row matches on EntryText and Type together; differences in effect value or
                // date are ignored.
                if (influenceFactorArgList.Exists(p => p.EntryText == entryText && p.Type == type))
                {
                    // This writes to the data object directly, so UpdateView below is needed
                    // before the grid shows the ticks.
                    item["CheckBox"] = true;
                }
            }
            View.UpdateView("FEntity");
            foreach (var item in dycl)
            {
                string natureCompute = item["NatureCompute"].ToString();
                if (natureCompute == "1")
                {
                    // Seq is 1-based and the field editor takes a 0-based row index, so Seq 3 maps
                    // to row 2.
                    View.GetFieldEditor("FCheckBox", Convert.ToInt32(item["Seq"]) - 1).SetEnabled("", false);
                }
            }
        }

    }
}
