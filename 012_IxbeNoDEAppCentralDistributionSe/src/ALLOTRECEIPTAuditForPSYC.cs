/*
 * Runs after an audit's own transaction steps. When the current organization's system parameter
 * reads "true" (compared ignoring case), it traces each audited record back to its upstream
 * delivery outbound bill. It then pushes those outbound bills down to return bills and adds the
 * push result to the operation messages.
 */
using System;
using System.ComponentModel;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn
{
	public class ALLOTRECEIPTAuditForPSYC : BillAutoConvertAudit
	{
		public override void EndOperationTransaction(EndOperationTransactionArgs e)
		{
			ICommonService localService = ServiceFactory.GetLocalService<ICommonService>();
			long orgId = base.Context.CurrentOrganizationInfo.ID;
			string autoPushFlag = localService.GetSystemProfile(base.Context, orgId, "DE_SCMS_SystemParameter", "FIsAutoDRBTOCDRorPSCKD", false).ToString();
			if (StringUtils.EqualsIgnoreCase(autoPushFlag, "true"))
			{
				string outStockIds = string.Empty;
				foreach (DynamicObject notice in e.DataEntitys)
				{
					// Each lookup walks from the audited record up through the store receipt to
					// the outbound bill, and its text result is appended with a trailing comma.
					// For example, results "101" and "102" build "101,102,", which is then trimmed
					// to "101,102" for the IN list.
					outStockIds = outStockIds + DoSearchUpperAndUpperBill.DoSearchSrcPO(long.Parse(notice["Id"].ToString()), base.Context, "配送异常通知单", "DE_SCMS_DistUnusualNotice", "FEntity", "门店收货单", "DE_SCMS_ALLOTRECEIPT", "FEntity", "配送出库单", "SAL_OUTSTOCK", "FEntity") + ",";
				}
				outStockIds = outStockIds.TrimEnd(new char[] { ',' });
				// A "false" anywhere in the joined results stops the whole push, so no return bill
				// is created for any audited record.
				if (outStockIds.Contains("false"))
				{
					return;
				}
				string sql = string.Format("SELECT FID, FSTOCKORGID, FBILLNO FROM T_SAL_OUTSTOCK WHERE FID in ({0}) ", outStockIds);
				DynamicObjectCollection dycoll = DBUtils.ExecuteDynamicObject(base.Context, sql, null, null, CommandType.Text, new SqlParam[0]);
				base.AddMsgResult(CDConvertCommon.AutoPush(base.Context, dycoll, "SAL_OUTSTOCK", "SAL_RETURNSTOCK", "下推【配送退货单】", "cc921b69-5793-4e79-8603-bb98146d8292", FormOperationEnum.View, "4dab5950aad4424fbe8777d415d4e632"));
			}
		}

		private bool bl;

		[Description("配送异常审核按钮插件")]
		private string wrongStr = string.Empty;
	}
}
