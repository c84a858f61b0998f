// Stand-in for the host platform: form helpers of the client side: an operation's results shown; a
// task run behind a loading form. The stand-in host runs the task in place (its class loaded by name,
// the method called with the task's parameters) and then calls back with the operation result the
// task's progress holds (else the one its parameters hold).
using System;
using System.Linq;

namespace Kingdee.BOS.Core.DynamicForm
{
    public static class FormUtils
    {
        public static void ShowOperationResult(IDynamicFormView view, IOperationResult result, Action<FormResult> callBack = null)
        {
            view.ShowOperateResult(result.OperateResult, callBack);
        }

        public static void ShowLoadingForm(IDynamicFormView view, TaskProxyItem task, Action<FormResult> closeCallBack, bool showResult, Action<IOperationResult> callBack)
        {
            Type type = Type.GetType(task.ClassName);
            if (type == null) throw new KDException("FormUtils", "no class " + task.ClassName + " for the task " + task.Title);
            object service = Activator.CreateInstance(type);
            type.GetMethod(task.MethodName).Invoke(service, task.Parameters);
            IOperationResult result = Kingdee.BOS.App.ServiceHelper.GetService<ITaskProgressService>().GetTaskProgress(view.Context, task.TaskId).Result
                ?? task.Parameters.OfType<IOperationResult>().FirstOrDefault();
            if (showResult && result != null) view.ShowOperateResult(result.OperateResult, closeCallBack);
            if (callBack != null) callBack(result);
        }
    }
}
