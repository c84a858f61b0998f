/*
 * Pick-material bill edit plug-in that runs the form in one of two modes. The mode depends on
 * whether the current bill type's id equals that of the bill type numbered BZJDLLD, which the
 * titles call the simple pick bill. A CASEKey custom parameter on this view or on its parent
 * ("JDLLD", "JDLLDLB") makes OnInitialize and AfterCreateNewData default new bills to that type
 * and rebuild the bill-type choices. AfterBindData and AfterBarItemClick then set titles, field
 * captions and the visibility of tbCallList versus tbCDCallList for the mode. Every mode check
 * calls GetBaseDataByByNumber, which loads the record from the database each time.
 */
using System;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.CentralKitchen.ServiceHelper;
using IxbeNo.DE.CentralKitchen.Common;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn
{
    /// <summary>
    /// 领料单编辑器插件
    /// </summary>

    public class SPPickMtrlEdit:AbstractBillPlugIn
    {
        /// <summary>
        /// Starts false and is set true only in AfterBindData, when a bill whose type is not
        /// BZJDLLD is bound. Nothing resets it, so once set it stays true for the life of this
        /// plug-in and lets BeforeUpdateValue refuse the fixed bill type id.
        /// </summary>
        private bool iscanCD;

        /// <summary>
        /// Runs before the new bill's data is created, so the DefaultBillTypeId set here decides
        /// the bill type the new bill starts with.
        /// </summary>
        public override void OnInitialize(InitializeEventArgs e)
        {
            // Either CASEKey value may be null; each comparison maps null to an empty string, so a
            // missing key simply fails to match.
            var casetype = this.View.OpenParameter.GetCustomParameter("CASEKey");

            // A non-blank ParentPageId means the form was opened from another view, so that view's
            // CASEKey "JDLLDLB" also counts. Without a parent, only this form's own "JDLLD" does.
            if (!string.IsNullOrWhiteSpace(this.View.OpenParameter.ParentPageId))  //ParentPageId
            {
                var parentCasetype = this.View.ParentFormView.OpenParameter.GetCustomParameter("CASEKey");
                if (((casetype == null ? "" : casetype.ToString()) == "JDLLD") ||
                    (( parentCasetype == null ? "" : parentCasetype.ToString()) == "JDLLDLB"))
                {
                    // Looks up the FBillType base-data record numbered BZJDLLD and uses its Id as
                    // the default bill type.
                    var simplebillConst = this.GetBaseDataByByNumber("FBillType", "BZJDLLD");
                    string billtypeId = simplebillConst["Id"] as string;
                    e.Paramter.DefaultBillTypeId = billtypeId;
                }
            }
            else if ((casetype == null ? "" : casetype.ToString()) == "JDLLD")
            {
                var simplebillConst = this.GetBaseDataByByNumber("FBillType", "BZJDLLD");
                string billtypeId = simplebillConst["Id"] as string;
                e.Paramter.DefaultBillTypeId = billtypeId;
            }

            base.OnInitialize(e);
        }

        /// <summary>
        /// Only FBillType edits are checked, and e.Value holds the incoming bill type id.
        /// Cancelling keeps the previous value, and the error message states the reason.
        /// </summary>
        public override void BeforeUpdateValue(BeforeUpdateValueEventArgs e)
        {
            base.BeforeUpdateValue(e);
            switch (e.Key)
            {
                case "FBillType":
                    // Both conditions must hold: the incoming id equals the fixed id, and iscanCD
                    // is true, meaning a non-BZJDLLD bill has already been bound in this view.
                    if (e.Value.ToString() == "584fb674619368" && iscanCD)
                    {
                        this.View.ShowErrMessage(ResManager.LoadKDString("不支持在简单加工领料单入口新增简单领料单据类型！", "016061000001039", SubSystemType.SCM));
                        e.Cancel = true;
                    }
                    break;
            }
        }
        
        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            // Trimmed Id strings are compared, so the mode is chosen by id, not by number or name;
            // the right side runs a fresh base-data load.
            if (((DynamicObject)this.View.Model.GetValue("FBillType"))["Id"].ToString().Trim() ==
                this.GetBaseDataByByNumber("FBillType", "BZJDLLD")["Id"].ToString().Trim())
            {
                LocaleValue lvfTitle, lvfinnTitle;
                // Only Status "ADDNEW" gets the "新增" (new) title; every other status gets "修改"
                // (edit).
                if (this.View.OpenParameter.Status.ToString() == "ADDNEW")
                {
                    lvfTitle = new LocaleValue(ResManager.LoadKDString("简单领料单 - 新增", "016061000001203", SubSystemType.SCM));
                    lvfinnTitle = new LocaleValue(ResManager.LoadKDString("简单领料单", "016061000001204", SubSystemType.SCM));
                }
                else
                {
                    lvfTitle = new LocaleValue(ResManager.LoadKDString("简单领料单 - 修改", "016061000001205", SubSystemType.SCM));
                    lvfinnTitle = new LocaleValue(ResManager.LoadKDString("简单领料单", "016061000001204", SubSystemType.SCM));
                }

                this.View.SetFormTitle(lvfTitle);
                this.View.SetInnerTitle(lvfinnTitle);
                // In the simple mode the bill type can't be changed by hand, and the org and
                // workshop fields are relabelled as picking organisation and picking department.
                this.View.GetFieldEditor("FBillType", 0).Enabled = false;
                this.View.GetMainBarItem("tbCallList").Visible = false;
                this.View.GetMainBarItem("tbCDCallList").Visible = true;

                this.View.GetFieldEditor("FPrdOrgId", 0).SetCustomPropertyValue("Title", ResManager.LoadKDString("领料组织", "016061000001221", SubSystemType.SCM));
                this.View.GetFieldEditor("FWorkShopId", 0).SetCustomPropertyValue("Title", ResManager.LoadKDString("领料部门", "016061000001222", SubSystemType.SCM));
            }
            else
            {
                // Reached for every bill whose type is not BZJDLLD; this is the only place iscanCD
                // is set.
                iscanCD = true;
                this.View.GetMainBarItem("tbCallList").Visible = true;
                this.View.GetMainBarItem("tbCDCallList").Visible = false;

                this.View.GetFieldEditor("FPrdOrgId", 0).SetCustomPropertyValue("Title", ResManager.LoadKDString("生产组织", "016061000001223", SubSystemType.SCM));
                this.View.GetFieldEditor("FWorkShopId", 0).SetCustomPropertyValue("Title", ResManager.LoadKDString("生产车间", "016061000001224", SubSystemType.SCM));
            }
        }

        /// <summary>
        /// Only UNAUDIT and NEW are handled; other operations pass through unchanged.
        /// </summary>
        public override void BeforeDoOperation(BeforeDoOperationEventArgs e)
        {
            base.BeforeDoOperation(e);
            switch (e.Operation.FormOperation.Operation.ToUpper())
            {
                case "UNAUDIT":
                    // The edit form holds one bill, so its primary key is wrapped in a one-element
                    // array for the same helper the list plug-in uses. A true result cancels the
                    // unaudit and shows the notice about downstream inbound bills.
                    var selectedRowsInfo = new string[] { this.View.Model.GetPKValue().ToString() };
                    var isAssociatedUnAudit = SPPickMtrlServiceHelper.BillIsAssociatedUnAudit(this.Context, selectedRowsInfo);
                    if (isAssociatedUnAudit)
                    {
                        this.View.ShowMessage(ResManager.LoadKDString("单据存在审核中或已审核的下游其他入库单，不能反审核，请先反审核关联的其他入库单！", "016017000001056", SubSystemType.SCM), MessageBoxType.Notice);
                        e.Cancel = true;
                    }
                    break;
                case "NEW":
                    if (((DynamicObject)this.View.Model.GetValue("FBillType"))["Id"].ToString().Trim() ==
                        this.GetBaseDataByByNumber("FBillType", "BZJDLLD")["Id"].ToString().Trim())
                    {
                        // When New is pressed on a BZJDLLD bill, marks this view with CASEKey
                        // "JDLLD", so later reads of CASEKey on this view, such as those in
                        // AfterCreateNewData, see it.
                        this.View.OpenParameter.SetCustomParameter("CASEKey", "JDLLD");
                    }
                    break;
            }

        }

        /// <summary>
        /// Narrows the FBillType choices only for an ADDNEW bill opened from a parent view whose
        /// own or parent CASEKey matches. In every other case billtypeObject stays null and the
        /// choices are left as they are.
        /// </summary>
        public override void AfterCreateNewData(System.EventArgs e)
        {
            base.AfterCreateNewData(e);
            DynamicObject[] billtypeObject = null;
            var field = this.View.BusinessInfo.GetField("FBillType") as BillTypeField;
            if (!string.IsNullOrWhiteSpace(this.View.OpenParameter.ParentPageId))  //ParentPageId
            {
                if (((this.View.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : this.View.OpenParameter.GetCustomParameter("CASEKey").ToString()) == "JDLLD") ||
                    ((this.View.ParentFormView.OpenParameter.GetCustomParameter("CASEKey") == null ? "" : this.View.ParentFormView.OpenParameter.GetCustomParameter("CASEKey").ToString()) == "JDLLDLB"))
                {
                    if (this.View.OpenParameter.Status.ToString() == "ADDNEW")
                    {
                        // A push-created bill gets the full choice list but no forced type. Any
                        // other new bill is also set to BZJDLLD, both as the OpenParameter default
                        // and as the model's current value.
                        if (this.View.OpenParameter.CreateFrom.ToString().Trim() == "Push")
                        {
                            // With "ALL" or "JDLLD", GetBillType skips the BZJDLLD exclusion, so
                            // both calls load every bill type whose form is SP_PickMtrl.
                            billtypeObject = GetBillType("FBillType", "ALL");
                        }
                        else
                        {
                            billtypeObject = GetBillType("FBillType", "JDLLD");

                            var simplebillConst = this.GetBaseDataByByNumber("FBillType", "BZJDLLD");
                            string billtypeId = simplebillConst["Id"] as string;
                            this.View.OpenParameter.DefaultBillTypeId = billtypeId;
                            // DefaultBillTypeId is set as well, but SetValue is what puts the type
                            // on the bill that already exists.
                            this.View.Model.SetValue("FBillType", billtypeId);
                        }
                    }
                }
            }

            // GetBillType returns null when the field's list is empty, so it must run before the
            // Clear below. A loaded array with no items would leave the list empty and make every
            // later GetBillType call return null.
            if (billtypeObject != null)
            {
                field.BillTypeInfo.Clear();
                foreach (var type in billtypeObject)
                {
                    field.BillTypeInfo.Add(type);
                }
            }
        }

        /// <summary>
        /// Applies only when the bill type is the one numbered JDSCLL01_SYS, a different number
        /// from BZJDLLD. In that case the FWorkShopId lookup is limited to records with FIsStock =
        /// 1, and other lookups are untouched.
        /// </summary>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);

            if (((DynamicObject)this.View.Model.GetValue("FBillType"))["Id"].ToString().Trim() == this.GetBaseDataByByNumber("FBillType", "JDSCLL01_SYS")["Id"].ToString().Trim())
            {
                var filter = string.Empty;
                switch (e.FieldKey.ToUpper())
                {
                    case "FWORKSHOPID":  //生产车间
                        filter = " FIsStock = 1";
                        // Example: an existing filter "FDocumentStatus = 'C'" becomes
                        // "FDocumentStatus = 'C' AND  FIsStock = 1"; an empty or whitespace filter
                        // is replaced by " FIsStock = 1".
                        if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(e.ListFilterParameter.Filter))
                        {
                            e.ListFilterParameter.Filter = filter;
                        }
                        else
                        {
                            e.ListFilterParameter.Filter += " AND " + filter;
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        ///  单据菜单按钮点击后执行该方法。
        /// </summary>
        public override void AfterBarItemClick(AfterBarItemClickEventArgs e)
        {
            // Runs after the button's action and corrects toolbar visibility for the mode of the
            // bill type now on the model; after a save it also resets the title.
            base.AfterBarItemClick(e);
            switch (e.BarItemKey.ToUpper())
            {
                case "TBSAVE":
                case "TBSPLITSAVE":
                    if (((DynamicObject)this.View.Model.GetValue("FBillType"))["Id"].ToString().Trim() ==
                        this.GetBaseDataByByNumber("FBillType", "BZJDLLD")["Id"].ToString().Trim())
                    {
                        //暂存保存

                        this.View.GetMainBarItem("tbCallList").Visible = false;

                        LocaleValue lvfTitle, lvfinnTitle;
                        
                            // Once saved the bill exists, so the title becomes "修改" whatever the
                            // earlier status was.
                            lvfTitle = new LocaleValue(ResManager.LoadKDString("简单领料单 - 修改", "016061000001205", SubSystemType.SCM));
                            lvfinnTitle = new LocaleValue(ResManager.LoadKDString("简单领料单", "016061000001204", SubSystemType.SCM));
                        

                        this.View.SetFormTitle(lvfTitle);
                        this.View.SetInnerTitle(lvfinnTitle);
                    }
                    else
                    {
                        // Non-BZJDLLD bills hide tbCDCallList; neither branch makes a hidden
                        // button visible again.
                        this.View.GetMainBarItem("tbCDCallList").Visible = false;
                    }
                    break;

                case "TBSPLITSUBMIT":
                case "TBSUBMIT":
                case "TBSPLITAPPROVE":
                case "TBAPPROVE":
                case "TBREJECT":
                    // Submit, approve and reject only hide the other mode's button; titles are
                    // left unchanged.
                    if (((DynamicObject)this.View.Model.GetValue("FBillType"))["Id"].ToString().Trim() ==
                        this.GetBaseDataByByNumber("FBillType", "BZJDLLD")["Id"].ToString().Trim())
                    {
                        this.View.GetMainBarItem("tbCallList").Visible = false;
                    }
                    else
                    {
                        this.View.GetMainBarItem("tbCDCallList").Visible = false;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 获取所有单据类型
        /// </summary>
        /// <param name="fieldKey">单据类型字段</param>
        /// <returns></returns>
        private DynamicObject[] GetBillType(string fieldKey, string number, int row = 0)
        {
            // Returns null when FBillType is not a BillTypeField or has no options yet, because
            // BillTypeInfo[0] supplies the object type used for the load.
            var field = this.View.BusinessInfo.GetField("FBillType") as BillTypeField;
            if (field == null || field.BillTypeInfo.Count == 0)
            {
                return null;
            }
            var bsField = field as BaseDataField;
            var combFieldEditor = this.View.GetControl<ComboFieldEditor>("FBillType");
            // Row defaults to 0, so the query is built against the first row of the field's
            // entity.
            DynamicObject rowData = this.Model.GetEntityDataObject(bsField.Entity, row);
            QueryBuilderParemeter parameter = bsField.BuildQueryParemeter(this.Model, rowData);
            // Overwrites the filter clause built by BuildQueryParemeter with a condition that
            // keeps only SP_PickMtrl bill types.
            parameter.FilterClauseWihtKey = "FBILLFORMID = 'SP_PickMtrl'";
            // Example: number "JDLLD" or "ALL" leaves the filter as is; any other number, such as
            // "XYZ", appends " AND FNUMBER <> 'BZJDLLD'".
            if (number != "JDLLD" && number != "ALL")
            {
                parameter.FilterClauseWihtKey += " AND FNUMBER <> 'BZJDLLD'";
            }
            var dynamicObjs = Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.Load(this.Context, field.BillTypeInfo[0].DynamicObjectType, parameter);
            return dynamicObjs;

        }

        /// <summary>
        /// 根据编码获取对应的基础资料
        /// </summary>
        /// <param name="fieldKey">基础资料单据类型</param>
        /// <param name="number">基础资料编码</param>
        /// <param name="row">基础资料在动态关联实体中所在行索引，非关联表手工内部调用时无须指定此参数</param>
        /// <returns></returns>
        private DynamicObject GetBaseDataByByNumber(string fieldKey, string number, int row = 0)
        {
            // Returns null when the key names no base-data field. Otherwise the number filter
            // comes from the field's own controller, so it follows that base data's
            // number-matching condition.
            var field = this.View.BusinessInfo.GetField(fieldKey);
            if (!(field is BaseDataField))
            {
                return null;
            }
            var bsField = field as BaseDataField;
            DynamicObject rowData = this.Model.GetEntityDataObject(bsField.Entity, row);
            QueryBuilderParemeter parameter = bsField.BuildQueryParemeter(this.Model, rowData);
            parameter.FilterClauseWihtKey = bsField.Controller.BuildCoreFilterWithNumber(
                new Kingdee.BOS.Core.BasedataController.Args.BuildCoreFilterWithNumberArgs(this.Model, bsField, number, rowData));
            var dyObjs = Kingdee.BOS.ServiceHelper.BusinessDataServiceHelper.Load(this.Context, bsField.RefFormDynamicObjectType, parameter);
            // Returns the first match, or null when no record has that number; callers index the
            // result's "Id" directly.
            return dyObjs.FirstOrDefault();
        }
    }
}
