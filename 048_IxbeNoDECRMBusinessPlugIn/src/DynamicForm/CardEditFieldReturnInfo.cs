/*
 * Result object that the guest card field edit form returns to its parent: whether the edit was
 * canceled, the chosen field key, and the value read for it.
 */
namespace IxbeNo.DE.CRM.Business.PlugIn.DynamicForm
{
    public class CardEditFieldReturnInfo
    {
        /// <summary>
        /// 是否取消
        /// </summary>
        public bool IsCanceled { get; set; }

        /// <summary>
        /// 字段标识
        /// </summary>
        public string SelectedFieldKey { get; set; }

        /// <summary>
        /// 字段值
        /// </summary>
        public object FieldValue { get; set; }

        public CardEditFieldReturnInfo(bool isCanceled, string selectedFieldKey, object fieldValue)
        {
            this.IsCanceled = isCanceled;
            this.SelectedFieldKey = selectedFieldKey;
            this.FieldValue = fieldValue;
        }
    }
}
