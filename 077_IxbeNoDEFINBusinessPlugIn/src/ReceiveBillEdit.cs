/*
 * A bill plug-in for receipts. Before each operation, it enables or disables the plug-ins of the
 * form's first link entity, depending on which form opened this one. Those plug-ins are off when
 * there is no parent view or the parent is one of three CRM forms. For bills created by push or
 * draw, after data binding it sets the purpose on source-entry rows from those CRM bill types, and
 * on the first row also the contact unit type and unit.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Core;
using IxbeNo.DE.Core.PlugIn;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.FIN.Business.PlugIn
{
    [Description("收款单单据插件")]
    [HotUpdate]
    public class ReceiveBillEdit : AbstractBillPlugIn
    {
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);

            //动态表单点CRM销售出库推过来的应收单，收款单界面，不允许点击页面顶部的操作。
            if (IsCRMPush)
            {
                // Only the first link entity is touched, so the form must define at least one.
                this.View.BusinessInfo.GetForm().LinkSet.LinkEntitys[0].Plugins.ForEach(plugIn =>
                {
                    plugIn.IsEnabled = false;
                });
            }
            else
            {
                // Each operation sets the flags again, so they follow the current parent form
                // rather than keeping a value from an earlier call.
                this.View.BusinessInfo.GetForm().LinkSet.LinkEntitys[0].Plugins.ForEach(plugIn =>
                {
                    plugIn.IsEnabled = true;
                });
            }

        }

        /// <summary>
        /// 是否是CRM中推送过来的应收单
        /// </summary>
        private bool IsCRMPush
        {
            get
            {
                bool isCRMPush = false;
                // The parent view is found through the parent page id carried by the open
                // parameter.
                var parentFormView = this.GetParentFormView(Context, ((DynamicFormOpenParameter) View.OpenParameter).ParentPageId);
                if (parentFormView == null)
                {
                    // A missing parent view is treated the same as a CRM source, which disables
                    // the link plug-ins.
                    isCRMPush = true;
                }
                else
                {
                    // The form id is matched against the three CRM ids ignoring case under the
                    // current culture.
                    var parentFormId = parentFormView.BusinessInfo.GetForm().Id;
                    //备注：
                    //CRM_StoredCard  收款界面来源储值卡时，也标记已记录标记
                    //CRM_ReceivableNote 收款界面来源收款通知单时，也标记已记录标记
                    //CRM_GuestCard 收款界面来源客户维护时，也标记已记录标记
                    isCRMPush = parentFormId.Equals("CRM_StoredCard", StringComparison.CurrentCultureIgnoreCase)
                           || parentFormId.Equals("CRM_ReceivableNote", StringComparison.CurrentCultureIgnoreCase)
                           || parentFormId.Equals("CRM_GuestCard", StringComparison.CurrentCultureIgnoreCase);
                }
                return isCRMPush;
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Bills created any other way, such as a blank new bill, keep their bound values
            // untouched.
            if (View.OpenParameter.CreateFrom == CreateFrom.Push
                || View.OpenParameter.CreateFrom == CreateFrom.Draw)
            {
                var entryItems = this.GetEntryItems("FReceiveBillSrcEntry");
                int count = entryItems.Count;
                for (int i = 0; i < count; i++)
                {
                    // This comparison is exact and case-sensitive, unlike the one in IsCRMPush.
                    if (entryItems[i]["SrcBillTypeID"].Equals("CRM_StoredCard") ||
                        entryItems[i]["SrcBillTypeID"].Equals("CRM_ReceivableNote") ||
                        entryItems[i]["SrcBillTypeID"].Equals("CRM_GuestCard"))
                    {
                        // 来自顶部 CRM储值卡 的表头，则设置 款项类型= 储值
                        View.Model.SetValue("FPurposeID", 20030, i); //款项类型：储值款

                        // Refreshes only row i on the client after the value change.
                        View.UpdateView("FPurposeID", i);

                        // Only the first matching-index row also gets the contact unit type and
                        // unit. The type is set and its update service run before the unit, so the
                        // unit value 100013 is applied under the customer type.
                        if (i == 0)
                        {
                            View.Model.SetValue("FCONTACTUNITTYPE", "BD_Customer", i);
                            // Running the field update service applies the same follow-on logic as
                            // a user edit of this field.
                            View.InvokeFieldUpdateService("FCONTACTUNITTYPE", i);

                            View.Model.SetValue("FCONTACTUNIT", 100013, i);
                            View.InvokeFieldUpdateService("FCONTACTUNIT", i);
                        }
                    }
                }
            }

        }
    }
}
