/*
 * Disables a customer and carries the disable down to its member cards. OnAddValidators registers
 * GuestCardValidator on the head, so a customer whose enabled cards are in use fails before the
 * transaction. OnPreparePropertys loads the forbid fields, and EndOperationTransaction then writes
 * them onto the still-enabled cards of every customer now marked disabled.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Util;
using IxbeNo.DE.CRM.Contracts;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.GuestPlugIns
{
    /// <summary>
    /// 禁用会员卡
    /// </summary>
    [Description("禁用会员卡")]
    public class Disable : Kingdee.BOS.Core.DynamicForm.PlugIn.AbstractOperationServicePlugIn
    {
        /// <summary>
        /// 验证器
        /// </summary>
        /// <param name="e"></param>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            base.OnAddValidators(e);
            GuestCardValidator guestCardValidator = new GuestCardValidator();
            guestCardValidator.EntityKey = "FBillHead";
            e.Validators.Add(guestCardValidator);
        }

        /// <summary>
        /// 结束禁用会员卡
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            base.EndOperationTransaction(e);
            // 禁用客户时,同步禁用其下属会员卡
            BaseDataField dataField = this.BusinessInfo.GetField("FRefGuestCard") as BaseDataField;
            var objs = e.DataEntitys[0];
            // Only entities whose FORBIDSTATUS is now B contribute ids, and only cards still at A
            // are touched; for customers 101 and 102 the filter reads FGUESTID in (101,102).
            string whereStr = string.Format("FForbidStatus='A' AND FGUESTID in ({0}) ", string.Join(
                ",", e.DataEntitys.Where(obj => obj["FORBIDSTATUS"].ToString() == "B").Select(obj => (object)Convert.ToInt64(obj["ID"]))));
            string sql_guest = string.Format("Update {0} Set FFORBIDDERID=@FFORBIDDERID,FFORBIDDATE=@FFORBIDDATE,FFORBIDSTATUS=@FFORBIDSTATUS WHERE {1}",
                dataField.LookUpObject.TableName, whereStr);
            // Forbidder, date and status are taken from the first entity and applied to every
            // matched card.
            SqlParam[] parameters = new SqlParam[]{
                new SqlParam("@FFORBIDDERID", KDDbType.Int64, objs["FFORBIDDERID_ID"]),
                new SqlParam("@FFORBIDDATE", KDDbType.DateTime, objs["FFORBIDDATE"]),
                new SqlParam("@FFORBIDSTATUS", KDDbType.String, objs["FORBIDSTATUS"])
            };
            DBUtils.Execute(this.Context, sql_guest, parameters);
        }

        /// <summary>
        /// 设置加载字段
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // These keys load the forbid fields that EndOperationTransaction reads from the
            // entities.
            e.FieldKeys.Add("FFORBIDDERID");
            e.FieldKeys.Add("FFORBIDDATE");
            e.FieldKeys.Add("FFORBIDSTATUS");
        }
    }
}
