/*
 * Wraps a bill view and a dynamic form view service so callers can read the model's data entity
 * and business info, add or delete entry rows, and set field values directly, by number or by id.
 * The row and value methods return the same instance, so calls can be chained. Each setter writes
 * through the form view service and then runs the field update service for the same key and row,
 * and a null value skips both steps. A private static helper builds an add-new bill open parameter
 * and runs each form plug-in's PreOpenForm on it before returning it.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;
using System;

namespace IxbeNo.DE.App.Mobile.Core
{
    /// <summary>
    /// BOS单据视图操作相关服务
    /// </summary>
    public class BosViewProxyService
    {
        /// <summary>
        /// 上下文
        /// </summary>
        private Context _context;

        /// <summary>
        /// 视图服务实例
        /// </summary>
        private IBillView _billView;

        /// <summary>
        /// Used by the three setters. The setters cast it to IDynamicFormView, so the object held
        /// here must implement both interfaces or the cast throws.
        /// </summary>
        private IDynamicFormViewService _dynamicFormView;

        #region 构造

        /// <summary>
        /// Private, so code outside this class cannot create an instance with new.
        /// </summary>
        private BosViewProxyService() { }

        #endregion

        #region 将数据设置到界面对象

        /// <summary>
        /// 取界面中指定Key的控件
        /// </summary>
        /// <param name="fieldKey"></param>
        /// <returns></returns>
        public object GetField(string fieldKey)
        {
            // The control comes back typed as object, so callers must cast it to the control type
            // they expect.
            return this._billView.GetControl(fieldKey);
        }

        #endregion

        #region 取界面模型对象

        /// <summary>
        /// 取DataEntity实体对象
        /// </summary>
        /// <returns></returns>
        public DynamicObject GetDataEntity()
        {
            return _billView.Model.DataObject;
        }

        /// <summary>
        /// 取业务对象信息
        /// </summary>
        /// <returns></returns>
        public BusinessInfo GetBusinessInfo()
        {
            return _billView.Model.BusinessInfo;
        }

        #endregion

        #region 单据界面行操作

        /// <summary>
        /// 批量新增分录行
        /// </summary>
        /// <param name="entryKey"></param>
        /// <param name="rowCount"></param>
        /// <returns></returns>
        public BosViewProxyService NewEntryRows(string entryKey, int rowCount)
        {
            // Adds rowCount new rows to the entry named entryKey in one batch call on the model.
            _billView.Model.BatchCreateNewEntryRow(entryKey, rowCount);
            return this;
        }

        /// <summary>
        /// 逆向删除行
        /// </summary>
        /// <param name="entryKey"></param>
        /// <param name="rowCount"></param>
        /// <returns></returns>
        public BosViewProxyService DeleteEntryRow(string entryKey, int rowCount)
        {
            // The second argument goes to the same DeleteEntryRow overload that DeleteAllEntryRows
            // calls with a row index, so here it names the row to delete.
            _billView.Model.DeleteEntryRow(entryKey, rowCount);
            return this;
        }

        /// <summary>
        /// 删除所有行
        /// </summary>
        /// <param name="entryKey"></param>
        /// <returns></returns>
        public BosViewProxyService DeleteAllEntryRows(string entryKey)
        {
            // With a count of 0 the loop body never runs and nothing is deleted.
            int rowCount = _billView.Model.GetEntryRowCount(entryKey);
            // Deletes from the last index down so the rows still to be deleted keep their
            // positions. For 3 rows the order is 2, 1, 0, while deleting 0 first would shift the
            // others up.
            for (int row = rowCount - 1; row >= 0; row--)
            {
                _billView.Model.DeleteEntryRow(entryKey, row);
            }
            return this;
        }

        #endregion

        /// <summary>
        /// 赋值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public BosViewProxyService SetValue(string key, object value, int row)
        {
            // A null value is ignored, so this cannot clear a field; the instance is returned
            // unchanged.
            if (value != null)
            {
                // The value must be in the model before InvokeFieldUpdateService runs for the same
                // key and row.
                _dynamicFormView.UpdateValue(key, row, value);
                ((IDynamicFormView)_dynamicFormView).InvokeFieldUpdateService(key, row);
            }
            return this;
        }

        /// <summary>
        /// 赋值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public BosViewProxyService SetValueByNumber(string key, object value, int row)
        {
            if (value != null)
            {
                // The value is converted with ToString and passed as a number (code) for the field
                // to resolve.
                _dynamicFormView.SetItemValueByNumber(key, value.ToString(), row);
                ((IDynamicFormView)_dynamicFormView).InvokeFieldUpdateService(key, row);
            }
            return this;
        }

        /// <summary>
        /// 赋值
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public BosViewProxyService SetValueById(string key, object value, int row)
        {
            if (value != null)
            {
                // Unlike SetValueByNumber, the value is passed to SetItemValueByID as an object
                // without conversion.
                _dynamicFormView.SetItemValueByID(key, value, row);
                ((IDynamicFormView)_dynamicFormView).InvokeFieldUpdateService(key, row);
            }
            return this;
        }

        /// <summary>  
        /// 构造打开单据的参数对象  
        /// </summary>  
        /// <param name="context">上下文</param>  
        /// <returns>构造后的打开单据的参数对象</returns>  
        private static BillOpenParameter CreateOpenParameter(Context context, FormMetadata meta)
        {
            Form form = meta.BusinessInfo.GetForm();

            // The form id and layout id both come from the passed metadata, so the two stay
            // consistent with each other.
            BillOpenParameter openParam = new BillOpenParameter(form.Id, meta.GetLayoutInfo().Id);
            openParam.Context = context;
            openParam.ServiceName = form.FormServiceName;
            // A new GUID on each call gives every opened page its own page id.
            openParam.PageId = Guid.NewGuid().ToString();
            openParam.FormMetaData = meta;
            //新增  
            openParam.Status = OperationStatus.ADDNEW;
            openParam.PkValue = null;
            openParam.CreateFrom = CreateFrom.Default;

            openParam.GroupId = string.Empty;
            openParam.ParentId = 0;
            openParam.DefaultBillTypeId = string.Empty;
            openParam.DefaultBusinessFlowId = string.Empty;

            openParam.SetCustomParameter("ShowConfirmDialogWhenChangeOrg", false);

            var plugs = form.CreateFormPlugIns();
            // The same plug-in instances are stored on the parameter and then receive PreOpenForm
            // below.
            openParam.SetCustomParameter(FormConst.PlugIns, plugs);
            var args = new Kingdee.BOS.Core.DynamicForm.PlugIn.Args.PreOpenFormEventArgs(context, openParam);
            //动态表单插件，打开单据前事件  
            foreach (var plug in plugs)
            {
                // Each plug-in gets the same args object, which was built from openParam, in the
                // order CreateFormPlugIns returned them.
                plug.PreOpenForm(args);
            }

            return openParam;
        }
    }
}
