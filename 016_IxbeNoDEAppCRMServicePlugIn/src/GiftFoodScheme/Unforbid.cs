/*
 * Un-forbid operation plug-in for gift food schemes. Before a scheme is re-enabled, its nested
 * validator looks for a date-range clash on any applicable organization. It first loads the fields
 * the validator reads, then registers the validator on the bill header. The overlap rule and the
 * error text match the submit check, but only schemes with FCbYunDT set and document status "C"
 * are checked. No date-order or past-date test is made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.Resource;
using System.ComponentModel;
using Kingdee.BOS.Core.Validation;
using IxbeNo.DE.Core;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.GiftFoodScheme
{
    [Description("整单送食品反禁用服务插件")]
    [HotUpdate]
    public class Unforbid : AbstractOperationServicePlugIn
    {  
        /// <summary>
        /// These keys make the platform load these fields into the entities passed to the
        /// validator, which reads FCbYunDT, the dates, the number and the document status.
        /// </summary>
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            e.FieldKeys.Add("FNumber");
            e.FieldKeys.Add("FCbYunDT");
            e.FieldKeys.Add("FStartDate");
            e.FieldKeys.Add("FEndDate");
            e.FieldKeys.Add("FDocumentStatus");
        }
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            base.OnAddValidators(e);

            FoodSchemeValidator foodSchemeValidator = new FoodSchemeValidator();
            // With the FBillHead key the validator receives one ExtendedDataEntity per bill
            // header, not per entry row.
            foodSchemeValidator.EntityKey = "FBillHead";
            e.Validators.Add(foodSchemeValidator);
        }
        /// <summary>
        /// 反禁用校验(整单赠送食品方案)
        /// </summary>
        class FoodSchemeValidator : AbstractValidator
        {
            /// <summary>
            /// For each qualifying scheme, each stored applicable organization is compared against
            /// the other schemes' organization rows, and a clash adds one error.
            /// </summary>
            public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
            {
                long id = 0;
                string number = "";
                string txt_Id = "";
                string txt = "";
                DateTime startDate, endDate;

                foreach (var dataEntity in dataEntities)
                {
                    // This organization id/name list is reloaded for every entity and is used only
                    // to name the organization in the message.
                    string sqlOrg = @"select t.FORGID,a.FNAME  from T_ORG_ORGANIZATIONS t
left join T_ORG_ORGANIZATIONS_L a on t.FORGID=a.FORGID";
                    DynamicObjectCollection orgNameRows = DBUtils.ExecuteDynamicObject(this.Context, sqlOrg);
                    // Both conditions must hold. A scheme whose flag is off, or whose status is
                    // anything other than "C", is skipped with no error.
                    if (Convert.ToBoolean(dataEntity["FCbYunDT"])&& 
                        dataEntity["DocumentStatus"].ToString() == "C")
                    {
                        id = Convert.ToInt64(dataEntity["Id"]);
                        number = dataEntity["Number"].ToString();
                        startDate = Convert.ToDateTime(dataEntity["FStartDate"]);
                        endDate = Convert.ToDateTime(dataEntity["FEndDate"]);

                        //"云电通"在数据库里存储的英文是"CbYunDT"
                        string sqlApply = $@"select t.FCBYUNDT,t.FDOCUMENTSTATUS,t.FFORBIDSTATUS, a.FAPPLYORGID,t.FSTARTDATE,t.FENDDATE from T_CRM_GiftFoodScheme t
right join T_CRM_ZdsspApplyOrgEntity a on a.FID= t.FID
 where t.FID={id}  and  t.FCBYUNDT='1'";
                        // The organizations come from the scheme's saved rows joined on FID.
                        DynamicObjectCollection dync = DBUtils.ExecuteDynamicObject(this.Context, sqlApply);

                        string sqlAboutOrgIds = @"select t.FNUMBER,t.FCBYUNDT,t.FDOCUMENTSTATUS,t.FFORBIDSTATUS, a.FAPPLYORGID,t.FSTARTDATE,t.FENDDATE from T_CRM_GiftFoodScheme t
right join T_CRM_ZdsspApplyOrgEntity a on a.FID= t.FID 
where   t.FCBYUNDT='1' 
and t.FDOCUMENTSTATUS='C' and t.FFORBIDSTATUS='A'";
                        // Loads every row with FCBYUNDT '1', FDOCUMENTSTATUS 'C' and FFORBIDSTATUS
                        // 'A', and no parameter is passed.
                        DynamicObjectCollection auditedSchemeRows = DBUtils.ExecuteDynamicObject(this.Context, sqlAboutOrgIds);

                        for (int i = 0; i < dync.Count; i++)
                        {
                            //获取数据库中存储的组织id
                            string idStr = dync[i]["FAPPLYORGID"].ToString();
                            // Inclusive overlap test: the other range holds the start, holds the
                            // end, or lies within startDate to endDate. Example with this scheme
                            // running day 10 to 20: day 20 to 25 matches on the shared day, and
                            // day 1 to 9 does not.
                            List<DynamicObject> overlappingSchemes = auditedSchemeRows.Where(m => ((m["FAPPLYORGID"].ToString() == idStr) && (
                            ((Convert.ToDateTime(m["FSTARTDATE"]) <= startDate) && (Convert.ToDateTime(m["FENDDATE"]) >= startDate)) ||
                            ((Convert.ToDateTime(m["FSTARTDATE"]) <= endDate) && (Convert.ToDateTime(m["FENDDATE"]) >= endDate)) ||
                            ((Convert.ToDateTime(m["FSTARTDATE"]) >= startDate) && (Convert.ToDateTime(m["FENDDATE"]) <= endDate))))).ToList();

                            if (overlappingSchemes.Count > 0)
                            {
                                // Only the first match is named, so each organization yields at
                                // most one error.
                                string overlapSchemeNumber = overlappingSchemes[0]["FNUMBER"].ToString();
                                List<string> forgnamelist = orgNameRows.Where(m => m["FORGID"].ToString() == idStr).Select(r => r["FNAME"].ToString()).ToList();
                                string forgname = forgnamelist[0];
                                txt_Id = "校验：" + number;
                                txt = string.Format("方案编码:{0}与{1}中的适用组织({2})存在重叠的时间范围!", number, overlapSchemeNumber, forgname);

                                ValidationErrorInfo info =
                                new ValidationErrorInfo(
                                    "",
                                    number,
                                    dataEntity.DataEntityIndex,
                                    dataEntity.RowIndex,
                                    number,
                                    txt,
                                    txt_Id,
                                    ErrorLevel.Error);
                                validateContext.AddError(dataEntity.DataEntity, info);
                            }
                        }
                    }
                }
            }
        }
    }
}
