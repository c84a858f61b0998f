/*
 * Filter form plug-in that fills the FBillTypeList combo with four fixed bill-type entries after
 * data binding and preselects the first one. It lets the FSupplierList picker open without
 * organization isolation. On FBTNOK it rejects a FDateFrom later than FDateTo. None of its
 * handlers call the base implementation.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.CommonFilter.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;

namespace IxbeNo.DE.BusiAnalysis.Report.PlugIn
{
    [System.ComponentModel.Description("供应商采购统计报表（耀华个性开发）")]
    [System.ComponentModel.DisplayName("供应商采购统计报表（耀华个性开发）")]
    public class SupplierPurchaseRptFilter_YH:AbstractCommonFilterPlugIn
    {
        #region 事件
        /// <summary>
        /// Empty body: a tree-node click takes no action here, and the base handler is not invoked.
        /// </summary>
        public override void TreeNodeClick(TreeNodeArgs e)
        {
            
        }
        public override void AfterBindData(EventArgs e)
        {
            // The combo's items are replaced on every bind, then the value is set to the first
            // item's Value, so the first entry added in setBillType becomes the default.
            List<EnumItem> BillType = setBillType();
            ComboFieldEditor cmBillType = this.View.GetFieldEditor<ComboFieldEditor>("FBillTypeList", 0);
            cmBillType.SetComboItems(BillType);
            this.View.Model.SetValue("FBillTypeList", BillType.FirstOrDefault().Value);
        }
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            string key = e.FieldKey;
            switch (key.ToUpperInvariant())
            {
                case "FSUPPLIERLIST":
                    // The show parameter is cast with as; setting IsIsolationOrg to false lets the
                    // supplier list open without organization isolation applied.
                    ListShowParameter param = e.DynamicFormShowParameter as ListShowParameter;
                    param.IsIsolationOrg = false;
                    break;
                default:
                    break;
            }
        }
        public override void ButtonClick(ButtonClickEventArgs e)
        {
            // An exact, case-sensitive match on FBTNOK, unlike the sibling filters, which
            // upper-case the key first.
            if (e.Key == "FBTNOK")
            {
                CheckRight(e);
            }
        }

        #endregion

        #region 私有方法
        /// <summary>
        /// 设置收发数据类型
        /// </summary>
        /// <returns></returns>
        private List<EnumItem> setBillType()
        {
            // Each item uses one fixed identifier as both EnumId and Value, with a caption
            // localised to the user's LCID. The order of the Add calls below sets the combo order
            // and the default entry.
            List<EnumItem> BillType = new List<EnumItem>();
            EnumItem directPurchaseItem = new EnumItem(new DynamicObject(EnumItem.EnumItemType));
            directPurchaseItem.EnumId = "5fb172652c004717bb08bfa85972982b";
            directPurchaseItem.Value = "5fb172652c004717bb08bfa85972982b";
            directPurchaseItem.Caption = new LocaleValue("外购直拨单", base.Context.UserLocale.LCID);

            EnumItem purchaseInStockItem = new EnumItem(new DynamicObject(EnumItem.EnumItemType));
            purchaseInStockItem.EnumId = "a1ff32276cd9469dad3bf2494366fa4f";
            purchaseInStockItem.Value = "a1ff32276cd9469dad3bf2494366fa4f";
            purchaseInStockItem.Caption = new LocaleValue("标准采购入库", base.Context.UserLocale.LCID);

            EnumItem directReturnItem = new EnumItem(new DynamicObject(EnumItem.EnumItemType));
            directReturnItem.EnumId = "e3f4411a35224a0f94de42b352ddf92e";
            directReturnItem.Value = "e3f4411a35224a0f94de42b352ddf92e";
            directReturnItem.Caption = new LocaleValue("直拨退货单", base.Context.UserLocale.LCID);

            EnumItem returnMaterialItem = new EnumItem(new DynamicObject(EnumItem.EnumItemType));
            returnMaterialItem.EnumId = "583ed26e77664a9d8346e78aa917ce08";
            returnMaterialItem.Value = "583ed26e77664a9d8346e78aa917ce08";
            returnMaterialItem.Caption = new LocaleValue("标准退料单", base.Context.UserLocale.LCID);

            BillType.Add(directPurchaseItem);
            BillType.Add(purchaseInStockItem);
            BillType.Add(directReturnItem);
            BillType.Add(returnMaterialItem);
            return BillType;
        }
        /// <summary>
        /// Adds a message when FDateFrom is later than FDateTo; any message cancels the click and
        /// shows an error dialog with an advise icon.
        /// </summary>
        private void CheckRight(ButtonClickEventArgs e)
        {
            StringBuilder sbMsg = new StringBuilder();
            DateTime dateFrom = DateTime.Now;
            // Convert.ToDateTime turns a null field value into DateTime.MinValue. An empty 'from'
            // date therefore always passes, while an empty 'to' date with a set 'from' date is
            // rejected.
            dateFrom = Convert.ToDateTime(this.View.Model.GetValue("FDateFrom"));
            DateTime dateTo = DateTime.Now;
            dateTo = Convert.ToDateTime(this.View.Model.GetValue("FDateTo"));
            if (DateTime.Compare(dateFrom, dateTo) > 0)
            {
                sbMsg.AppendLine(ResManager.LoadKDString("单据日期不能大于目标日期!", "016054000000499", SubSystemType.FIN));
            }
            // The outcome depends only on whether any line was appended, so every check added to
            // sbMsg also cancels the click.
            if (sbMsg.Length > 0)
            {
                e.Cancel = true;
                View.ShowErrMessage(sbMsg.ToString(),
                    ResManager.LoadKDString("过滤条件格式错误！", "016054000000501", SubSystemType.FIN),
                    MessageBoxType.Advise);
            }
        }
        #endregion
    }
}
