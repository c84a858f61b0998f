/*
 * Adds three checks to the material bill. A save is cancelled when FIfAsFoodSale is ticked but
 * FfoodType is empty. A new record gets a fixed default for FIndicatorClass when that field is
 * empty. A Forbid operation on a saved material first counts its rows in t_TALNOVEL_MaterialList.
 * When it is referenced, the first Forbid is cancelled and the user is asked to confirm. A Yes
 * answer re-runs Forbid with isShowFobid turned off, so the second pass skips the check.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.Resource;
using Kingdee.BOS.App.Data;




namespace IxbeNo.BD.DE.Business.PlugIn
{
    /// <summary>
    /// 物料维护单据插件
    /// </summary>
    [Description("物料维护单据插件")]
    public class MaterialEdit : AbstractBillPlugIn  
    {
        /// <summary>
        /// 保存前
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            // The checkbox value is converted with Convert.ToBoolean, so a ticked box reads true.
            bool assignFoodSale = Convert.ToBoolean(this.View.Model.GetValue("FIfAsFoodSale"));//物料勾选作为食品销售
            if (assignFoodSale)
            {
                string alterMsg = "";
                DynamicObject foodType = this.View.Model.GetValue("FfoodType") as DynamicObject;
                if (foodType == null)
                {
                    // Messages accumulate in alterMsg, and any non-empty result below cancels the
                    // save.
                    alterMsg += "\n物料勾选作为食品销售时，物料餐饮属性中的食品类别为必填项!";
                }
                //有错误项
                if (!string.IsNullOrEmpty(alterMsg))
                {
                    this.View.ShowErrMessage(alterMsg, "");
                    // On this path base.BeforeSave is never reached, because the method returns
                    // right after cancelling.
                    e.Cancel = true;
                    return;
                }
            }
            base.BeforeSave(e);
        }
        /// <summary>
        /// isShowFobid is true except while a confirmed Forbid is re-invoked from the message box
        /// callback. While it is false, BeforeDoOperation lets Forbid pass without the reference
        /// check.
        /// </summary>
        private bool isShowFobid = true;

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Only new records are defaulted, and only when the field is still empty, so values
            // already present after binding are kept.
            if (this.View.OpenParameter.Status == OperationStatus.ADDNEW)
            {
                if(this.View.Model.GetValue("FIndicatorClass")==null)
                {
                    this.View.Model.SetValue("FIndicatorClass", "5da7c9edd69153");
                    this.View.UpdateView("FIndicatorClass");
                }
            }
        }

        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            switch (e.Operation.FormOperation.Operation.ToUpper())
            {
                case "FORBID":
                    //禁用操作
                    if (isShowFobid)
                    {
                        // An Id of null, as for an unsaved record, becomes 0, and the reference
                        // check below is skipped.
                        int id = (this.Model.DataObject["Id"] == null) ? 0 : Convert.ToInt32(this.Model.DataObject["Id"]);
                        if (id != 0)
                        {
                            string checkIsExistReceipeSql = $@"SELECT COUNT(1) FROM t_TALNOVEL_MaterialList  WHERE FMATERIALID = {id}";
                            int cun = DBUtils.ExecuteScalar<int>(this.Context, checkIsExistReceipeSql, default(int));
                            // Any count above 0 means at least one row references this material.
                            // For example, 2 rows cancel the Forbid and prompt the user.
                            if (cun > 0)
                            {
                                e.Cancel = true;
                                // The original Forbid is already cancelled. The callback runs
                                // later with the user's answer, and a No answer leaves the
                                // material unchanged.
                                this.View.ShowMessage($"编码为{this.Model.DataObject["Number"].ToString()}的物料已被食品成本卡引用，确认是否继续？", MessageBoxOptions.YesNo, ((msgResult) =>
                                {
                                    if (msgResult == MessageBoxResult.Yes)
                                    {
                                        // The flag is reset right after InvokeFormOperation
                                        // returns. The skip therefore depends on the nested Forbid
                                        // reaching BeforeDoOperation during that call.
                                        isShowFobid = false;
                                        this.View.InvokeFormOperation(FormOperationEnum.Forbid);
                                        isShowFobid = true;
                                    }
                                }));
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
