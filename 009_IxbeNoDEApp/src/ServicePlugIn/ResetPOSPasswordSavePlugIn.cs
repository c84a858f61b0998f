/*
 * Operation service plug-in that saves a reset POS password for a POS user at the end of the
 * operation transaction. EndOperationTransaction first rejects a null or empty entity array.
 * ResetPasswordValid then reads the Id and the FNewPOSPassword field of the first entity. It
 * passes them, with the context salt, to POSPasswordPolicyService.SavePOSPassword. Only after that
 * does the base handler run.
 */
using System;
using System.ComponentModel;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Util;
using Kingdee.BOS;
using IxbeNo.DE.App.Core;
namespace IxbeNo.DE.App.ServicePlugIn
{
    [Description("餐饮POS密码重置单据插件")]
    public class ResetPOSPasswordSavePlugIn : AbstractOperationServicePlugIn
    {

        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            if (e.DataEntitys == null || e.DataEntitys.Length == 0)
            {
                throw new ArgumentNullException(ResManager.LoadKDString("对象为空", "016001000000775", Kingdee.BOS.Resource.SubSystemType.FIN, new object[0]));
            }

            // The password is saved before the base call, so a failure in the save surfaces from
            // this handler.
            ResetPasswordValid(e);
            base.EndOperationTransaction(e);
        }


        /// <summary>
        /// 重置密码的时候将密码信息保存到POSUSER中
        /// </summary>
        /// <param name="e"></param>
        private void ResetPasswordValid(EndOperationTransactionArgs e)
        {
            // Only the first entity in the batch is read; an Id of zero or less skips the save
            // entirely.
            long posUserId = Convert.ToInt64(e.DataEntitys[0]["Id"]);

            if (posUserId > 0)
            {
                DynamicProperty dynPwdProp = this.BusinessInfo.GetField("FNewPOSPassword").DynamicProperty;
                // The field is read through its metadata property rather than by name on the
                // object, and a non-string value becomes null here.
                string passWord = dynPwdProp.GetValue(e.DataEntitys[0]) as String;
                var service = new POSPasswordPolicyService();

                service.SavePOSPassword(this.Context, posUserId, passWord, "0", Context.Salt);
            }
        }
    }
}
