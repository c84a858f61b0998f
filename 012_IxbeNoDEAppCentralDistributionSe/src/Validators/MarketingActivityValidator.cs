/*
 * Checks every activity detail row of each bill: a row whose activity type is 1 must have at least
 * one food detail row. For each row it looks up the caption of the type value in form enum
 * metadata, only for the error text, and adds one error per offending row against the bill header.
 */
using System;
using System.Linq;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.Validators
{
    /// <summary>
    /// 营销活动验证器
    /// </summary>
    public class MarketingActivityValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Kingdee.BOS.Context ctx)
        {
            // A null or empty batch adds no errors.
            if (dataEntities == null || dataEntities.Length == 0)
            {
                return;
            }
            foreach (var item in dataEntities)
            {
                var fEntity = item["FEntity"] as DynamicObjectCollection;
                foreach (DynamicObject row in fEntity)
                {
                    var fActiveType = Convert.ToInt32(row["FActiveType"]);
                    // The enum FID is a fixed value; the caption query runs once per detail row,
                    // not once per bill.
                    var fId = "8c3c62aa-4e5b-4871-a3c8-6501e210b1da";
                    var fActiveTypeName =string.Empty;
                    var sql = string.Format("select a.FCAPTION from T_META_FORMENUMITEM_L a inner join T_META_FORMENUMITEM b on a.FENUMID=b.FENUMID where b.FID='{0}' and b.FVALUE='{1}'", fId, fActiveType);
                    var typeResults = DBUtils.ExecuteDynamicObject(base.Context, sql);
                    // If no caption is found, the message shows empty brackets.
                    if (typeResults.Count > 0)
                    {
                        fActiveTypeName = typeResults[0]["FCAPTION"].ToString();
                    }

                    var fMightyData = row["FMAFoodDetail"] as DynamicObjectCollection;
                    // Only type 1 is checked; rows of other types may have no food detail.
                    if (fActiveType==1 && fMightyData.Count == 0)
                    {
                        var content = string.Format("活动明细第{0}行的活动类型为【{1}】，食品明细不能为空！请检查！", row["seq"], fActiveTypeName);
                        // Row index 0 ties the error to the header; the row's seq value in the
                        // text tells the user which detail row failed.
                        validateContext.AddError(item.DataEntity,
                            new ValidationErrorInfo("",
                             item.DataEntity["Id"].ToString(), item.DataEntityIndex, 0,
                             "001",
                             content,
                             "保存时检验",
                             ErrorLevel.Error));
                    }
                }
            }
           
        }
    }
}
