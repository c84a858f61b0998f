/*
 * Save check over FTreeEntity rows. Rows with MappingType "1" are head rows, and rows whose
 * PARENTROWID equals a head's ROWID are its sub rows. For each head that has a material, it
 * reports a head with no sub rows. It then compares each sub row's base unit with the head's and
 * reports every mismatch on the sub row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.MaterielMapping
{
    /// <summary>
    /// 保存时校验，要求子物料与母物料的单位必须一致
    /// </summary>
    class MaterielMappingSaveValidator : AbstractValidator
    {
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Kingdee.BOS.Context ctx)
        {
            if(dataEntities ==null || dataEntities.Length <=0){
                return;
            }
            List<ExtendedDataEntity> headRows = dataEntities.Where(p => Convert.ToString(p["MappingType"]).Equals("1", StringComparison.OrdinalIgnoreCase)).ToList();
            if (headRows != null && headRows.Count > 0)
            {
                List<ExtendedDataEntity> subRows;
                foreach (var headRow in headRows) {
                    if (headRow["MaterialId"] != null)
                    {
                        string strError;
                        string parentRowId = Convert.ToString(headRow["ROWID"]);
                        // All rows are scanned once per head, so the work grows with heads times
                        // rows. The ROWID match ignores case.
                        subRows = dataEntities.Where(p => Convert.ToString(p["PARENTROWID"]).Equals(parentRowId,StringComparison.OrdinalIgnoreCase)).ToList();
                        // A head without sub rows gets an error, but processing goes on. The unit
                        // lookup below still runs, and the empty loop adds nothing.
                        if (subRows == null || subRows.Count <= 0)
                        {
                            strError = string.Format("方案编码为“{0}”的物料关系映射表，第{1}行分录，未设置映射物料！",
                                    headRow.BillNo, Convert.ToString(headRow["seq"]));
                            ValidationErrorInfo validationErrorInfo = new ValidationErrorInfo("",
                                Convert.ToString(headRow["Id"]), headRow.DataEntityIndex,
                                headRow.RowIndex, "0", strError, "", ErrorLevel.Error);
                            validateContext.AddError(headRow, validationErrorInfo);
                        }
                        // The base unit is taken from the first MaterialBase entry of the material
                        // object. Example: head unit 10 and sub unit 12 raise an error on that sub
                        // row, while 10 and 10 pass.
                        var htId = Convert.ToInt32((((DynamicObjectCollection)
                            ((DynamicObject)(headRow)["MaterialId"])["MaterialBase"]))[0]["BaseUnitId_Id"]);
                        foreach (var sitem in subRows) {
                            // Sub rows with no material are skipped silently rather than reported.
                            if (sitem["MaterialId"] != null)
                            {
                                var stId = Convert.ToInt32(((((DynamicObjectCollection)
                            ((DynamicObject)(sitem)["MaterialId"])["MaterialBase"]))[0]["BaseUnitId_Id"]));
                                if (stId != htId)
                                {
                                    strError = string.Format("方案编码为“{0}”的物料关系映射表，第{1}行分录，基本单位与订货物料基本单位不一致。",
                              sitem.BillNo, Convert.ToString(sitem["seq"]));
                                    ValidationErrorInfo validationErrorInfo = new ValidationErrorInfo("",
                                        Convert.ToString(sitem["Id"]), sitem.DataEntityIndex,
                                        sitem.RowIndex, "1", strError, "", ErrorLevel.Error);
                                    validateContext.AddError(sitem, validationErrorInfo);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
