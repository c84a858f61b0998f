/*
 * Checks the operator password and the membership card password when either save button is clicked
 * on the back-card bill, and cancels the save if either check fails. Both checks read row 0 of the
 * model and call the inherited CheckPassword and CheckPasswordCard with a localized message,
 * before the base handler runs.
 */
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using IxbeNo.DE.CentralDistribution.ServiceHelper;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core.PlugIn;
using IxbeNo.DE.CRM.ServiceHelper;
using System;
using System.ComponentModel;
using System.Data;
using Kingdee.BOS.Resource;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    [Description("退卡表单插件")]
    public class CRMBackCardBillPlugIn : AbstractBillPlugIn
    {
        private string OperUserPwd = string.Empty;
        private string CardPwd = string.Empty;
        /// <summary>
        /// 工具条点击事件
        /// </summary>
        /// <param name="e"></param>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            // Upper-casing the key lets the case labels match whatever casing the toolbar key has.
            switch (e.BarItemKey.ToUpper())
            {
                case "TBSAVE":
                case "TBSPLITSAVE":

                //验证操作人密码
                long OperuserId = Convert.ToInt64((View.Model.GetValue("FUserId", 0) as DynamicObject)?["Id"]);
                string OperUserPwd = Convert.ToString(View.Model.GetValue("FPassword", 0));

                //判断操作人密码是否正确
                if (!this.CheckPassword(OperuserId, OperUserPwd, ResManager.LoadKDString("操作人密码输入有误，请重新输入！", "016028000000542", SubSystemType.CRM)))
                {
                    // Cancelling does not leave the case, so the card check below still runs after
                    // a failed operator check.
                    e.Cancel = true;
                }

                //根据会员卡ID获取会员卡信息
                DynamicObject card = View.Model.GetValue("FCardNo", 0) as DynamicObject;
                // With no card selected, the id falls back to 0 and is still passed to the card
                // check.
                long cardId = card == null ? 0 : long.Parse(card["Id"].ToString());
                string CardPwd = Convert.ToString(View.Model.GetValue("FCardPassword", 0));

                //判断会员卡密码是否正确
                if (!this.CheckPasswordCard(cardId, CardPwd, ResManager.LoadKDString("会员卡密码输入有误，请重新输入！", "016028000000543", SubSystemType.CRM)))
                {
                    e.Cancel = true;
                }

                break;
            }
            // Runs for every button and after the checks, so it sees any cancel set above.
            base.BarItemClick(e);
        }


    }
}
