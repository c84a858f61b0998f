/*
 * Holds the operation service plugins of the store receipt bill. Audit adds no behaviour. Save
 * loads the fields it needs, overwrites each bill's NonStock flag from its stock organization's
 * parameter, and adds a material auxiliary-property validator. UnAudit cancels the unaudit when an
 * outbound entry linked to any selected receipt entry has already fed a return bill.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using IxbeNo.SCM.App.Validator;
using CommonServiceHelper = IxbeNo.DE.ServiceHelper.CommonServiceHelper;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.Allotreceipt
{
	[Description("门店收货单审核操作服务插件——Audit")]
	public class Audit : AbstractOperationServicePlugIn
	{
	}

	[Description("门店收货单保存操作服务插件——Save")]
	public class Save : AbstractOperationServicePlugIn
	{
		/// <summary>
		/// Loads fields the save needs even when the form does not show them.
		/// BeginOperationTransaction reads StockOrgId and writes NonStock, and the validator reads
		/// MaterialID and AuxPropId.
		/// </summary>
		public override void OnPreparePropertys(PreparePropertysEventArgs e)
		{
			e.FieldKeys.Add("FStockOrgId");
			e.FieldKeys.Add("FNonStock");
			e.FieldKeys.Add("FMaterialID");
			e.FieldKeys.Add("FAuxPropId");
		}

		public override void BeginOperationTransaction(BeginOperationTransactionArgs e)
		{
			base.BeginOperationTransaction(e);
			foreach (DynamicObject receipt in e.DataEntitys)
			{
				long stockOrgId = Convert.ToInt64(receipt["StockOrgId_Id"]);
				// The parameter is read per bill, using that bill's own stock organization, so
				// bills of different organizations can get different NonStock values in one save.
				bool systemParamValue = CommonServiceHelper.GetSystemParamValue<bool>(base.Context, stockOrgId, "JALMEREN_SCMS_OrderSystemParameter", "FReceiveNonStock", false);
				receipt["NonStock"] = systemParamValue;
			}
		}

		public override void OnAddValidators(AddValidatorsEventArgs e)
		{
			MaterialAuxPtyItemsValueValidator materialAuxPtyItemsValueValidator = new MaterialAuxPtyItemsValueValidator();
			materialAuxPtyItemsValueValidator.AlwaysValidate = true;
			materialAuxPtyItemsValueValidator.EntityKey = "FEntity";
			materialAuxPtyItemsValueValidator.MaterialName = "MaterialID";
			materialAuxPtyItemsValueValidator.AuxPtyName = "AuxPropId";
			e.Validators.Add(materialAuxPtyItemsValueValidator);
		}
	}

	[Description("门店收货单反审核操作服务插件——UnAudit")]
	public class UnAudit : AbstractOperationServicePlugIn
	{
		/// <summary>
		/// Collects every InStockEntry id of all selected bills into one comma list; for example,
		/// ids 5 and 7 give "5,7" once the trailing comma is cut. If any of them is linked to a
		/// return bill, the whole unaudit is cancelled with a single failure message. With no
		/// entries, nothing is checked.
		/// </summary>
		public override void BeforeExecuteOperationTransaction(BeforeExecuteOperationTransaction e)
		{
			base.BeforeExecuteOperationTransaction(e);
			Collection<ExtendedDataEntity> collection = e.SelectedRows as Collection<ExtendedDataEntity>;
			string entryIds = string.Empty;
			StringBuilder entryIdBuilder = new StringBuilder();
			OperateResult operateResult = new OperateResult();
			for (int i = 0; i < collection.Count; i++)
			{
				foreach (DynamicObject entryRow in (collection[i].DataEntity["InStockEntry"] as DynamicObjectCollection))
				{
					entryIdBuilder.AppendFormat("{0},", entryRow["Id"].ToString());
				}
			}
			if (entryIdBuilder.Length > 0)
			{
				entryIds = entryIdBuilder.ToString().Substring(0, entryIdBuilder.Length - 1);
				if (this.IsExistReturnBill(entryIds))
				{
					e.Cancel = true;
					operateResult.Name = "反审核校验不通过";
					operateResult.Message = "门店收货单关联的配送出库单已下推配送退货单，不允许执行该操作！";
					operateResult.SuccessStatus = false;
					operateResult.PKValue = "Appdenix";
					operateResult.MessageType = MessageType.Normal;
					base.OperationResult.OperateResult.Add(operateResult);
				}
			}
		}

		private bool IsExistReturnBill(string strEntryId)
		{
			string sql = "";
			if (strEntryId.Length <= 0)
			{
				return false;
			}
			// Joins the receipt link table to the return bill link table on the shared source
			// entry id, with both limited to outbound-entry sources. TOP 1 stops at the first hit.
			sql = "SELECT TOP 1 1 AS FISEXIST FROM T_SCMS_ALLOTRECEIPTENTRY_LK TAELK ";
			sql += "INNER JOIN T_SAL_RETURNSTOCKENTRY_LK TRELK ON TAELK.FSID = TRELK.FSID ";
			sql += "WHERE TAELK.FSTABLENAME = 'T_SAL_OUTSTOCKENTRY' AND TRELK.FSTABLENAME = 'T_SAL_OUTSTOCKENTRY'";
			sql += string.Format(" AND TAELK.FENTRYID IN({0});", strEntryId);
			// Only a scalar of 1 counts as an existing return bill; any other value gives false.
			if (DBUtils.ExecuteScalar<int>(base.Context, sql, 3, new SqlParam[0]).ToString() == "1")
			{
				return true;
			}
			return false;
		}
	}
}
