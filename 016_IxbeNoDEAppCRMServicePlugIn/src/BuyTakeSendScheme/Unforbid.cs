/*
 * Before food buy-send schemes are un-forbidden, registers a nested validator on the bill head. It
 * rejects a scheme whose applicable organizations would overlap in date range with an audited, not
 * forbidden, flagged scheme. The validator acts only on entities flagged FCbYunDT that have
 * document status 'C'. Unlike the namespace-level validator of the same name, it makes no start,
 * end or today date checks, and it reads the comparison list with no FID filter.
 * OnPreparePropertys loads the fields the validator reads.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.App.CRM.ServicePlugIn.BuyTakeSendScheme
{
    /// <summary>
    /// 食品买送方案反禁用服务插件
    /// </summary>
    [Description("食品买送方案反禁用服务插件"), HotUpdate]
    public class Unforbid : AbstractOperationServicePlugIn
    {
        public override void OnPreparePropertys(PreparePropertysEventArgs e)
        {
            e.FieldKeys.Add("FNumber");
            e.FieldKeys.Add("FCbYunDT");
            e.FieldKeys.Add("FStartDate");
            e.FieldKeys.Add("FEndDate");
            e.FieldKeys.Add("FDocumentStatus");
        }
        /// <summary>
        /// 添加校验器
        /// </summary>
        /// <param name="e"></param>
        public override void OnAddValidators(AddValidatorsEventArgs e)
        {
            base.OnAddValidators(e);
            AbstractValidator validator;
            // Inside Unforbid this name resolves to the nested class below, not the
            // namespace-level FoodSchemeValidator, because C# finds nested types first.
            validator = new FoodSchemeValidator();
            // Checks run once per bill head entity.
            validator.EntityKey = "FBillHead";
            e.Validators.Add(validator);
        }

        #region 校验

        internal class FoodSchemeValidator : AbstractValidator
        {
            public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
            {
                // These locals carry over between loop iterations, but each is reset before use
                // for every entity that qualifies.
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
                    // Reads every organization with its name once per entity; used only to put an
                    // organization name in the overlap message.
                    DynamicObjectCollection dt = DBUtils.ExecuteDynamicObject(this.Context, orgSql);
                    #endregion
                    #region 如果存在克云档案
                    // Entities that are not flagged or not in status 'C' pass without any error.
                    if (Convert.ToBoolean(dataEntity["FCbYunDT"])&&dataEntity["DocumentStatus"].ToString()== "C")
                    {
                        Fid = Convert.ToInt64(dataEntity["Id"]);
                        FNumber = dataEntity["Number"].ToString();
                            //校验
                            FStartDate = Convert.ToDateTime(dataEntity["FStartDate"]);
                            FEndDate = Convert.ToDateTime(dataEntity["FEndDate"]);
                            //取当前方案的适用组织
                            string sql = string.Format(@"select t.FCBYUNDT,t.FDOCUMENTSTATUS,t.FFORBIDSTATUS, a.FAPPLYORGID,t.FSTARTDATE,t.FENDDATE from T_CRM_BuySendScheme t
right join T_CRM_SpmsApplyOrgEntity a on a.FID= t.FID
 where t.FID={0}  and  t.FCBYUNDT='1'", Fid);
                            // These rows give the organizations this scheme applies to; each one
                            // is tested against the list below.
                            DynamicObjectCollection timespantime = DBUtils.ExecuteDynamicObject(this.Context, sql);

                            #region 查询主表数据

                            String ssql = @"select t.FNUMBER,t.FCBYUNDT,t.FDOCUMENTSTATUS,t.FFORBIDSTATUS, a.FAPPLYORGID,t.FSTARTDATE,t.FENDDATE from T_CRM_BuySendScheme t
right join T_CRM_SpmsApplyOrgEntity a on a.FID= t.FID 
where   t.FCBYUNDT='1' 
and t.FDOCUMENTSTATUS='C' and t.FFORBIDSTATUS='A'";
                            // Takes no parameters: every audited, not forbidden, flagged scheme
                            // row is read, whatever its FID.
                            DynamicObjectCollection auditedSchemeRows = DBUtils.ExecuteDynamicObject(base.Context, ssql);
                            #endregion

                            #region 当前适用组织的时间范围不可以交叉

                        for (int i = 0; i < timespantime.Count; i++)
                        {
                            string idStr = timespantime[i]["FAPPLYORGID"].ToString();
                            // Uses the same inclusive overlap test as the namespace-level
                            // validator. A row for 5–20 March against a scheme running 1–10 March
                            // clashes because it contains the end date, while a row for 11–20
                            // March does not.
                            var ResultData = auditedSchemeRows.Where(m => m["FAPPLYORGID"].ToString() == idStr && ((Convert.ToDateTime(m["FSTARTDATE"]) <= FStartDate && Convert.ToDateTime(m["FENDDATE"]) >= FStartDate) || (Convert.ToDateTime(m["FSTARTDATE"]) <= FEndDate && Convert.ToDateTime(m["FENDDATE"]) >= FEndDate) || ((Convert.ToDateTime(m["FSTARTDATE"]) >= FStartDate && Convert.ToDateTime(m["FENDDATE"]) <= FEndDate)))).ToList();
                            if (ResultData.Count > 0)
                                {
                                    // Reports only the first clashing scheme for this
                                    // organization.
                                    string FNUMBER = ResultData[0]["FNUMBER"].ToString();//方案编码
                                    DynamicObjectCollection OrdINfo = dt;
                                    var orgNames = (from r in OrdINfo where r["FORGID"].ToString() == idStr select r["FNAME"].ToString()).ToList();
                                    // Uses the first organization name matching the id.
                                    string orgNameDesc = orgNames[0];
                                    fieldKeys = "校验：" + FNumber;
                                    msgInfo = string.Format("方案编码:{0}与{1}中的适用组织({2})存在重叠的时间范围!", FNumber, FNUMBER, orgNameDesc);
                                    var errorInfo = new ValidationErrorInfo("", FNumber, dataEntity.DataEntityIndex, dataEntity.RowIndex, FNumber, msgInfo, fieldKeys, ErrorLevel.Error);
                                    // Each clashing organization adds its own error against the
                                    // same entity.
                                    validateContext.AddError(dataEntity.DataEntity, errorInfo);
                                }
                            }
                            #endregion
                        }
                    #endregion
                }
            }
        }
        #endregion
    }
}
