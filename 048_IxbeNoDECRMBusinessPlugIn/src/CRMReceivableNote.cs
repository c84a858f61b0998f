/*
 * Receivable note bill plug-in. The agreement and guest pickers filter each other. Currency and
 * exchange type default from the settlement organization. Saving is refused without an agreement,
 * or when that agreement has a carry-forward on or after the bill date. Choosing a guest first
 * narrows agreements to those where the guest is the head guest or an entry guest with FITEMSTATUS
 * '1'. Choosing an agreement first narrows guests to that agreement's head guest and its entry
 * guests with FItemStatus 1.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;

using Newtonsoft.Json;
using Kingdee.BOS.Core.List;

using IxbeNo.DE.Core;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core.PlugIn;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 回款单单据插件
    /// </summary>
    [Description("回款单单据插件")]
    public class CRMReceivableNote : AbstractCYBillPlugIn
    {
        /// <summary>
        /// F7选单前的处理
        /// </summary>
        /// <param name="e"></param>
        /// <remarks>过滤数据，设置过滤条件</remarks>
        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            switch (e.FieldKey.ToUpper())
            {
                case "FAGREEID":
                    DynamicObject objGuest = this.View.Model.GetValue("FGUESTID", 0) as DynamicObject;
                    // Without a guest no filter is set, so all agreements are offered.
                    int guestId = objGuest == null ? 0 : Convert.ToInt32(objGuest["Id"]);
                    if (guestId == 0) { break; }
                    StringBuilder sb = new StringBuilder();
                    // The subquery takes agreements with FDOCUMENTSTATUS 'C' and FFORBIDSTATUS
                    // 'A', joined to their entries. DISTINCT collapses the many entry rows of one
                    // agreement into a single FID.
                    sb.AppendLine("SELECT DISTINCT(FID) FROM ");
                    sb.AppendLine(" (SELECT A.FID,A.FGUESTID,B.FAGREEGUESTID,B.FITEMSTATUS FROM T_CRM_AGREEMANAGE A ");
                    sb.AppendLine(" INNER JOIN T_CRM_AGREEMANAGEENTRY B ON A.FID=B.FID ");
                    sb.AppendLine(" WHERE A.FDOCUMENTSTATUS='C' AND A.FFORBIDSTATUS='A' ) NEWTABLE");
                    sb.AppendLine(string.Format(" WHERE FGUESTID ={0} OR (FAGREEGUESTID={0} AND FITEMSTATUS='1' )", guestId));
                    e.ListFilterParameter.Filter = string.Format(" FID IN ({0}) ", sb);
                    break;
                case "FGUESTID":
                    DynamicObject objAgreeGuest = this.View.Model.GetValue("FAGREEID", 0) as DynamicObject;
                    int agreeGuestId = objAgreeGuest == null ? 0 : Convert.ToInt32(objAgreeGuest["Id"]);
                    if (agreeGuestId == 0)
                    {
                        // Without an agreement, the guest list is limited to FISMEMBER=2.
                        e.ListFilterParameter.Filter = " FISMEMBER=2 ";
                        break;
                    }
                    OQLFilter filter = new OQLFilter() 
                    {
                        new OQLFilterHeadEntityItem()
                        {
                            EntityKey ="CRM_AGREEMANAGE",
                            FilterString =string.Format(" FID={0} AND  FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A'  ",agreeGuestId),                         }
                    };
                    // Loads the chosen agreement under the same status conditions the agreement
                    // picker uses; if its status no longer matches, nothing loads.
                    DynamicObject[] objs = BusinessDataServiceHelper.Load(this.Context, "CRM_AgreeManage", null, filter);
                    List<int> lstGuests = new List<int>();
                    foreach (DynamicObject obj in objs)
                    {
                        // The head guest is always added, and entry guests only when FItemStatus
                        // is 1.
                        lstGuests.Add(Convert.ToInt32(obj["FGuestId_Id"]));//把会员加入到查询过滤
                        
                        //把账单会员加入到查询过滤
                        lstGuests.AddRange((obj["CRM_AGREEMANAGEENTRY"]as DynamicObjectCollection).Where(w=> Convert.ToInt32(w["FItemStatus"])==1).Select(h=> Convert.ToInt32(h["FAgreeGuestId_Id"])) );
                    }
                    // Distinct removes guests repeated between head and entries; if no agreement
                    // loads, the list is empty and no guest is offered.
                    e.ListFilterParameter.Filter = lstGuests.Count == 0 ? " 1=0 " : string.Format(" FID IN ({0})", string.Join(",", lstGuests.Distinct())); 
                    break;
            }
        }

        #region 单据加载
        public override void AfterCreateNewData(EventArgs e)
        {
            base.AfterBindData(e);

            // 确保是新建，防止引入数据把引入汇率覆盖
            if (this.View.OpenParameter.CreateFrom == CreateFrom.Default)
            {
                SetDefLocalCurrencyAndExchangeType();
            }
        }
        #endregion

        #region 数据改变
        /// <summary>
        /// 数据改变时候调用(需要重新设置数据初始值时)
        /// </summary>
        /// <param name="e"></param>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToUpper())
            {
                case "FSETTLEORGID":
                    // 结算组织改变后需要重新设置默认值
                    SetDefLocalCurrencyAndExchangeType();
                    break;
            }
        }
        #endregion

        /// <summary>
        /// 根据所在组织设置本位币，及根据本位币设置默认的汇率类型
        /// </summary>
        /// <remarks>设置当前组织参数下的本位币和默认汇率类型</remarks>
        private void SetDefLocalCurrencyAndExchangeType()
        {
            // 当前所在组织
            DynamicObject settleOrg = this.View.Model.GetValue("FSettleOrgId") as DynamicObject;
            // 单据上的值用结算组织
            DECommon.SetDefLocalCurrencyAndExchangeType(this, "FSettleOrgId", "FExchangeTypeId", "FCurrencyId", null);
        }

        #region 保存
        /// <summary>
        /// 保存前调用
        /// </summary>
        /// <param name="e"></param>
        /// <remarks>保存前进行数据校验</remarks>
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            base.BeforeSave(e);

            DynamicObject obj = this.View.Model.GetValue("FAGREEID")as DynamicObject;
            DateTime date= Convert.ToDateTime(this.View.Model.GetValue("FDATE") ) ;
            // A missing agreement cancels the save without showing a message.
            if (obj == null)
            {
                e.Cancel = true; return;
            }
            // The agreement's Number is passed in, and only the date part of FDATE is compared.
            Dictionary<string, string> result= CheckAgreementIsCarried(obj["Number"].ToString(), date.Date);
            // The check returns either an empty dictionary or one holding just "Msg", so a count
            // of 1 means the agreement is carried forward.
            if (result.Count == 1)
            {
                this.View.ShowErrMessage(result["Msg"]);
                e.Cancel = true; return ;
            }
        }

        /// <summary>
        /// 检查协议是否已结转
        /// </summary>
        /// <param name="agreementId">协议ID</param>
        /// <param name="date">发生日期</param>
        /// <returns></returns>
        public Dictionary<string, string> CheckAgreementIsCarried(string agreementId, DateTime date)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();

            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" SELECT 1 FROM T_CRM_AGREEMANAGE TCA");
            sb.AppendLine(" INNER JOIN T_CRM_AGREEMENTCARRY TCAC ON TCA.FID=TCAC.FAGREEMENTID");
            // Quotes in the number are doubled. The date is written with its default string
            // format, and a carry-forward dated on the bill date itself also matches.
            sb.AppendFormat(" WHERE TCA.FNUMBER='{0}' AND TCAC.FCARRYDATE>='{1}'", agreementId == null ? null : agreementId.Replace("'", "''"), date);
            DataTable dt = DBServiceHelper.ExecuteDataSet(this.Context, sb.ToString()).Tables[0];

            // Any matching carry row produces the message; an empty result lets the save go on.
            if (dt.Rows.Count > 0)
            {
                result.Add("Msg", string.Format("签单协议{0}在日期{1}后已经做过余额结转处理，不能再做挂账账单变更单！如需做变更单处理，请先对协议{0}做余额反结转处理！", agreementId, date));
            }

            return result;
        }
        #endregion
    }
}
