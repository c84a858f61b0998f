/*
 * Shared report helpers: one turns the values picked in a multi-select base-data filter into a
 * list of strings, and the other wraps a date as a KSQL timestamp literal so it can be placed in
 * query text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;

using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Contracts.Report;

using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;


namespace IxbeNo.DE.App.Dining.Report.Biz
{
    /// <summary>
    /// 报表通用基类
    /// </summary>
    public class NewReportBase : SysReportBaseService
    {
        /// <summary>
        /// 获取表单上对应的控件的值
        /// </summary>
        protected virtual IList<string> GetMuliteBaseDataValues(IRptParams pRptParams, string fieldKey, string propertyKey)
        {
            // Yields an empty list when the filter entry is not a DynamicObjectCollection or has
            // no rows; otherwise each row holds the base-data object under the same field key, and
            // that object's propertyKey value is taken as text.
            var values = pRptParams.FilterParameter.CustomFilter[fieldKey] as DynamicObjectCollection;
            var selectValues = new List<string>();

            if (values != null && values.Any())
            {
                selectValues.AddRange(values.Select(org => org[fieldKey] as DynamicObject).Select(tmp => tmp[propertyKey].ToString()));
            }

            return selectValues;
        }

        /// <summary>
        /// 将日期转换为KSQL语句中可以识别的格式
        /// </summary>
        protected string GetKsqlDatetime(DateTime dateTime)
        {
            return "{ts '" + dateTime.ToString("yyyy-MM-dd HH:mm:ss") + "'}";
        }

    }
}
