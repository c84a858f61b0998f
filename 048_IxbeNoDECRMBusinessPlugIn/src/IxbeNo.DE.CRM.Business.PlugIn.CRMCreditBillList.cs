/*
 * Supplies a default sort for the credit bill list when the user has chosen none.
 */
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 挂账账单列表插件
    /// </summary>
    [Description("挂账账单列表插件")]
    public class CRMCreditBillList : AbstractListPlugIn
    {
        /// <summary>
        /// 界面过滤前触发事件
        /// </summary>
        /// <param name="e"></param>
        public override void PrepareFilterParameter(FilterArgs e)
        {
            base.PrepareFilterParameter(e);

            // Only an empty sort is replaced, so a sort the user picked is kept.
            if (string.IsNullOrWhiteSpace(e.SortString))
            {
                Field fieldModifyDate = this.View.BillBusinessInfo.GetFieldList().FirstOrDefault(p => p is ModifyDateField);

                StringBuilder sbOrderField = new StringBuilder();
                foreach (FilterEntity filterEntity in e.SelectedEntities)
                {
                    //必录分录+选录分录
                    if (filterEntity.Selected && filterEntity.EntityType == Kingdee.BOS.Core.Enums.BOSEnums.Enum_EntityType.EntryEntity || filterEntity.Selected && filterEntity.EntityType == Kingdee.BOS.Core.Enums.BOSEnums.Enum_EntityType.OptionalEntryEntity)
                    {
                        EntryEntity entryEntity = this.View.BillBusinessInfo.GetEntryEntity(filterEntity.Key);

                        //仅按照行号排序，但不显示该字段
                        if (string.IsNullOrWhiteSpace(entryEntity.SeqFieldKey))
                        {
                            // Uses the entry's primary key when it has no sequence field. Each
                            // fragment begins with a comma, for example ", t1.FSeq ASC ", so the
                            // fragments append after the fixed keys.
                            sbOrderField.AppendFormat(", {0}.{1} ASC ", entryEntity.TableAlias, entryEntity.EntryPkFieldName);
                        }
                        else
                        {
                            sbOrderField.AppendFormat(", {0}.{1} ASC ", entryEntity.TableAlias, entryEntity.SeqFieldKey);
                        }
                    }
                }


                // Without a modify-date field, SortString stays empty and the entry ordering built
                // above is discarded.
                if (fieldModifyDate != null)
                {
                    // Sorts by agreement ascending, then POS bill number ascending, then the
                    // modify date descending, then each selected entry's row order.
                    e.SortString = string.Format(" {0} ASC ,{1} ASC,{2} DESC {3} ", "FAGREEMENTID", "FPOSBILLNO", fieldModifyDate.Key, sbOrderField.ToString());
                }
            }
        }
    }
}
