/*
 * Tells callers whether bills of a form are tied to a workflow. The JSON entry point splits a
 * comma-separated id list. For each id, FindWorkflowOpenInfo checks whether a process instance
 * exists and returns a JSON map from id to true or false. The overload with a message asks the
 * workflow template service whether one bill meets a valid process template and explains the
 * outcome in text. The private array overload makes the same template check for many bills and
 * writes the flags through SetResult.
 */
using System;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.JSON;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Workflow.ServiceHelper;
using Kingdee.BOS.Workflow.Contracts;
using Kingdee.BOS.Workflow.Models.EnumStatus;
using Kingdee.BOS.Workflow.Models.Template;
using Kingdee.BOS.Util;
using Kingdee.BOS.Orm;
namespace IxbeNo.DE.Common
{
    public class WorkflowService
    {
        // 查询工作流
        public JSONObject FindWorkflow(Context ctx, string formId, string posData)
        {
            JSONObject obj = JSONObject.Parse(posData);
            string idstr = obj.Get("Ids").ToString();
            // "100012,100013" gives two ids; the parts are not trimmed, so a space after a comma
            // stays part of the id.
            string[] idArray = idstr.Split(',').ToArray();

            // This path reports whether a process instance already exists for each bill, not
            // whether a template matches.
            return FindWorkflowOpenInfo(ctx, formId, idArray);
        }

        public bool FindWorkflow(Context ctx, string formId, string billId, out string message)
        {
            #region MyRegion

            // The message starts as the form id, and every branch below overwrites it.
            message = formId;
            //直接通过工作流相关API实现工作流查询功能
            var templateService = ServiceFactory.GetWorkflowTemplateService(ctx);
            var option = OperateOption.Create();
            // Only one bill id is passed, so only the first result is checked.
            var result = templateService.GetPrcListByFormID(formId, new string[] { billId }, ctx, option);
            if (result != null && result.Count > 0)
            {
                var rst = result[0];
                if (rst.Result == TemplateResultType.NoValid)
                {
                    message = "本单不符合流程启动条件，不走工作流！";
                    return false;
                }
                if (rst.Result == TemplateResultType.Valid)
                {
                    message = "走工作流";
                    return true;
                }
                // Results other than Valid and NoValid also return false, with a message saying no
                // flowchart applies.
                message = "本单无适用的流程图，直接走传统审批！";
                return false;
            }
            else
            {
                // A null or empty result list counts as no workflow started.
                message = "本单未启动工作流！";
                return false;
            }

            #endregion
        }
        private JSONObject FindWorkflow(Context ctx, string formId, string[] idArray)
        {
            JSONObject apiHadWorkflow = new JSONObject();
            var templateService = ServiceFactory.GetWorkflowTemplateService(ctx);
            OperateOption option = OperateOption.Create();
            var pkResult = templateService.GetPrcListByFormID(formId, idArray, ctx, option);
            if (null == pkResult || 0 == pkResult.Count)
            {
                // With no template results, every requested id is set to false.
                SetResult(apiHadWorkflow, idArray, false);
                return apiHadWorkflow;
            }
            // Groups results by outcome, so each outcome is handled once with all of its bills.
            var dict = pkResult.GroupBy(o => o.Result).ToDictionary(d => d.Key);
            foreach (var pkGroup in dict)
            {
                // Distinct keeps a bill id once within a group even if it appears in several
                // results.
                string[] pkValue = pkGroup.Value.Select(o => Convert.ToString(o.KeyValue)).Distinct().ToArray();
                // Only the Valid group gives true; NoValid and every other outcome give false.
                if (pkGroup.Key == TemplateResultType.NoValid)
                {
                    SetResult(apiHadWorkflow, pkValue, false);
                }
                else if (pkGroup.Key == TemplateResultType.Valid)
                {
                    SetResult(apiHadWorkflow, pkValue, true);
                }
                else
                {
                    SetResult(apiHadWorkflow, pkValue, false);
                }
            }
            return apiHadWorkflow;
        }

        private JSONObject FindWorkflowOpenInfo(Context ctx, string formId, string[] idArray)
        {
            /*
             *  有工作流关联关系则返回
             *  {
             *	    "100012": true
             *  }
             *  无工作流关联关系则返回
             *  {
             *	  "100012": false
             *  }
             */
            JSONObject apiHadWorkflow = new JSONObject();

            foreach (var id in idArray)
            {          
                string wfOverInstId = WorkflowChartServiceHelper.GetProcInstIdByBillInst(ctx, formId, id);
                // A null, empty or whitespace process instance id means the bill has no workflow,
                // so its flag is false.
                if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(wfOverInstId))
                {
                    apiHadWorkflow.Add(id, false);
                }
                else
                {
                    apiHadWorkflow.Add(id, true);
                }
            }
            return apiHadWorkflow;
        }

        /// <summary>
        /// Sets the same flag for every id in the array, adding one entry per id to the result
        /// object.
        /// </summary>
        private void SetResult(JSONObject result, string[] billArry, bool value)
        {
            foreach (var bill in billArry)
            {
                result.Add(bill, value);
            }
        }
    }
}
