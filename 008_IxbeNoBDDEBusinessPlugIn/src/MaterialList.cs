/*
 * Covers material list actions. On Forbid, the selected materials are looked up in
 * t_TALNOVEL_MaterialList joined with T_BD_MATERIAL. If any of them is referenced, the whole
 * operation is cancelled and the user is asked to confirm, with the referenced numbers listed. A
 * Yes answer re-invokes Forbid with isShowFobid off, so the check is skipped. The TBBTNCREATEFOOD
 * button passes the selected ids to CreateFood. CreateFood queries the materials that qualify as
 * food, hands them to MaterialServiceHelper.AddFoodBill, and shows the batch result.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Util;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.ServiceHelper;

namespace IxbeNo.BD.DE.Business.PlugIn
{
    /// <summary>
    /// 物料维护列表插件
    /// </summary>
    [Description("物料维护列表插件")]
    public class MaterialList:AbstractListPlugIn
    {
        /// <summary>
        /// This flag works as in the bill plugin. It is false only while the confirmed Forbid is
        /// re-invoked, so the reference query is skipped on that pass.
        /// </summary>
        private bool isShowFobid = true;
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            switch (e.Operation.FormOperation.Operation.ToUpper())
            {
                case "FORBID":
                    //禁用操作
                    if (isShowFobid)
                    {
                        ListSelectedRowCollection rows = this.ListView.SelectedRowsInfo;
                        // An empty selection cancels the Forbid with a prompt and runs no query.
                        if (rows.Count <= 0)
                        {
                            this.View.ShowMessage("请勾选需要禁用的数据！");
                            e.Cancel = true;
                            return;
                        }
                        string[] keys = rows.GetPrimaryKeyValues();
                        // The inner join and GROUP BY return one row per referenced material with
                        // its number. Unreferenced materials produce no row. Keys are converted
                        // with Convert.ToInt64, so a non-numeric key throws.
                        string sql = $@"SELECT a.FMATERIALID,b.FNumber ,COUNT(1) cun FROM t_TALNOVEL_MaterialList a
                                                            INNER JOIN T_BD_MATERIAL b ON a.FMATERIALID=b.FMATERIALID 
                                                            WHERE a.FMATERIALID IN ({string.Join(",", keys.Select(k => Convert.ToInt64(k)))}) GROUP BY a.FMATERIALID,b.FNumber";
                        DynamicObjectCollection result = DBUtils.ExecuteDynamicObject(this.Context, sql);
                        if (result.Count > 0)
                        {
                            // For example, referenced materials numbered M1 and M2 give "M1,M2".
                            // Distinct removes any repeated number.
                            var numbers = string.Join(",", result.Select(t => t["FNumber"].ToString()).Distinct().ToArray());
                            // The whole Forbid is cancelled, including unreferenced selected rows.
                            // A Yes answer re-runs it for the full selection.
                            e.Cancel = true;
                            this.View.ShowMessage($"编码为{numbers}的物料已被食品成本卡引用，确认是否继续？", MessageBoxOptions.YesNo, ((msgResult) =>
                            {
                                if (msgResult == MessageBoxResult.Yes)
                                {
                                    isShowFobid = false;
                                    this.View.InvokeFormOperation(FormOperationEnum.Forbid);
                                    isShowFobid = true;
                                }
                            }));
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            // The key is upper-cased and trimmed, so the match works for any casing of the button
            // key.
            switch (e.BarItemKey.ToUpperInvariant().Trim())
            {
                case "TBBTNCREATEFOOD":// 生成食品按钮
                    ListSelectedRowCollection rows = this.ListView.SelectedRowsInfo;
                    if (rows.Count <= 0)
                    {
                        this.View.ShowMessage("请勾选需要操作的数据！");
                        e.Cancel = true;
                        return;
                    }
                    string[] keys = rows.GetPrimaryKeyValues();
                    // For example, keys ["101","205"] become "101,205", which is placed directly
                    // into the IN list of CreateFood's query.
                    this.CreateFood(string.Join(",", keys.Select(k => Convert.ToInt64(k))));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 创建食品
        /// </summary>
        /// <param name="fmaterialidList"></param>
        private void CreateFood(string fmaterialidList)
        {
            try
            {
                // Rows qualify only with FDOCUMENTSTATUS 'C', FFORBIDSTATUS 'A', the same create
                // and use org, FIFASFOODSALE = 1, and a row in T_DEBD_MATERIALDINING (inner join).
                // The name is taken in the user's locale. FOODID comes from a left join, so it is
                // null when POS_FoodDEF has no matching row for the material.
                var getFoodMaterialSql = $@"SELECT fod.FOODID,a.FCREATEORGID,a.FMATERIALID,a.FNUMBER,b.FNAME,c.FBASEUNITID,c.FBARCODE,d.FDEFBARCODERULEID,e.FFOODTYPE,e.FFOODPRICE FROM T_BD_MATERIAL a
LEFT JOIN T_BD_MATERIAL_L b ON a.FMATERIALID=b.FMATERIALID AND b.FLOCALEID={this.Context.UserLocale.LCID}  
LEFT JOIN T_BD_MATERIALBASE c ON a.FMATERIALID=c.FMATERIALID
LEFT JOIN T_BD_MATERIALPURCHASE d ON a.FMATERIALID=d.FMATERIALID
INNER JOIN T_DEBD_MATERIALDINING e ON a.FMATERIALID=e.FMATERIALID
LEFT JOIN POS_FoodDEF fod ON fod.FMATERIALID=a.FMATERIALID AND fod.FCREATEORGID=fod.FUSEORGID 
WHERE a.FDOCUMENTSTATUS='C' AND a.FFORBIDSTATUS='A' AND a.FCREATEORGID=a.FUSEORGID AND e.FIFASFOODSALE=1 AND a.FMATERIALID IN ({fmaterialidList})";
                var foodMateriaList = DBUtils.ExecuteDynamicObject(this.Context, getFoodMaterialSql);
                // An empty result means no selected material passed the WHERE conditions, and the
                // message lists the conditions that can fail.
                if (foodMateriaList == null || foodMateriaList.Count == 0)
                {
                    this.View.ShowErrMessage($"勾选的单据不满足下列条件：\n1、未审核\n2、未勾选可作为食品销售\n3、创建组织跟使用组织不等！");
                    return;
                }
                var rst = MaterialServiceHelper.AddFoodBill(this.Context, foodMateriaList);
                // A null result from AddFoodBill is reported as a failure of unknown cause.
                if (rst == null)
                {
                    this.View.ShowErrMessage($"未知原因导致保存食品失败！");
                    return;
                }
                // 添加食品成功
                if (rst.IsSuccess)
                {
                    this.View.ShowOperateResult(rst.OperateResult, "BOS_BatchTips");
                    return;
                }
                // 保存失败提示，可能含部分成功的数据
                if (rst.IsShowMessage)
                {
                    rst.MergeValidateErrors();
                    this.View.ShowOperateResult(rst.OperateResult, "BOS_BatchTips");
                    return;
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the same text is shown to the user.
                Logger.Error("物料列表生成食品信息失败", ex.Message);
                this.View.ShowErrMessage(ex.Message);
            }
        }
    }
}
