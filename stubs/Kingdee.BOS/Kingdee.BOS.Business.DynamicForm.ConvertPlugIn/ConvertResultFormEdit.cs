// Stand-in for the host platform: the plug-in of the form listing the bills a push made when it
// made more than one. The opener hands the bills in the open parameter "ConvertResultObjects" and
// the target form in "ConvertTargetFormId"; DraftAllObjs saves them all as drafts.
using System;
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace Kingdee.BOS.Business.DynamicForm.ConvertPlugIn
{
    [Serializable]
    public class ConvertResultFormEdit : AbstractDynamicFormPlugIn
    {
        /// <summary>Drafts every bill of the result; false when there is none or one fails.</summary>
        protected bool DraftAllObjs(bool showMessage)
        {
            var objs = View.OpenParameter.GetCustomParameter("ConvertResultObjects") as IEnumerable<DynamicObject>;
            var formId = Convert.ToString(View.OpenParameter.GetCustomParameter("ConvertTargetFormId"));
            if (objs == null || !objs.Any() || string.IsNullOrEmpty(formId)) return false;
            BusinessInfo info = MetaDataServiceHelper.Load(Context, formId).BusinessInfo;
            bool ok = true;
            foreach (DynamicObject o in objs)
            {
                var result = BusinessDataServiceHelper.Draft(Context, info, o, OperateOption.Create(), "Draft");
                ok &= result.IsSuccess;
                if (!result.IsSuccess && showMessage) View.ShowErrMessage(string.Join(";", result.OperateResult.Select(r => r.Message)));
            }
            return ok;
        }
    }
}
