/*
 * Filters the material-return list by the CASEKey it was opened with. JDTLDLB keeps only rows
 * whose FBILLTYPE equals one hard-coded id, while JDSCTLDLB or JDJGTLDLB keep every other row, and
 * each case also sets the list titles. The edit form's OnInitialize reads the same JDTLDLB key
 * from its parent list.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.Metadata;
using Kingdee.BOS.Resource;
using System;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
  public class SPReturnMtrlList:AbstractListPlugIn
    {
        public override void PrepareFilterParameter(FilterArgs e)
        {
            // Only lists of type BaseList are filtered; other list types go straight to the base
            // handler.
            if (this.ListView.OpenParameter.ListType == Convert.ToInt32(BOSEnums.Enu_ListType.BaseList))
            {
                string ordCaseKey = Convert.ToString(this.View.OpenParameter.GetCustomParameter("CASEKey"));
                // Convert.ToString turns a missing parameter into an empty string, and that case
                // returns before base.PrepareFilterParameter is called.
                if (string.IsNullOrEmpty(ordCaseKey))
                {
                    return;
                }
                //退料单列表
                if (ordCaseKey == "JDTLDLB")
                {
                    (this.ListView as IDynamicFormView).SetFormTitle(new LocaleValue(ResManager.LoadKDString("简单退料单列表", "016061000001301", SubSystemType.BASE)));
                    (this.ListView as IDynamicFormView).SetInnerTitle(new LocaleValue(ResManager.LoadKDString("简单退料单", "016061000001301", SubSystemType.BASE)));
                    // Appends " FBILLTYPE = '5850bcebd69036' ", the same literal that
                    // BeforeUpdateValue in the edit form compares against.
                    e.AppendQueryFilter(string.Format(" FBILLTYPE = '{0}' ", "5850bcebd69036"));

                }//简单加工退料单列表
                else if (ordCaseKey == "JDSCTLDLB"|| ordCaseKey == "JDJGTLDLB")
                {
                    (this.ListView as IDynamicFormView).SetFormTitle(new LocaleValue(ResManager.LoadKDString("简单加工退料单列表", "016061000001302", SubSystemType.BASE)));
                    (this.ListView as IDynamicFormView).SetInnerTitle(new LocaleValue(ResManager.LoadKDString("简单加工退料单列表", "016061000001302", SubSystemType.BASE)));
                    // The inverse condition; a CASEKey matching neither branch adds no filter or
                    // title.
                    e.AppendQueryFilter(string.Format(" FBILLTYPE <> '{0}' ", "5850bcebd69036"));

                }


            }


            base.PrepareFilterParameter(e);
        }
    }
}
