/*
 * Bill plugin for the restaurant stock-type production form that limits the BOM picker on each row
 * to BOMs of that row's material.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    ///<summary>
    ///餐饮库存式生产表单插件
    ///</summary>
    [Description("餐饮库存式生产表单插件")]
    public class CyStockProductPlanEdit : AbstractBillPlugIn
    {
        #region Private Methods

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            // For FBOMID, a row with no material shows an error and cancels the picker. Otherwise
            // the filter matches the material's id, read through Convert.ToInt32.
            switch (e.FieldKey.ToUpper())
            {
                case "FBOMID":
                    DynamicObject material = this.View.Model.GetValue("FMaterialId", e.Row) as DynamicObject;
                    if (material == null)
                    {
                        this.View.ShowErrMessage("请先输入物料！");
                        e.Cancel = true;
                        return;
                    }
                    string filter = $"FMATERIALID = {Convert.ToInt32(material["id"])}";
                    // An existing filter is kept and ANDed, e.g. "FUseOrgId = 1" becomes
                    // "FUseOrgId = 1 AND FMATERIALID = 100".
                    if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(e.ListFilterParameter.Filter))
                        e.ListFilterParameter.Filter = filter;
                    else
                        e.ListFilterParameter.Filter += " AND " + filter;
                    break;
            }
        }

        #endregion
    }
}
