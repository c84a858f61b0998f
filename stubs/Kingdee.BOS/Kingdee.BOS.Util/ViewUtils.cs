// Stand-in for the host platform: view helpers. The progress form is shown through the view's
// ShowForm (the stand-in records it); the callback is handed to the view with it.
using System;
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Util
{
    public static class ViewUtils
    {
        public const string ProcessFormId = "BOS_ProcessForm";

        /// <summary>Shows the progress form (its rate read from the view's Session["ProcessRateValue"]).</summary>
        public static void ShowProcessFormDefault(IDynamicFormView view, Action<FormResult> callback, bool useTrueProgress, bool canClose, string caption)
        {
            var param = new DynamicFormShowParameter { FormId = ProcessFormId };
            param.CustomParams["Caption"] = caption;
            view.ShowForm(param, callback);
        }

        /// <summary>Shows the progress form and hands back its show parameter (its PageId finds the form).</summary>
        public static DynamicFormShowParameter ShowProcessForm(IDynamicFormView view, Action<FormResult> callback, bool canClose, string caption)
        {
            var param = new DynamicFormShowParameter { FormId = ProcessFormId };
            param.CustomParams["Caption"] = caption;
            view.ShowForm(param, callback);
            return param;
        }
    }
}
