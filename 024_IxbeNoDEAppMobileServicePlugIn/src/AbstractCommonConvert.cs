/*
 * Base class for bill-conversion plug-ins. Each derived converter must supply GetSourceBill, and
 * it may override the customer and supplier ID lookups, which return 0 here. GetModelProxy builds
 * a form model proxy over the conversion's target business info. The proxy is given a
 * default-value calculator and started with BeginIniti, so a subclass can fill the target bill
 * head through it. The two setters load a base-data object by ID from the view cache. Only when an
 * object is found do they write both the ID property and the object, either on the head through
 * the proxy or directly on an entry row.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Core.PlugInProxy;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using System.ComponentModel;

namespace IxbeNo.DE.App.Mobile.ServicePlugIn
{
    /// <summary>
    /// 单据转换基类
    /// </summary>
    [HotUpdate]
    [Description("单据转换基类")]
    public abstract class AbstractCommonConvert : AbstractConvertPlugIn
    {
        /// <summary>
        /// Each derived converter decides which source rows are returned for the given entry
        /// collection.
        /// </summary>
        protected abstract DynamicObjectCollection GetSourceBill(Context ctx, DynamicObjectCollection sourceEntry);
        protected DynamicFormModelProxy GetModelProxy(CreateLinkEventArgs e)
        {
            DynamicFormModelProxy dynamicFormModelProxy = new DynamicFormModelProxy();
            FormServiceProvider formServiceProvider = new FormServiceProvider();
            formServiceProvider.Add(typeof(IDefaultValueCalculator), new Kingdee.BOS.App.Core.DefaultValueService.DefaultValueCalculator());
            dynamicFormModelProxy.SetContext(base.Context, e.TargetBusinessInfo, formServiceProvider);
            dynamicFormModelProxy.BeginIniti();
            return dynamicFormModelProxy;
        }

        /// <summary>
        /// The ID key is built from fieldName plus "_Id". For fieldName "CustId" it writes
        /// "CustId_Id" = id and "CustId" = the loaded object. An ID that loads nothing from the
        /// cache leaves both properties untouched.
        /// </summary>
        protected virtual void SetBillHeadField(Context ctx, DynamicFormModelProxy modelProxy, BaseDataField baseDataField, string fieldName, long id)
        {
            IViewService viewService = ServiceHelper.GetService<IViewService>();
            DynamicObject[] dynamicObjectArray = viewService.LoadFromCache(ctx, new object[]
            {
               id
            }, baseDataField.RefFormDynamicObjectType);
            if (dynamicObjectArray.Length > 0)
            {
                modelProxy.DataObject[string.Format("{0}_Id", fieldName)] = id;
                modelProxy.DataObject[fieldName] = dynamicObjectArray[0];
            }
        }
        /// <summary>
        /// Does the same cache lookup as SetBillHeadField. It writes through the field's own ID and
        /// object properties onto the row dy, not through the proxy's head object.
        /// </summary>
        protected virtual void SetBillEntryField(Context ctx, BaseDataField baseDataField, DynamicObject dy, long id)
        {
            IViewService viewService = ServiceHelper.GetService<IViewService>();
            DynamicObject[] dynamicObjectArray = viewService.LoadFromCache(ctx, new object[]
            {
               id
            }, baseDataField.RefFormDynamicObjectType);
            if (dynamicObjectArray.Length > 0)
            {
                baseDataField.RefIDDynamicProperty.SetValue(dy, id);
                baseDataField.DynamicProperty.SetValue(dy, dynamicObjectArray[0]);
            }
        }

        /// <summary>
        /// Both ID lookups default to 0 for converters that do not override them.
        /// </summary>
        protected virtual long GetSourceBillOrgCustID(Context ctx, DynamicObjectCollection sourceEntry)
        {
            return 0;
        }
        protected virtual long GetSourceBillOrgSupplierID(Context ctx, DynamicObjectCollection sourceEntry)
        {
            return 0;
        }
    }

}
