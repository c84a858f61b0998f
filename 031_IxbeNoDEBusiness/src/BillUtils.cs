/*
 * Static helpers for bill plug-ins. They copy validation errors into an operation result and keep
 * entry rows from repeating the same base-data pick. The FilterExistingItem overloads narrow an F7
 * lookup by appending a NOT IN clause built from values already used in the entry rows. The
 * HasExistingItem overloads test a value about to be written against those same rows. The
 * view-based overloads load the entity's rows and delegate to the array-based ones. The ByMasterId
 * variants compare the "msterID" of the referenced object instead of the "_Id" property.
 */
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Linq;

namespace IxbeNo.DE.Business
{
    /// <summary>
    /// 单据帮助类
    /// </summary>
    public static class BillUtils
    {
        /// <summary>
        /// 获取格式校验的提示信息
        /// </summary>
        /// <param name="result">格式校验结果</param>
        public static void GetFormatValidationInfo(IOperationResult result)
        {
            //单据校验失败的时候，提示添加失败
            var opResult = result.OperateResult;
            //使用格式化验证中的消息
            foreach (var billError in result.ValidationErrors)
            {
                // Each validation error becomes a failed OperateResult. Warning level maps to the
                // Warning message type, and every other level maps to Normal.
                opResult.Add(new OperateResult
                {
                    PKValue = billError.BillPKID,
                    Name = billError.Title,
                    SuccessStatus = false,
                    Message = billError.Message,
                    MessageType = billError.Level == Kingdee.BOS.Core.Validation.ErrorLevel.Warning ? Kingdee.BOS.Core.DynamicForm.MessageType.Warning : Kingdee.BOS.Core.DynamicForm.MessageType.Normal
                });
            }
        }

        /// <summary>
        /// F7过滤已存在的条目
        /// </summary>
        /// <param name="view">视图</param>
        /// <param name="entityKey">实体Key</param>
        /// <param name="fieldProperty">字段Key</param>
        /// <param name="baseDataField">业务字段</param>
        /// <param name="e">F7过滤事件参数</param>
        public static void FilterExistingItem(IBillView view, string entityKey, string fieldProperty, string baseDataField, BeforeF7SelectEventArgs e)
        {
            // Resolves the entry entity by key from the bill metadata and takes the rows currently
            // held in the view's model.
            Entity entity = view.Model.BillBusinessInfo.GetEntity(entityKey);
            DynamicObjectCollection objs = view.Model.GetEntityDataObject(entity);
            FilterExistingItem(objs.ToArray(), fieldProperty, baseDataField, e);
        }

        /// <summary>
        /// F7过滤已存在的条目
        /// </summary>
        /// <param name="entryEntityDatas">分录数据集合</param>
        /// <param name="fieldProperty">字段Key</param>
        /// <param name="baseDataField">字段来源</param>
        /// <param name="e">F7过滤事件参数</param>
        public static void FilterExistingItem(DynamicObject[] entryEntityDatas, string fieldProperty, string baseDataField, BeforeF7SelectEventArgs e)
        {
            //转自定义所需类型
            if (null == entryEntityDatas)
            {
                // A null array leaves the existing filter untouched.
                return;
            }

            if (null != entryEntityDatas && entryEntityDatas.Length > 0)
            {
                // The selected ID is read from the companion property named fieldProperty plus
                // "_Id"; for example, "FMaterialId" reads "FMaterialId_Id".
                string Idkey = fieldProperty + "_Id";
                // Only rows whose field holds a value contribute. If none do, no clause is added
                // at all.
                var values = entryEntityDatas.Where(o => o[fieldProperty] != null).Select(p => p[Idkey].ToString()).ToArray();
                if (values.Length == 0) { return; }

                //已有过滤条件
                if (String.IsNullOrEmpty(e.ListFilterParameter.Filter))
                {
                    // With no prior filter the clause stands alone. For example, baseDataField
                    // "FID" with IDs 5 and 8 gives "FID NOT IN (5,8)", with the IDs joined
                    // unquoted.
                    e.ListFilterParameter.Filter += String.Format("{0} NOT IN ({1})", baseDataField, String.Join(",", values));
                }
                else
                {
                    // An existing filter is extended with AND, so its earlier conditions still
                    // apply.
                    e.ListFilterParameter.Filter += String.Format(" AND {0} NOT IN ({1})", baseDataField, String.Join(",", values));
                }
            }
        }

        /// <summary>
        /// F7过滤已存在的条目（子表财务组织过滤）
        /// </summary>
        /// <param name="entryEntityDatas">分录数据集合</param>
        /// <param name="fieldProperty">字段Key</param>
        /// <param name="e">F7过滤事件参数</param>
        public static void FilterExistingItemByMasterId(DynamicObject[] entryEntityDatas, string fieldProperty, BeforeF7SelectEventArgs e)
        {
            //转自定义所需类型
            if (null == entryEntityDatas)
            {
                return;
            }
            if (null != entryEntityDatas && entryEntityDatas.Length > 0)
            {
                // The excluded values come from the "msterID" property of each referenced object,
                // and the clause always targets FMASTERID regardless of the field.
                var values = entryEntityDatas.Where(o => o[fieldProperty] != null).Select(p => (p[fieldProperty] as DynamicObject)["msterID"].ToString()).ToArray();
                if (values.Length == 0) { return; }

                //已有过滤条件
                if (String.IsNullOrEmpty(e.ListFilterParameter.Filter))
                {
                    // The clause starts with a space even when it is the only condition, for
                    // example " FMASTERID NOT IN (3,4)".
                    e.ListFilterParameter.Filter += String.Format(" FMASTERID NOT IN ({0})", String.Join(",", values));
                }
                else
                {
                    e.ListFilterParameter.Filter += String.Format(" AND FMASTERID NOT IN ({0})", String.Join(",", values));
                }
            }
        }

        /// <summary>
        /// 基础资料是否已经存在
        /// </summary>
        /// <param name="view">视图</param>
        /// <param name="entityKey">实体Key</param>
        /// <param name="fieldProperty">字段Key</param>
        /// <param name="e">事件参数</param>
        /// <returns></returns>
        public static bool HasExistingItem(IBillView view, string entityKey, string fieldProperty, BeforeUpdateValueEventArgs e)
        {
            // Uses the same entity lookup as the F7 overload, then delegates the duplicate check
            // to the array overload.
            Entity entity = view.Model.BillBusinessInfo.GetEntity(entityKey);
            DynamicObjectCollection objs = view.Model.GetEntityDataObject(entity);
            return HasExistingItem(objs.ToArray(), fieldProperty, e);
        }

        /// <summary>
        /// 基础资料是否已经存在
        /// </summary>
        /// <param name="entryEntityDatas">字段Key</param>
        /// <param name="fieldProperty">字段名</param>
        /// <param name="e">事件参数</param>
        /// <returns>存在返回true</returns>
        public static bool HasExistingItem(DynamicObject[] entryEntityDatas, string fieldProperty, BeforeUpdateValueEventArgs e)
        {
            bool result = false;
            string fieldPropertyId = fieldProperty + "_Id";
            // A null or empty row set yields false without inspecting e.Value.
            if (null != entryEntityDatas && entryEntityDatas.Length > 0)
            {
                var dyObj = e.Value as DynamicObject;
                // The incoming value may be a DynamicObject, whose "Id" is used; a raw value
                // convertible to int; or null, which gives 0. For example, a value of "12" yields
                // Id 12.
                int Id = null == dyObj ? (null == e.Value ? 0 : Convert.ToInt32(e.Value.ToString())) : Convert.ToInt32(dyObj["Id"].ToString());
                // Zero or negative IDs are never reported as existing, so clearing a field passes
                // the check.
                if (Id > 0)
                {
                    // Compares each row's "_Id" companion value and skips rows whose field is
                    // empty. The row being edited is not excluded from the comparison.
                    result = entryEntityDatas.Where(o => o[fieldProperty] != null).Any(p => Convert.ToInt32(p[fieldPropertyId]) == Id);
                }
            }
            return result;
        }

        /// <summary>
        /// 基础资料中财务组织属性是否已经存在
        /// </summary>
        /// <param name="entryEntityDatas">字段Key</param>
        /// <param name="fieldProperty">字段名</param>
        /// <param name="e">事件参数</param>
        /// <returns>存在返回true</returns>
        public static bool HasExistingItemByMasterId(DynamicObject[] entryEntityDatas, string fieldProperty, BeforeUpdateValueEventArgs e)
        {
            bool result = false;
            if (null != entryEntityDatas && entryEntityDatas.Length > 0)
            {
                var dyobj = e.Value as DynamicObject;
                // A non-null value that is not a DynamicObject is reported as existing, which makes
                // callers treat it like a duplicate; an empty value is not.
                if (dyobj == null)
                {
                    result = e.Value != null;
                    return result;
                }
                // Convert.ToInt32 turns a null "msterID" into 0, which falls through to false.
                int masterId = Convert.ToInt32(dyobj["msterID"]);
                if (masterId > 0)
                {
                    // Matches when any non-empty row references an object with the same "msterID",
                    // even if the objects' own IDs differ.
                    result = entryEntityDatas.Where(o => o[fieldProperty] != null).Any(p => Convert.ToInt32((p[fieldProperty] as DynamicObject)["msterID"]) == masterId);
                }
            }
            return result;
        }
    }
}
