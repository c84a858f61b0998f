/*
 * Registers a validator on the bill header that rejects a print-font record when its use
 * organization already has another audited, enabled print-font record. The operation plugin only
 * attaches the validator. The validator then runs one query per entity and adds one fatal error
 * for each conflicting row it finds.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Core;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.DynamicForm.PlugIn;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
	/// <summary>
	/// 出品单字体保存反禁用
	/// </summary>
	[Description("出品单字体保存/反禁用插件")]
	public class DE_PrintFontConfig : AbstractOperationServicePlugIn
	{
		/// <summary>
		/// AlwaysValidate makes the check run on every operation this plugin is bound to, and
		/// EntityKey "FBillHead" makes it run once per bill rather than once per entry row.
		/// </summary>
		public override void OnAddValidators(AddValidatorsEventArgs e)
		{
			PrintFontValidator fontValidator = new PrintFontValidator();
			fontValidator.AlwaysValidate = true;
			fontValidator.EntityKey = "FBillHead";
			e.Validators.Add(fontValidator);
			base.OnAddValidators(e);
		}
	}

	/// <summary>
	/// 出品单字体保存反禁用
	/// </summary>
	internal class PrintFontValidator : AbstractValidator
	{
		public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
		{
			if (dataEntities == null || dataEntities.Length == 0)
			{
				return;
			}
			List<string> listBillId = new List<string>();
			// The first entity in a batch conflicts only with enabled ('A') records.
			string strStatus = "A.FFORBIDSTATUS = 'A'";
			foreach (ExtendedDataEntity dataEntity in dataEntities)
			{
				string billId = dataEntity["Id"].ToString();
				if (listBillId.Count > 0)
				{
					// Later entities also conflict with forbidden ('B') records whose FID was
					// processed earlier in the same batch. Example: two forbidden records for one
					// organization are re-enabled together; the second one fails because the first
					// is in listBillId.
					strStatus = string.Format("(A.FFORBIDSTATUS = 'A' OR (A.FFORBIDSTATUS = 'B' AND A.FID IN ({0})))", string.Join(",", listBillId));
				}
				// FDOCUMENTSTATUS 'C' limits matches to audited records. The FID exclusion keeps
				// the record from matching itself.
				string strSql = string.Format(@"SELECT A.FNUMBER, B.FNAME, ORGL.FNAME ORGNAME FROM POS_PrintSize A
INNER JOIN POS_PRINTSIZE_L B ON A.FID = B.FID AND B.FLOCALEID = {0}
INNER JOIN dbo.T_ORG_ORGANIZATIONS_L ORGL ON A.FUSEORGID = ORGL.FORGID AND ORGL.FLOCALEID = {0} 
WHERE A.FDOCUMENTSTATUS='C' AND {1} AND A.FUSEORGID = {2} AND A.FID <> {3}", Context.UserLocale.LCID, strStatus, dataEntity["UseOrgId_Id"], billId);
				DynamicObjectCollection listOrganFontInfo = DBUtils.ExecuteDynamicObject(Context, strSql);
				if (listOrganFontInfo.Count > 0)
				{
					foreach (DynamicObject organFontInfo in listOrganFontInfo)
					{
						string strMsg = string.Format("组织【{0}】已经存在出品单字体【{1}】【{2}】", organFontInfo["ORGNAME"], organFontInfo["FNUMBER"], organFontInfo["FNAME"]);
						ValidationErrorInfo error = new ValidationErrorInfo(dataEntity.BillNo.ToString(), billId, dataEntity.DataEntityIndex, dataEntity.RowIndex, billId, strMsg, "违反唯一性", ErrorLevel.FatalError);
						validateContext.AddError(dataEntity.DataEntity, error);
					}
				}
				listBillId.Add(billId);
			}
		}
	}
}
