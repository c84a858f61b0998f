/*
 * Keeps only one effective common-constant default per constant type. First, if two records in the
 * batch share a constant type, it throws with the localised captions of those types, and the whole
 * batch fails. Otherwise, each record that is audited or not forbidden is checked against the
 * database for another record of the same type that is audited and not forbidden, and a validation
 * error is added to that row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.App.Data;
using System.Data;
using IxbeNo.DE.Common;

namespace IxbeNo.DE.App.Dining.ServicePlugIn.Validators
{
    /// <summary>
    /// 常用常量设置-状态为生效时的 常用默认项设置唯一性
    /// </summary>
    public class CommonConstAuditValidator : AbstractValidator
    {
        public override string EntityKey => "FBillHead";

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            //同类型常用常量 界面保存的数据，验证同类型的是否已经勾选为默认
            List<long> ids = dataEntities.Select(p => Convert.ToInt64(p["Id"])).ToList();
            // The caption comes from the enum item's text in the log locale. EXISTS finds another
            // Id in this batch with the same FCONSTTYPE, so records 1 and 2 both of type X yield
            // X's caption once, because of DISTINCT.
            string strSaveSql = $@"/*dialect*/SELECT DISTINCT TMEL.FCAPTION
FROM T_TALNOVEL_CommonConst TK
INNER JOIN T_META_FORMENUMITEM TME ON TME.FVALUE = TK.FCONSTTYPE AND TME.FID = 'f9920a44-7606-43a2-b958-938a80fc67f5' 
LEFT JOIN T_META_FORMENUMITEM_L TMEL ON TMEL.FENUMID = TME.FENUMID AND TMEL.FLOCALEID = {ctx.LogLocale.LCID}
WHERE TK.FID IN ({string.Join(",", ids)})
AND EXISTS (SELECT 1 FROM T_TALNOVEL_CommonConst WHERE FID <> TK.FID AND FCONSTTYPE = TK.FCONSTTYPE AND FID IN ({string.Join(",", ids)}))";
            var hasDefaults = DBUtils.ExecuteDynamicObject(ctx, strSaveSql);
            if (hasDefaults.Count > 0)
            {
                List<string> captions = hasDefaults.Select(p => p.GetDynamicValue<string>("FCAPTION", null)).ToList();
                string strMsg = string.Format("常量类型为【{0}】的常用默认项有多单操作，单个类型只允许一张单生效，请确认！", string.Join("】,【", captions));
                // Throws instead of adding row errors, so a clash within the batch fails every
                // record.
                throw new Exception(strMsg);
            }
            else
            {
                foreach (var item in dataEntities)
                {
                    // Only records that are audited, or not forbidden, are checked against stored
                    // data.
                    if (item["DocumentStatus"].ToString() == "C" || item["ForbidStatus"].ToString() == "A") //生效的单
                    {
                        long currentId = Convert.ToInt64(item["Id"]);
                        // The existing record is searched across the whole table, not just the
                        // batch, and must be both audited and not forbidden.
                        string strSql = $@"/*dialect*/SELECT TMEL.FCAPTION,TK.FNUMBER
FROM T_TALNOVEL_CommonConst TK
INNER JOIN T_META_FORMENUMITEM TME ON TME.FVALUE = TK.FCONSTTYPE AND TME.FID = 'f9920a44-7606-43a2-b958-938a80fc67f5' 
LEFT JOIN T_META_FORMENUMITEM_L TMEL ON TMEL.FENUMID = TME.FENUMID AND TMEL.FLOCALEID = {ctx.LogLocale.LCID}
WHERE TK.FID = {currentId}
AND EXISTS (SELECT 1 FROM T_TALNOVEL_CommonConst WHERE FID <> TK.FID AND FCONSTTYPE = TK.FCONSTTYPE AND FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A') ";
                        var dos = DBUtils.ExecuteDynamicObject(ctx, strSql);
                        if (dos.Count != 0)
                        {
                            string errorMsg = string.Format("常量类型为【{0}】的常用默认项【{1}】已存在同类型有效默认项，单个类型只允许一张单生效，请确认！", Convert.ToString(dos[0]["FCAPTION"]), Convert.ToString(dos[0]["FNUMBER"]));
                            // The message shows the caption and number from the first returned
                            // row. The error is attached to the FCONSTTYPE field, and the entity's
                            // first property value is used as the key.
                            validateContext.AddError(item.DataEntity, new ValidationErrorInfo("FCONSTTYPE", Convert.ToString(item.DataEntity[0]), item.DataEntityIndex, 0, "Default", errorMsg, "生效的常量类型唯一性", ErrorLevel.Error));
                        }
                    }
                }
            }
        }
    }
}
