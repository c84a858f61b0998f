/*
 * Checks buy-send schemes flagged FCbYunDT. The end date may not precede the start date or today.
 * No applicable organization of the scheme may share an overlapping date range with another
 * audited ('C'), not forbidden ('A'), flagged scheme. For each entity it loads all organization
 * names, reads the scheme's own organization rows and every other qualifying scheme row, and
 * compares the dates in memory. The checks are independent, so one entity can collect several
 * errors.
 */
using System;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.BuyTakeSendScheme
{
    internal class FoodSchemeValidator : AbstractValidator
    {
        #region 校验
        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            long Fid = 0;
            string FNumber = "";
            string fieldKeys = "";
            string msgInfo = "";
            DateTime FStartDate, FEndDate;
            foreach (ExtendedDataEntity dataEntity in dataEntities)
            {
                #region 查询当前部门
                string orgSql = @"select t.FORGID,a.FNAME  from T_ORG_ORGANIZATIONS t
left join T_ORG_ORGANIZATIONS_L a on t.FORGID=a.FORGID";
                // Runs once per entity and reads every organization; its rows only supply names
                // for the overlap message.
                DynamicObjectCollection dt = DBUtils.ExecuteDynamicObject(this.Context, orgSql);
                #endregion
                #region 如果存在克云档案
                // Entities without the flag skip every check and get no errors.
                if (Convert.ToBoolean(dataEntity["FCbYunDT"]))
                {
                    Fid = Convert.ToInt64(dataEntity["Id"]);
                    FNumber = dataEntity["Number"].ToString();
                    //校验
                    FStartDate = Convert.ToDateTime(dataEntity["FStartDate"]);
                    FEndDate = Convert.ToDateTime(dataEntity["FEndDate"]);
                    // Compares dates only: a scheme ending today passes, and one that ended
                    // yesterday fails the second check.
                    DateTime today = DateTime.Now.Date;
                    if (FEndDate < FStartDate)
                    {
                        fieldKeys = "校验：" + FNumber;
                        msgInfo = string.Format("方案编码:{0}结束日期不能小于开始日期!", FNumber);
                        var errorInfo = new ValidationErrorInfo("", FNumber, dataEntity.DataEntityIndex, dataEntity.RowIndex, FNumber, msgInfo, fieldKeys, ErrorLevel.Error);
                        validateContext.AddError(dataEntity.DataEntity, errorInfo);
                    }
                    if (FEndDate < today)
                    {
                        fieldKeys = "校验：" + FNumber;
                        msgInfo = string.Format("方案编码:{0}结束日期不能小于当前日期!", FNumber);
                        var errorInfo = new ValidationErrorInfo("", FNumber, dataEntity.DataEntityIndex, dataEntity.RowIndex, FNumber, msgInfo, fieldKeys, ErrorLevel.Error);
                        validateContext.AddError(dataEntity.DataEntity, errorInfo);
                    }
                    //取当前方案的适用组织
                    string sql = string.Format(@"select t.FCBYUNDT,t.FDOCUMENTSTATUS,t.FFORBIDSTATUS, a.FAPPLYORGID,t.FSTARTDATE,t.FENDDATE from T_CRM_BuySendScheme t
right join T_CRM_SpmsApplyOrgEntity a on a.FID= t.FID
 where t.FID={0}  and  t.FCBYUNDT='1'", Fid);
                    // Gives one row per applicable organization of this scheme; these are the
                    // organizations tested below.
                    DynamicObjectCollection timespantime = DBUtils.ExecuteDynamicObject(this.Context, sql);

                    #region 查询主表数据

                    String ssql = @"select t.FNUMBER,t.FCBYUNDT,t.FDOCUMENTSTATUS,t.FFORBIDSTATUS, a.FAPPLYORGID,t.FSTARTDATE,t.FENDDATE from T_CRM_BuySendScheme t
right join T_CRM_SpmsApplyOrgEntity a on a.FID= t.FID 
where   t.FCBYUNDT='1' 
and t.FDOCUMENTSTATUS='C' and t.FFORBIDSTATUS='A' and t.FID<>@FID";
                    // The @FID parameter leaves the scheme itself out of the list, so its own rows
                    // are never reported as a clash with itself.
                    DynamicObjectCollection auditedSchemeRows = DBUtils.ExecuteDynamicObject(base.Context, ssql, null, null, System.Data.CommandType.Text, new SqlParam("@FID", KDDbType.Int64, Fid));
                    #endregion

                    #region 当前适用组织的时间范围不可以交叉

                    for (int i = 0; i < timespantime.Count; i++)
                    {
                        string idStr = timespantime[i]["FAPPLYORGID"].ToString();
                        // A row clashes when its range contains the start date, contains the end
                        // date, or lies inside the current range, with inclusive ends. For a
                        // scheme running 1–10 March, a row for 10–15 March matches because it
                        // contains 10 March, and a row for 11–20 March does not match.
                        var ResultData = auditedSchemeRows.Where(m => m["FAPPLYORGID"].ToString() == idStr && ((Convert.ToDateTime(m["FSTARTDATE"]) <= FStartDate && Convert.ToDateTime(m["FENDDATE"]) >= FStartDate) || (Convert.ToDateTime(m["FSTARTDATE"]) <= FEndDate && Convert.ToDateTime(m["FENDDATE"]) >= FEndDate) || ((Convert.ToDateTime(m["FSTARTDATE"]) >= FStartDate && Convert.ToDateTime(m["FENDDATE"]) <= FEndDate)))).ToList();
                        if (ResultData.Count > 0)
                        {
                            // Only the first clashing scheme is named, with one error for each
                            // clashing organization.
                            string FNUMBER = ResultData[0]["FNUMBER"].ToString();//方案编码
                            DynamicObjectCollection OrdINfo = dt;
                            var orgNames = (from r in OrdINfo where r["FORGID"].ToString() == idStr select r["FNAME"].ToString()).ToList();
                            // Takes the first name found for this organization id in the query run
                            // at the top of the loop.
                            string orgNameDesc = orgNames[0];
                            fieldKeys = "校验：" + FNumber;
                            msgInfo = string.Format("方案编码:{0}与{1}中的适用组织({2})存在重叠的时间范围!", FNumber, FNUMBER, orgNameDesc);
                            var errorInfo = new ValidationErrorInfo("", FNumber, dataEntity.DataEntityIndex, dataEntity.RowIndex, FNumber, msgInfo, fieldKeys, ErrorLevel.Error);
                            validateContext.AddError(dataEntity.DataEntity, errorInfo);
                        }
                    }
                    #endregion
                }
                #endregion
            }
        }
        #endregion
    }
}
