/*
 * Enforces that a takeaway platform settlement record does not duplicate an existing one in the
 * same use organization. The operation plug-in registers one validator on the bill header. For
 * each entity in the batch, the validator queries audited records in that organization that match
 * the bill's stored number, settlement type and localized name. Each matching record becomes a
 * separate error against the entity. Records with forbid status 'A' always count. From the second
 * entity on, records with status 'B' also count if they belong to entities checked earlier in the
 * same batch.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 外卖平台结算方式反禁用插件
    /// </summary>
    [Description("外卖平台结算方式反禁用插件")]
    public class DE_TakeawayPlatSettlePlugin : AbstractOperationServicePlugIn
    {
        /// <summary>
        /// Adds one uniqueness validator, bound to the bill header entity, to the operation's
        /// validator collection.
        /// </summary>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            TakeawayValidator validator = new TakeawayValidator();
            validator.AlwaysValidate = true;
            validator.EntityKey = "FBillHead";
            //将校验器加入集合
            e.Validators.Add(validator);
            base.OnAddValidators(e);
        }
    }

    #region 校验器
    class TakeawayValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            // A null or empty batch adds no errors.
            if (dataEntities == null || dataEntities.Length == 0)
            {
                return;
            }
            // Holds the ids of entities already checked in this loop; they widen the status filter
            // for the entities that follow.
            List<string> filterId = new List<string>();
            string sqlFilter = "T.FFORBIDSTATUS = 'A'";
            foreach (var item in dataEntities)
            {
                string billId = item["Id"].ToString();
                if (filterId.Count > 0)
                {
                    // Example: for a batch with ids 101, 102 and 103, the first query accepts only
                    // status 'A'. The second also accepts status 'B' rows with FID in (101), and
                    // the third accepts them with FID in (101,102).
                    sqlFilter = string.Format(@"(T.FFORBIDSTATUS = 'A' OR (T.FFORBIDSTATUS = 'B' AND T.FID IN ({0})))", string.Join(",", filterId));
                }
                //1、单据编码相同
                //2、结算方式相同
                //3、不同单据中名称相同
                //4、单据状态C 审核 且 该单据反禁用   且单据未验证的 这么一堆条件都满足且是该单当前组织下 则弹窗 已存在重复结算方式
                string sql = string.Format(@"SELECT T.FNUMBER , STL.FNAME STNAME , L.FNAME , ORGL.FNAME ORGNAME FROM T_TALNOVEL_TAKEAWAYSETTLE T
INNER JOIN T_TALNOVEL_TAKEAWAYSETTLE_L L ON T.FID = L.FID AND L.FLOCALEID = {0}
INNER JOIN T_ORG_ORGANIZATIONS_L ORGL ON T.FUSEORGID = ORGL.FORGID AND ORGL.FLOCALEID = {0}
INNER JOIN T_BD_SETTLETYPE_L STL ON T.FSETTLETYPE = STL.FID AND STL.FLOCALEID = {0}
WHERE EXISTS (
SELECT * FROM T_TALNOVEL_TAKEAWAYSETTLE A
INNER JOIN T_TALNOVEL_TAKEAWAYSETTLE_L AL ON A.FID = AL.FID AND AL.FLOCALEID = {0}
WHERE A.FNUMBER = T.FNUMBER AND A.FSETTLETYPE = T.FSETTLETYPE AND L.FNAME = AL.FNAME AND A.FID = {3})
AND T.FDOCUMENTSTATUS = 'C' AND {1} AND T.FUSEORGID = {2} AND T.FID <> {3}", Context.UserLocale.LCID, sqlFilter, item["UseOrgId_Id"], billId);
                // Matches audited (status C) records of the same use organization, other than this
                // bill, whose number, settlement type and name in the user's locale equal those
                // saved in the database for this bill.
                var resultObj = DBUtils.ExecuteDynamicObject(Context, sql);
                if (resultObj.Count > 0)
                {
                    // Each returned row is one conflicting record and produces its own error
                    // against the current entity.
                    foreach (var result in resultObj)
                    {
                        string msgItem = $"组织【{result["ORGNAME"]}】已经存在外卖平台结算方式【{result["FNUMBER"]}】【{result["FNAME"]}】【{result["STNAME"]}】";
                        ValidationErrorInfo errorInfo = new ValidationErrorInfo(item.BillNo.ToString(), billId, item.DataEntityIndex, item.RowIndex, billId, msgItem, "违反唯一性", ErrorLevel.Error);
                        validateContext.AddError(item.DataEntity, errorInfo);
                    }
                }
                // Added only after this entity's query, so an entity's own id never appears in its
                // own filter.
                filterId.Add(billId);
            }
            return;
        }
    }
    #endregion
}
