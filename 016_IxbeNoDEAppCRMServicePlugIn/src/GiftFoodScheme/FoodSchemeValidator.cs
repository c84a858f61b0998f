/*
 * Submit-time check for gift food schemes that have FCbYunDT set. For each such scheme it rejects
 * an end date before the start date or before today. It then reads the scheme's applicable
 * organizations from the database and compares them with the organization rows of other schemes
 * that have FCBYUNDT '1', FDOCUMENTSTATUS 'C' and FFORBIDSTATUS 'A'. Wherever both share an
 * organization and their date ranges overlap, it adds an error that names the organization.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.GiftFoodScheme
{
    /// <summary>
    /// 提交校验
    /// (整单赠送食品方案)
    /// </summary>
    class FoodSchemeValidator : AbstractValidator
    {
        /// <summary>
        /// The checks run independently, so one entity can collect several errors: date-order,
        /// past-end and one per overlapping organization.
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
                // This organization id/name list is reloaded on every pass of the loop. It is used
                // only to put an organization name into the overlap message; the left join can
                // give more than one name row per organization.
                string sqlOrg = @"select t.FORGID,a.FNAME  from T_ORG_ORGANIZATIONS t
left join T_ORG_ORGANIZATIONS_L a on t.FORGID=a.FORGID";
                DynamicObjectCollection orgNameRows = DBUtils.ExecuteDynamicObject(this.Context, sqlOrg);
                // Entities whose FCbYunDT is false get no checks at all and always pass.
                if (Convert.ToBoolean(dataEntity["FCbYunDT"]))
                {
                    id = Convert.ToInt64(dataEntity["Id"]);
                    number = dataEntity["Number"].ToString();
                    startDate = Convert.ToDateTime(dataEntity["FStartDate"]);
                    endDate = Convert.ToDateTime(dataEntity["FEndDate"]);
                    // Only the date part of now is kept, so an end date equal to today passes the
                    // next check.
                    var today = DateTime.Now.Date;
                    if (endDate < startDate)
                    {
                        txt_Id = "校验：" + number;
                        txt = string.Format("方案编码:{0}结束日期不能小于开始日期!", number);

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
                    // This runs even when the date-order error above was already added.
                    if (endDate < today)
                    {
                        txt_Id = "校验：" + number;
                        txt = string.Format("方案编码:{0}结束日期不能小于当前日期!", number);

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

                    //"云电通"在数据库里存储的英文是"CbYunDT"
                    string sqlApply = $@"select t.FCBYUNDT,t.FDOCUMENTSTATUS,t.FFORBIDSTATUS, a.FAPPLYORGID,t.FSTARTDATE,t.FENDDATE from T_CRM_GiftFoodScheme t
right join T_CRM_ZdsspApplyOrgEntity a on a.FID= t.FID
 where t.FID={id}  and  t.FCBYUNDT='1'";
                    // Reads the scheme's stored rows by its FID, one per applicable-organization
                    // entry row, so the organizations come from the saved bill and not from the
                    // in-memory entity.
                    DynamicObjectCollection dync = DBUtils.ExecuteDynamicObject(this.Context, sqlApply);

                    string sqlAboutOrgIds = @"select t.FNUMBER,t.FCBYUNDT,t.FDOCUMENTSTATUS,t.FFORBIDSTATUS, a.FAPPLYORGID,t.FSTARTDATE,t.FENDDATE from T_CRM_GiftFoodScheme t
right join T_CRM_ZdsspApplyOrgEntity a on a.FID= t.FID 
where   t.FCBYUNDT='1' 
and t.FDOCUMENTSTATUS='C' and t.FFORBIDSTATUS='A' and t.FID<>@FID";
                    // The @FID parameter leaves this scheme out, so it is never compared with its
                    // own saved rows.
                    DynamicObjectCollection auditedSchemeRows = DBUtils.ExecuteDynamicObject(this.Context, sqlAboutOrgIds, null, null, System.Data.CommandType.Text, new SqlParam("@FID", KDDbType.Int64, id));

                    for (int i = 0; i < dync.Count; i++)
                    {
                        //获取数据库中存储的组织id
                        string idStr = dync[i]["FAPPLYORGID"].ToString();
                        // Bounds are inclusive, and the three clauses mean the other range
                        // contains the start, contains the end, or lies inside the range. Example
                        // with this scheme running day 5 to 10: another scheme running day 1 to 5
                        // overlaps on its end day, day 6 to 8 lies inside, and day 1 to 4 does not
                        // match.
                        List<DynamicObject> overlappingSchemes = auditedSchemeRows.Where(m => ((m["FAPPLYORGID"].ToString() == idStr) && (
                        ((Convert.ToDateTime(m["FSTARTDATE"]) <= startDate) && (Convert.ToDateTime(m["FENDDATE"]) >= startDate)) ||
                        ((Convert.ToDateTime(m["FSTARTDATE"]) <= endDate) && (Convert.ToDateTime(m["FENDDATE"]) >= endDate)) ||
                        ((Convert.ToDateTime(m["FSTARTDATE"]) >= startDate) && (Convert.ToDateTime(m["FENDDATE"]) <= endDate))))).ToList();

                        if (overlappingSchemes.Count > 0)
                        {
                            // Only the first matching scheme is named, so each organization adds
                            // at most one error however many schemes overlap it.
                            string overlapSchemeNumber = overlappingSchemes[0]["FNUMBER"].ToString();
                            List<string> forgnamelist = orgNameRows.Where(m => m["FORGID"].ToString() == idStr).Select(r => r["FNAME"].ToString()).ToList();
                            // Takes the first name row found for the organization id.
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
