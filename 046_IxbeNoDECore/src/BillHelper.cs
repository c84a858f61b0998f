/*
 * Extension for form models that reads the internal ID of a base-data field at a given row. It
 * returns 0 when the field is not base data, when the value is empty, or when its Id fails to
 * parse.
 */
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.Core
{
    /// <summary>
    /// 单据的操作辅助类
    /// </summary>
    public static class BillHelper
    {
        /// <summary>
        /// 获取基础资料型的字段的ID
        /// </summary>
        /// <param name="model"></param>
        /// <param name="fieldKey">字段Key</param>
        /// <param name="row">行索引</param>
        /// <returns></returns>
        public static long GetBaseDataID(this IDynamicFormModel model, string fieldKey, int row = 0)
        {
            long iD = 0;
            var field = model.BusinessInfo.GetField(fieldKey);
            if (field is BaseDataField)
            {   //基础资料型的Field
                if (field.Entity is Kingdee.BOS.Core.Metadata.EntityElement.HeadEntity || field.Entity is Kingdee.BOS.Core.Metadata.EntityElement.SubHeadEntity)
                {
                    // Header and sub-header fields hold a single row, so the row passed in is
                    // replaced by 0; for example, row 5 on a header field reads row 0.
                    row = 0;
                }
                DynamicObject baseDataObj = model.GetValue(fieldKey, row) as DynamicObject;
                if (baseDataObj != null)
                {
                    long.TryParse(baseDataObj["Id"].ToString(), out iD);
                }
            }
            return iD;
        }
    }
}
