/*
 * Checks, before a discount scheme is saved, that no two FEntity rows share the same time slot,
 * member level and card kind while their amount bands overlap. If they do, it cancels the save and
 * shows a message for each clashing row. Each row's keys and bounds are read through the view
 * model and compared with every row of the same entity collection. A second method runs a similar
 * overlap query against saved schemes in the database, leaving out one scheme number, and returns
 * the first matching scheme number.
 */
using System;
using System.ComponentModel;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.Bill.PlugIn.Args;
using System.Linq;
using System.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.VerificationHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata.EntityElement;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    /// <summary>
    /// 折扣优惠方案方案资料插件
    /// </summary>
    [Description("折扣优惠方案方案资料插件")]
    public class CRMDiscPrefSchemeEdit : AbstractBillPlugIn
    {
        public override void BeforeSave(BeforeSaveEventArgs e)
        {
            // 编码
            var sRoomId = (((this.View.Model.GetValue("FNumber")) != null) ? ((this.View.Model.GetValue("FNumber")).ToString()) : null);
            //会员级别
            var cardTypeId = string.Empty;
            var custLevel = string.Empty;
            // 销售组织ID
            var org = this.View.Model.GetValue("FUseOrgId") as DynamicObject;
            var periodId = string.Empty;  // 时段
            var iOrgId = org["Id"].ToString();
            Entity model = this.Model.BusinessInfo.GetEntity("FEntity");
            // The same collection is walked by index and also scanned in full for each row, so
            // every row is compared with every other row, including itself.
            DynamicObjectCollection dataEntitys = this.Model.GetEntityDataObject(model);
            for (int i = 0; i < dataEntitys.Count; i++)
            {
                var tempCardType = this.View.Model.GetValue("FCARDKIND", i) as DynamicObject;
                if (tempCardType != null)
                {
                    cardTypeId = ((this.View.Model.GetValue("FCARDKIND", i) as DynamicObject))["Id"].ToString();
                }
                var tempLevel = this.View.Model.GetValue("FCUSTLEVEL", i) as DynamicObject;
                if (tempLevel != null)
                {
                    custLevel = ((this.View.Model.GetValue("FCUSTLEVEL", i) as DynamicObject))["Id"].ToString();
                }

                var sTtimeName = this.View.Model.GetValue("FTIMENAME", i); // 时段名称  

                if (sTtimeName != null)
                {
                    periodId = ((this.View.Model.GetValue("FTIMENAME", i) as DynamicObject))["Id"].ToString();
                }

                var privilegeId = Convert.ToInt32(this.View.Model.GetValue("FPrivilegeId", i)); //优惠方式Id
                // The bounds are rounded to whole numbers by Convert.ToInt32, so fractional
                // amounts are compared as integers, and a null value becomes 0.
                var LOWERAMT = Convert.ToInt32(this.View.Model.GetValue("FLOWERAMT", i));   // 下限
                var UPPERAMT = Convert.ToInt32(this.View.Model.GetValue("FUPPERAMT", i));   // 上限

                //查询同一时段 且 会员级别相同 且 卡种类别相同 且 金额上下限范围相同或有重叠 的折扣优惠方案是否存在 是否显示重复
                if ((
                        dataEntitys.Count(
                            h =>
                                ((h["FCUSTLEVEL_ID"]).ToString() == custLevel && (h["FCARDKIND_ID"]).ToString() == cardTypeId &&
                                 (h["FTIMENAME_ID"]).ToString() == periodId && (
                                    ((Convert.ToInt32(h["FLOWERAMT"])) <= LOWERAMT && Convert.ToInt32(h["FUPPERAMT"]) > LOWERAMT)
                                    ||
                                    ((Convert.ToInt32(h["FLOWERAMT"])) < UPPERAMT && Convert.ToInt32(h["FUPPERAMT"]) >= UPPERAMT)
                                    ||
                                    ((Convert.ToInt32(h["FLOWERAMT"])) >= LOWERAMT && Convert.ToInt32(h["FUPPERAMT"]) < UPPERAMT)
                                    )
                                )) > 1
                     ))
                {
                    // Reached when more than one row matches. The current row counts itself
                    // whenever its lower bound is below its upper bound, so a second match is
                    // another row with the same keys whose band covers this row's lower bound,
                    // covers its upper bound or lies inside it. For example, rows 0–100 and 50–150
                    // both match the first row (50 < 100 and 150 >= 100), giving a count of 2.
                    this.View.ShowErrMessage(
                        string.Format(ResManager.LoadKDString("分录第{0}的上下限设置与第{1}重叠，请重新设置上下限！",
                            "016028000000555", SubSystemType.K3CLOUD), i + 1, i + 2), "", MessageBoxType.Notice);
                    // Cancelling does not stop the loop, so each clashing row raises its own
                    // message. The message labels the current row as i+1 (one-based) and the other
                    // as i+2.
                    e.Cancel = true;
                }
            }

      
        }

        /// <summary>
        /// 获取金额上下限是否与其他方案重叠
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="PRDID">方案编码</param>
        /// <param name="FUseOrgId">组织ID</param>
        /// <param name="cardTypeId">卡种类别</param>
        /// <param name="custLevel">会员级别</param>
        /// <param name="privilegeId">优惠方式</param>
        /// <param name="LOWERAMT">下限</param>
        /// <param name="UPPERAMT">上限</param>
        /// <returns></returns>
        public string GetTimeSetIsOverlap(Context ctx,string PRDID, string FUseOrgId, string cardTypeId, string custLevel, int privilegeId,int LOWERAMT, int UPPERAMT)
        {
            StringBuilder sb = new StringBuilder();
            string reValue = string.Empty;
            
            // The WHERE conditions on B columns keep only schemes that have at least one rule row,
            // despite the left join.
            sb.AppendLine(" SELECT A.FNUMBER ");
            sb.AppendLine(" FROM T_CRM_DiscPrefScheme A ");
            sb.AppendLine(" LEFT JOIN T_CRM_DiscPrefSchemeRule B ");
            sb.AppendLine(" ON A.FID = B.FID ");
            // Leaving out the given number keeps a scheme from matching itself. Only schemes whose
            // forbid status is 'A' are searched.
            sb.AppendLine(" WHERE A.FNUMBER <> @PRDID ");
            sb.AppendLine(" AND A.FUSEORGID = @FUseOrgId ");
            sb.AppendLine(" AND B.FCARDKIND = @CardTypeId ");
            sb.AppendLine(" AND B.FCUSTLEVEL = @CustLevel ");
            sb.AppendLine(" AND A.FFORBIDSTATUS = 'A' ");
            // The three range tests repeat the in-form test in BeforeSave. The integer bounds are
            // written into the SQL text, while the other values go in as parameters.
            sb.AppendLine(" AND ((B.FLOWERAMT <= " + LOWERAMT + " ");
            sb.AppendLine(" AND B.FUPPERAMT > " + LOWERAMT + " )");
            sb.AppendLine(" OR (B.FLOWERAMT < " + UPPERAMT + " ");
            sb.AppendLine(" AND B.FUPPERAMT >= "+ UPPERAMT +") ");
            sb.AppendLine(" OR (B.FLOWERAMT >= " + LOWERAMT + " ");
            sb.AppendLine(" AND B.FUPPERAMT < "+ UPPERAMT +")) ");
            // Null arguments are sent as empty strings.
            DynamicObjectCollection res = DBUtils.ExecuteDynamicObject(ctx, sb.ToString(), null, null, CommandType.Text,
                new SqlParam("@PRDID", KDDbType.String, PRDID ?? string.Empty),
                new SqlParam("@FUseOrgId", KDDbType.String, FUseOrgId ?? string.Empty),
                new SqlParam("@CardTypeId", KDDbType.String, cardTypeId ?? string.Empty),
                new SqlParam("@CustLevel", KDDbType.String, custLevel ?? string.Empty));
            // Only the first returned number is used, and an empty string means no overlapping
            // scheme was found.
            if (res.Count > 0)
            {
                reValue = res[0][0].ToString();
            }
            sb.Clear();
            return reValue;
        }

        /// <summary>
        /// 重载“界面上发生单据操作后”事件
        /// </summary>
        /// <param name="e"></param>
        public override void AfterDoOperation(AfterDoOperationEventArgs e)
        {
            // Only passes the event on to the base handler.
            base.AfterDoOperation(e);
        }
    
    }
}
