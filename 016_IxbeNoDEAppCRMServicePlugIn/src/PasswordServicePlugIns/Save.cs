/*
 * Records a change-history entry whenever member card password operations are saved.
 * OnAddValidators adds nothing beyond the base validators. After the base transaction step, one
 * history object per saved card is built from the type referenced by FChangeHistoryEntry, and all
 * are saved in one call.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using System.ComponentModel;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.PasswordServicePlugIns
{
    /// <summary>
    /// 会员卡密码操作表单插件
    /// </summary>
    [Description("会员卡密码操作表单插件")]
    public class Save : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 验证器
        /// </summary>
        /// <param name="e"></param>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            base.OnAddValidators(e);
        }

        /// <summary>
        /// Writes one change-history record for each saved entity.
        /// </summary>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            var changeCardEntryFormObjectType = (this.BusinessInfo.GetField("FChangeHistoryEntry") as BaseDataField).RefFormDynamicObjectType;//变更履历
            // 增加会员卡变更记录
            DynamicObject[] dyObjects = new DynamicObject[e.DataEntitys.Length];
            for (int i = 0; i < e.DataEntitys.Length; i++)
            {
                DynamicObject dyObject = new DynamicObject(changeCardEntryFormObjectType);
                // Operation type, card id, modifier and modify date are copied from the saved
                // card, so the history row shows who changed which card and when.
                dyObject["OptType"] = e.DataEntitys[i]["OptType"];
                dyObject["GuestCard_ID"] = e.DataEntitys[i]["ID"];

                dyObject["ModifierId_ID"] = e.DataEntitys[i]["ModifierId_ID"];
                dyObject["FModifyDate"] = e.DataEntitys[i]["FModifyDate"];
                dyObjects[i] = dyObject;
            }
            // An empty save produces an empty array and so no history rows.
            ServiceFactory.GetService<ISaveService>(this.Context).Save(this.Context, dyObjects);
        }
    }
}
