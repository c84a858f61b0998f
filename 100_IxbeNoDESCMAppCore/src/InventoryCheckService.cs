/*
 * Generates stock count documents from a list of count template ids and reports the outcome for
 * each template. ExecuteService deserializes the JSON argument and passes the ids to
 * GenerateStockCountInput. For each id, that method loads the template row with
 * GetInventoryCheckTemplate and asks CanGenerateStockCountInput whether a count may be generated;
 * only then does it call the stock count service for that id. Failure lines from every step
 * collect in one buffer, and the response is success, error or partial success depending on how
 * many ids went through.
 */
namespace IxbeNo.DE.SCM.App.Core
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    using Kingdee.BOS;
    using Kingdee.BOS.App.Data;
    using Kingdee.BOS.JSON;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.Util;

    using IxbeNo.DE.App.Core.Mobile;
    using IxbeNo.DE.Contracts;
    using IxbeNo.DE.SCM.App.Core.Common;
    using IxbeNo.DE.SCM.Contracts;

    public class InventoryCheckService
    {
        /// <summary>
        /// Any exception, including one from a null Ids list or malformed JSON, becomes an error
        /// response carrying the message and stack trace instead of being thrown to the caller.
        /// </summary>
        public JSONObject ExecuteService(string parameter, Context ctx)
        {
            JSONObject result = new JSONObject();
            try
            {
                InventoryCheckArg arg = KDObjectConverter.DeserializeObject<InventoryCheckArg>(parameter);
                // An empty id list is answered with a success holding an empty array, without
                // touching the database or the count service.
                if (arg.Ids.Count <= 0)
                {
                    result = MobileCommonService.WrapSuccess(new JSONArray(), 0, string.Empty);
                }
                else
                {
                    result = this.GenerateStockCountInput(ctx, arg);
                }
            }
            catch (Exception ex)
            {
                result = MobileCommonService.WrapError(string.Format("{0},{1}", ex.Message, ex.StackTrace));
            }

            return result;
        }

        /// <summary>
        /// Each id is handled on its own: a rejected or failed id adds a line to message and the
        /// loop moves on. The result compares successes with arg.Ids.Count, which also counts zero,
        /// missing and repeated ids. For Ids [5, 0, 7] where 5 and 7 succeed, 2 differs from 3, so
        /// the response is a partial success listing 5 and 7 together with the zero-id message.
        /// </summary>
        private JSONObject GenerateStockCountInput(Context ctx, InventoryCheckArg arg)
        {
            IxbeNo.DE.SCM.Contracts.IStockCountService stockCountService = IxbeNo.DE.SCM.Contracts.ServiceFactory.GetService<IxbeNo.DE.SCM.Contracts.IStockCountService>(ctx);
            List<long> successIds = new List<long>();
            StringBuilder message = new StringBuilder();
            foreach (long id in arg.Ids)
            {
                if (id == 0) //盘点模板[FID]不允许为零
                {
                    message.AppendLine("盘点模板内码[Id]为必录项，不允许为空。");
                    continue;
                }
                DynamicObject template = GetInventoryCheckTemplate(ctx, id);
                if (template == null)
                {
                    message.AppendLine(string.Format("内码为{0}的盘点模板不存在。", id));
                    continue;
                }
                int templateType = Convert.ToInt32(template["FTempletType"]);
                string templateName = template["FName"].ToString();
                string backUpType = template["FBackUpType"].ToString();
                if (!this.CanGenerateStockCountInput(ctx, id, templateType, backUpType))
                {
                    message.AppendLine(string.Format("盘点模板【{0}】：已生成截止日期为{1}的盘点单，不可重复生成！", templateName, Convert.ToDateTime(template["FBackUpDate"].ToString()).ToShortDateString()));
                    continue;
                }
                // The service is called with a one-element array so that each returned ReturnValue
                // can be tied to a single template name in the message.
                List<long> sigleInventoryCheckId = new List<long>() { id };//单个盘点模板ID

                ResponseInfo returnInfo = stockCountService.GenerateStockCountInput(ctx, sigleInventoryCheckId.ToArray());
                if (returnInfo.Result)
                {
                    successIds.Add(id);
                }
                else
                {
                    message.AppendLine(string.Format("盘点模板【{0}】：生成盘点单失败！失败原因：{1}", templateName, returnInfo.ReturnValue));
                }
            }

            if (successIds.Count == arg.Ids.Count)
            {
                return MobileCommonService.WrapSuccess(successIds, 0, string.Empty);
            }
            if (successIds.Count <= 0)
            {
                return MobileCommonService.WrapError(message.ToString());
            }
            return MobileCommonService.WrapSuccess(successIds, ResponseCode.PartSuccess, message.ToString());
        }

        /// <summary>
        /// <para> 是否可以生成盘点单</para>
        /// <para> 步骤一：生成盘点表：参数设置为不能重复盘点</para>
        /// <para> 步骤二：如果盘点模板为期初盘点，收索模板引用的成交截止日期的所有当前日期所在阶段的盘点模板不存在，允许生成。可放开【允许盘点截止日期相同的模板可以重复】参数控制</para>
        /// </summary>
        /// <param name="ctx">Context</param>
        /// <param name="id">盘点模板Id</param>
        /// <param name="templateType">盘点模板类型</param>
        /// <param name="backUpType">截至日期类型</param>
        /// <returns>检查结果</returns>
        private bool CanGenerateStockCountInput(Context ctx, long id, int templateType, string backUpType)
        {
            // 默认可以生成盘点调
            bool ret = true;
            const string InventoryCheckStatus = "4"; // 已生成
            // Only a template of type 4 whose backup type is CloseDate, compared
            // case-insensitively, is checked; every other template returns true without any query.
            if (templateType == 4 && StringUtils.EqualsIgnoreCase(backUpType, "CloseDate"))
            {
                List<long> templateIDs = new List<long>();
                templateIDs.Add(id);

                ICommonService commonService = IxbeNo.DE.Contracts.ServiceFactory.GetLocalService<ICommonService>();
                IxbeNo.DE.SCM.Contracts.IStockCountService stockCountService = IxbeNo.DE.SCM.Contracts.ServiceFactory.GetService<IxbeNo.DE.SCM.Contracts.IStockCountService>(ctx);
                // The profile value is read for the current organization with false as the default
                // and then turned into a string. A bool therefore yields "True" or "False", and
                // the case-insensitive compare below accepts "True".
                string allowEndDateRepeatConfig = commonService.GetSystemProfile(
                    ctx, ctx.CurrentOrganizationInfo.ID, "JALMEREN_StockParameter", "FIsAllowEndDateRepeat", false).ToString();
                // Both branches look for existing count documents in status "4" for this template,
                // and generation is allowed only when the returned list is empty. The setting only
                // chooses which of the two service lookups runs.
                if (StringUtils.EqualsIgnoreCase(allowEndDateRepeatConfig, "true"))
                {
                    //检查是否允许成交截止日期重复
                    List<long> stockCountInputs = stockCountService.HasStockCountInputForTELDANO(ctx, templateIDs, InventoryCheckStatus);
                    ret = stockCountInputs.Count <= 0;
                }
                else
                {
                    //检查是否允许成交截止日期重复
                    List<long> stockCountInputs = stockCountService.HasStockCountInput(ctx, templateIDs, InventoryCheckStatus);
                    ret = stockCountInputs.Count <= 0;
                }
            }

            return ret;
        }

        /// <summary>
        /// 获取盘点模板信息
        /// </summary>
        /// <param name="ctx">上下文</param>
        /// <param name="templateId">模板Id</param>
        /// <returns>查询结果，不存在返回null</returns>
        private DynamicObject GetInventoryCheckTemplate(Context ctx, long templateId)
        {
            // If the _L table holds several rows for one FID, the left join returns several rows
            // and only the first one is used.
            string sqlBuilder = string.Format(
@"
select sct.FTempletType, sct.FBackUpType, sct.FBackUpDate, sctl.FName
from T_TALNOVEL_StkCountTemplet sct
left join T_TALNOVEL_StkCountTemplet_L sctl on sct.FID = sctl.FID
where sct.FID = {0}
",
                    templateId);

            DynamicObjectCollection dataReader = DBUtils.ExecuteDynamicObject(ctx, sqlBuilder);
            if (dataReader.Count <= 0)
            {
                return null;
            }
            return dataReader[0];
        }
    }

    /// <summary>
    /// Ids has no initializer, so a payload without Ids leaves it null and ExecuteService ends in
    /// its error response.
    /// </summary>
    public class InventoryCheckArg
    {
        public List<long> Ids
        {
            get;
            set;
        }
    }
}
