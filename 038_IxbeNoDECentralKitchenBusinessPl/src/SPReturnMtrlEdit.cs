/*
 * Customizes one material-return bill form so that it serves two entry paths. The paths are told
 * apart by the CASEKey open parameter and by whether the bound FBillType equals the bill type
 * numbered BZJDTLD. OnInitialize picks the default bill type from CASEKey. AfterBindData then
 * retitles the form, swaps the tbCallList and tbCDCallList buttons and sets the iscanCD flag that
 * BeforeUpdateValue reads. AfterBarItemClick repeats the button hiding after save, submit, approve
 * or reject. Each bill-type check resolves its type by number through GetBaseDataByByNumber, which
 * loads from the database on every call.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.Core.BasedataController.Args;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM;
using IxbeNo.DE.Core;
using IxbeNo.FIN;
using System;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    public class SPReturnMtrlEdit : AbstractBillPlugIn
    {
        /// <summary>
        /// Set to true only in AfterBindData when the bound bill type is not BZJDTLD, and never set
        /// back to false, so it keeps that value for the life of this plugin instance.
        /// </summary>
        private bool iscanCD=false;
        /// <summary>
        /// Writes DefaultBillTypeId into the open parameter before base.OnInitialize runs; when no
        /// CASEKey matches, the default is left untouched.
        /// </summary>
        public override void OnInitialize(InitializeEventArgs e)
        {
            object CASEKeyValue = View.OpenParameter.GetCustomParameter("CASEKey");
            // A non-empty ParentPageId means the form was opened from another page, so the
            // parent's CASEKey is also checked.
            if (!string.IsNullOrWhiteSpace(View.OpenParameter.ParentPageId))
            {//从列表进
                object CASEKeyValue2 = View.ParentFormView.OpenParameter.GetCustomParameter("CASEKey");
                // A null CASEKey is compared as an empty string, so it never matches; a parent
                // list opened with CASEKey JDTLDLB selects BZJDTLD even when this form has no key
                // of its own.
                if ((CASEKeyValue==null?"":CASEKeyValue.ToString()) == "JDTLD"|| (CASEKeyValue2 == null ? "" : CASEKeyValue2.ToString())=="JDTLDLB")
                {                   
                    // The lookup goes through the FBillType field on row 0, and the record's Id is
                    // read as a string without a null check, so BZJDTLD must resolve to a record.
                    DynamicObject dyType = GetBaseDataByByNumber("FBillType", "BZJDTLD", 0);
                    string fTypeId = dyType["Id"] as string;
                    ((BillOpenParameter)e.Paramter).DefaultBillTypeId=fTypeId;
                }
            }else
            {//直接进
                // With no parent page, only this form's own CASEKey of JDTLD selects BZJDTLD.
                if ((CASEKeyValue==null?"": CASEKeyValue.ToString()) == "JDTLD")
                {
                    DynamicObject dyType = GetBaseDataByByNumber("FBillType", "BZJDTLD", 0);
                    string fTypeId = dyType["Id"] as string;
                    ((BillOpenParameter)e.Paramter).DefaultBillTypeId = fTypeId;
                }
            }            
            base.OnInitialize(e);
        }
        /// <summary>
        /// Rejects a change of FBillType to one hard-coded id when iscanCD is true, that is, after
        /// AfterBindData found a bill type other than BZJDTLD; cancelling keeps the previous value.
        /// </summary>
        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            base.BeforeUpdateValue(e);
            switch (e.Key)
            {
                case "FBillType":
                    if (e.Value.ToString()== "5850bcebd69036"&&iscanCD)
                    {
                        View.ShowErrMessage(ResManager.LoadKDString("不支持在简单加工退料单入口新增简单退料单据类型！", "016061000001039", SubSystemType.BASE));
                        e.Cancel = true;
                        return;
                    }
                    break;
            }
        }
        public override void AfterBindData(EventArgs e)
        {
            //初始化时，简单退料单
            base.AfterBindData(e);
            // Compares trimmed Ids of the bound bill type and the BZJDTLD record; this comparison
            // decides every title, button and caption below.
            if (((DynamicObject)View.Model.GetValue("FBillType"))["Id"].ToString().Trim() == GetBaseDataByByNumber("FBillType", "BZJDTLD", 0)["Id"].ToString().Trim())
            {
                // Status is compared by its enum name, so any status other than ADDNEW gets the
                // edit-mode titles.
                if (View.OpenParameter.Status.ToString() == "ADDNEW")
                {
                    View.SetFormTitle(new LocaleValue(ResManager.LoadKDString("简单退料单 - 新增", "016061000001303", SubSystemType.BASE)));
                    View.SetInnerTitle(new LocaleValue(ResManager.LoadKDString("简单退料单", "016061000001304", SubSystemType.BASE)));
                }
                else
                {
                    View.SetFormTitle(new LocaleValue(ResManager.LoadKDString("简单退料单 - 修改", "016061000001305", SubSystemType.BASE)));
                    View.SetInnerTitle(new LocaleValue(ResManager.LoadKDString("简单退料单", "016061000001304", SubSystemType.BASE)));
                }
                // The bill-type editor on row 0 is locked, so a BZJDTLD bill cannot be switched to
                // another type from this form.
                this.View.GetFieldEditor("FBillType", 0).Enabled = false;
                //隐藏
                View.GetMainBarItem("tbCallList").Visible = false;
                //显示
                View.GetMainBarItem("tbCDCallList").Visible = true;

                // Retitles the organization and department field captions for this bill type; the
                // else branch restores the production captions.
                View.GetFieldEditor("FPrdOrgId", 0).SetCustomPropertyValue("Title", ResManager.LoadKDString("退料组织", "016061000001221", SubSystemType.BASE));
                View.GetFieldEditor("FWorkShopId", 0).SetCustomPropertyValue("Title", ResManager.LoadKDString("退料部门", "016061000001222", SubSystemType.BASE));
            }
            else
            {
                // Arms the check in BeforeUpdateValue for bills bound to any other type.
                iscanCD = true;
                //显示
                View.GetMainBarItem("tbCallList").Visible = true;
                //隐藏
                View.GetMainBarItem("tbCDCallList").Visible = false;

                View.GetFieldEditor("FPrdOrgId", 0).SetCustomPropertyValue("Title", ResManager.LoadKDString("生产组织", "016061000001223", SubSystemType.BASE));
                View.GetFieldEditor("FWorkShopId", 0).SetCustomPropertyValue("Title", ResManager.LoadKDString("生产车间", "016061000001224", SubSystemType.BASE));
            }
        }
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            switch (e.Operation.FormOperation.Operation.ToUpper())
            {
                case "NEW":
                    // On NEW, a current bill type of BZJDTLD is recorded as CASEKey JDTLD in this
                    // view's open parameter, the key that OnInitialize reads.
                    if (((DynamicObject)View.Model.GetValue("FBillType"))["Id"].ToString().Trim() == GetBaseDataByByNumber("FBillType", "BZJDTLD", 0)["Id"].ToString().Trim())
                    {
                        //如果状态是增加,赋值
                        View.OpenParameter.SetCustomParameter("CASEKey", "JDTLD");
                    }
                    break;
            }
        }
        /// <summary>
        /// Only when the bound bill type is the one numbered JDSCTL01_SYS does the FWorkShopId
        /// lookup get restricted to records with FIsStock = 1.
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            //退料单
            if (((DynamicObject)View.Model.GetValue("FBillType"))["Id"].ToString().Trim() == GetBaseDataByByNumber("FBillType", "JDSCTL01_SYS", 0)["Id"].ToString().Trim())
            {
                string tempFilter = string.Empty;
                switch (e.FieldKey.ToUpper())
                {
                    case "FWORKSHOPID":
                        tempFilter = " FIsStock = 1";
                        // An empty filter is replaced outright; otherwise the condition is ANDed
                        // on, so "X" becomes "X AND  FIsStock = 1".
                        if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(e.ListFilterParameter.Filter))
                        {
                            e.ListFilterParameter.Filter = tempFilter;
                        }
                        else
                        {
                            e.ListFilterParameter.Filter += $" AND { tempFilter }";
                        }
                        break;
                }
            }


        }
        /// <summary>
        /// Runs after the toolbar action, so the button visibility and titles set by AfterBindData
        /// are adjusted for the bill's new state.
        /// </summary>
        public override void AfterBarItemClick(AfterBarItemClickEventArgs e)
        {
            base.AfterBarItemClick(e);
            switch (e.BarItemKey.ToUpper())
            {
                case "TBSAVE":
                case "TBSPLITSAVE":
                    // After a save, a BZJDTLD bill hides tbCallList and takes the same edit-mode
                    // title pair (resources 016061000001305 and 016061000001304) that
                    // AfterBindData uses for a non-new bill.
                    if (((DynamicObject)View.Model.GetValue("FBillType"))["Id"].ToString().Trim() == GetBaseDataByByNumber("FBillType", "BZJDTLD", 0)["Id"].ToString().Trim())
                    {
                        //保存单据后
                        View.GetMainBarItem("tbCallList").Visible = false;
                        //组织界面内和界面外标题
                        //组织界面外标题
                        LocaleValue innerTitle = new LocaleValue(ResManager.LoadKDString("简单退料单 - 修改", "016061000001305", SubSystemType.BASE));
                        //组织界面内标题
                        LocaleValue formTitle = new LocaleValue(ResManager.LoadKDString("简单退料单", "016061000001304", SubSystemType.BASE));
                        //应用标题名称给单据界面
                        View.SetFormTitle(innerTitle);
                        View.SetInnerTitle(formTitle);
                    }
                    else
                    {
                        //保存单据后
                        View.GetMainBarItem("tbCDCallList").Visible = false;
                    }
                    break;
                // Submit, approve and reject hide the same button as save for each bill type but
                // leave the titles as they are.
                case "TBSPLITSUBMIT":
                case "TBSUBMIT":
                case "TBSPLITAPPROVE":
                case "TBAPPROVE":
                case "TBREJECT":
                    //工具栏按钮执行后
                    if (((DynamicObject)View.Model.GetValue("FBillType"))["Id"].ToString().Trim() == GetBaseDataByByNumber("FBillType", "BZJDTLD", 0)["Id"].ToString().Trim())
                    {
                        //保存单据后
                        View.GetMainBarItem("tbCallList").Visible = false;
                    }
                    else
                    {
                        //保存单据后
                        View.GetMainBarItem("tbCDCallList").Visible = false;
                    }
                    break;
                default:
                    break;
            }


        }
        private DynamicObject[] GetBillType(string fieldKey, string number, int row)
        {
            var field = View.BusinessInfo.GetField("FBillType") as BillTypeField;
            if (field == null || field.BillTypeInfo.Count == 0)
            {
                return null;
            }
            var billTypeField = field;
            var coType = View.GetControl<ComboFieldEditor>("FBillType");
            var entityDataObject = this.Model.GetEntityDataObject(billTypeField.Entity, row);
            QueryBuilderParemeter paremeter = billTypeField.BuildQueryParemeter(this.Model, entityDataObject);
            paremeter.FilterClauseWihtKey = "FBILLFORMID = 'SP_ReturnMtrl'";

            if (number != "JDTLD" && number != "ALL")
            {
                paremeter.FilterClauseWihtKey += " AND FNUMBER <> 'BZJDTLD'";
            }

            var baseDatas = BusinessDataServiceHelper.Load(this.Context, field.BillTypeInfo[0].DynamicObjectType, paremeter);
            return baseDatas;
        }

        #region 基础资料

        /// <summary>
        /// 根据编码取基础资料内码
        /// </summary>
        /// <param name="fieldKey"></param>
        /// <param name="number"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        private DynamicObject GetBaseDataByByNumber(string fieldKey, string number, int row)
        {
            // Each call issues its own database load through BusinessDataServiceHelper.Load.
            var field = View.BusinessInfo.GetField(fieldKey);

            // Returns null when fieldKey is not a base-data field; callers in this class read
            // ["Id"] from the result directly, so FBillType must pass this check.
            if (!(field is BaseDataField))
            {
                return null;
            }
            var baseDataField = field as BaseDataField;
            var entityDataObject = this.Model.GetEntityDataObject(baseDataField.Entity, row);
            QueryBuilderParemeter paremeter = baseDataField.BuildQueryParemeter(this.Model, entityDataObject);
            // The filter clause built from the field's own query parameters is replaced by the
            // controller's filter on the given number.
            paremeter.FilterClauseWihtKey = baseDataField.Controller.BuildCoreFilterWithNumber(new BuildCoreFilterWithNumberArgs(this.Model, baseDataField, number, entityDataObject));
            var baseDatas = BusinessDataServiceHelper.Load(this.Context, baseDataField.RefFormDynamicObjectType, paremeter);
            // Only the first match is kept, and the result is null when no record has that number.
            DynamicObject dataobj = baseDatas.FirstOrDefault();

            return dataobj;
        }

        
        #endregion

    }
}
