// Stand-in for the host platform: the workflow services. The stand-in host has no workflow
// designer: no template is defined for any form, so no bill finds a template and none enters a
// workflow; a submit into a workflow is a plain submit.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Workflow.Models.Template;

namespace Kingdee.BOS.Workflow.Contracts
{
    public static class ServiceFactory
    {
        public static IWorkflowTemplateService GetWorkflowTemplateService(Context ctx)
        {
            return new NoTemplateService();
        }

        public static IBOSWorkflowService GetBOSWorkflowService(Context ctx)
        {
            return new PlainSubmitService();
        }

        private class NoTemplateService : IWorkflowTemplateService
        {
            public List<FindPrcResult> GetPrcListByFormID(string formId, string[] pkValues, Context ctx, OperateOption option)
            {
                return new List<FindPrcResult>();
            }
        }

        private class PlainSubmitService : IBOSWorkflowService
        {
            public IOperationResult ListSubmit(Context ctx, BusinessInfo info, long procDefId, object[] pkValues, List<FindPrcResult> prcList, OperateOption option)
            {
                return BusinessDataServiceHelper.Submit(ctx, info, pkValues, "Submit", option);
            }
        }
    }
}
