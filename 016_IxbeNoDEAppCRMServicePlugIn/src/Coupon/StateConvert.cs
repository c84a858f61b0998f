/*
 * Guards and records the org-level state of coupons for the fetch, unfetch, distribute,
 * undistribute and distribute-to-guest operations. OnPreparePropertys loads the creation org,
 * allowed-use orgs and medium fields. BeforeExecuteOperationTransaction reads them to reject any
 * coupon that lacks either org, has medium "2", or does not belong to the current login org. Once
 * the transaction ends, EndOperationTransaction updates every coupon row in one SQL statement.
 * That statement sets the fetch or distribute org column, using the fragment the CouponState
 * property builds from the operation code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.Coupon
{
    /// <summary>
    /// 优惠券操作状态插件
    /// </summary>
    [Description("优惠券操作状态插件")]
    public class StateConvert : AbstractOperationServicePlugIn
    {
        #region properties

        /// <summary>
        /// 根据当前操作返回需要更新的券状态
        /// </summary>
        private string CouponState
        {
            // Builds a SET fragment for T_CRM_Coupon from the operation code, compared in upper
            // case; e.g. FETCH while logged into org 100 gives "FFETCHORGID = 100", and UNFETCH or
            // UNDISTRIBUTE put the column back to 0.
            get
            {
                switch (base.FormOperation.Operation.ToUpper())
                {
                    case "FETCH":
                        return string.Format("FFETCHORGID = {0}", base.Context.CurrentOrganizationInfo.ID);
                    case "UNFETCH":
                        return "FFETCHORGID = 0";
                    case "DISTRIBUTE":
                        return string.Format("FDISTRIBUTEORGID = {0}", base.Context.CurrentOrganizationInfo.ID);
                    case "UNDISTRIBUTE":
                        return "FDISTRIBUTEORGID=0";
                    case "DISTRIBUTETOGUEST":
                        // Distributing to a guest writes the same distribute-org column as
                        // DISTRIBUTE, stamped with the current org.
                        return string.Format("FDISTRIBUTEORGID = {0}", base.Context.CurrentOrganizationInfo.ID);
                }
                // Operations other than the five above get an empty fragment.
                return string.Empty;
            }
        }

        #endregion

        #region overrides

        /// <summary>
        /// 操作字段准备事件
        /// </summary>
        /// <param name="e"></param>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            // These fields must be loaded here so the validation can read them from each selected
            // data entity.
            e.FieldKeys.Add("FCreateOrgId");    //创建组织
            e.FieldKeys.Add("FAllowUseOrgId");  //可使用组织
            e.FieldKeys.Add("FCouponMedium");   //券介质
            base.OnPreparePropertys(e);
        }

        public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
        {
            base.BeginOperationTransaction(e);
        }

        /// <summary>
        /// 执行事务之前校验当前组织
        /// </summary>
        /// <param name="e"></param>
        public override void BeforeExecuteOperationTransaction(BeforeExecuteOperationTransaction e)
        {
            // Only the five operations that CouponState handles are validated; any other operation
            // passes straight to the base call.
            string operation = base.FormOperation.Operation.ToUpper();
            if (operation == "FETCH" || operation == "UNFETCH" || operation == "DISTRIBUTE" || operation == "UNDISTRIBUTE" || operation == "DISTRIBUTETOGUEST")
            {
                foreach (var item in e.SelectedRows)
                {
                    var entity = item.DataEntity;
                    var createOrg = entity["FCreateOrgId"] as DynamicObject;
                    var allowUseOrgs = entity["FAllowUseOrgId"] as DynamicObjectCollection;
                    // A coupon needs both a creation org and an allowed-use org collection; the
                    // first one failing throws, so later rows are not checked.
                    if (createOrg == null || allowUseOrgs == null)
                    {
                        throw new Exception(string.Format("该券没有创建组织或者可使用组织内容：{0}。", entity["Number"].ToString()));
                    }
                    // Medium "2" is rejected with a message naming electronic coupons, identified
                    // by the coupon's Number.
                    if ("2" == entity["FCouponMedium"].ToString())
                    {
                        throw new Exception(string.Format("电子券不能进行此操作：{0}。", entity["Number"].ToString()));
                    }
                    // Collects the creation org ID and the IDs from each allowed-use entry's
                    // FAllowUseOrgId_Id, for the membership test below.
                    long createOrgId = long.Parse(createOrg["Id"].ToString());
                    List<long> allowUseOrgIds = new List<long>();
                    foreach (DynamicObject allowUseOrg in allowUseOrgs)
                    {
                        allowUseOrgIds.Add(long.Parse(allowUseOrg["FAllowUseOrgId_Id"].ToString()));
                    }
                    // Passes when the current org is the creator or in the allowed list; e.g.
                    // current 100, creator 200, allowed [100, 300] passes, while allowed [300]
                    // throws.
                    if (base.Context.CurrentOrganizationInfo.ID != createOrgId && !allowUseOrgIds.Contains(base.Context.CurrentOrganizationInfo.ID))
                    {
                        throw new Exception(string.Format("当前登录组织必须是该券创建组织或者可使用组织：{0}。", entity["Number"].ToString()));
                    }
                }
            }
            base.BeforeExecuteOperationTransaction(e);
        }

        /// <summary>
        /// 事务结束时更新券状态
        /// </summary>
        /// <param name="e"></param>
        public override void EndOperationTransaction(EndOperationTransactionArgs e)
        {
            // The base handler runs first, and the state update follows it.
            base.EndOperationTransaction(e);
            StringBuilder sbIds = new StringBuilder();
            // Gathers the IDs as "101,102," and the next line cuts off the trailing comma.
            e.DataEntitys.ToList().ForEach(item => sbIds.AppendFormat("{0},", Convert.ToString(item["Id"])));
            // {0} is the ID list and {1} the CouponState fragment, giving e.g. "UPDATE
            // T_CRM_Coupon SET FFETCHORGID = 100 WHERE FID IN(101,102)".
            string sql = string.Format("UPDATE T_CRM_Coupon SET {1} WHERE FID IN({0})", sbIds.ToString().Substring(0, sbIds.Length - 1), CouponState);
            DBUtils.Execute(base.Context, sql);
        }

        #endregion
    }
}
