// Stand-in for the host platform: the service that keeps the progress of the tasks run behind
// loading forms, by task id.
using System;

namespace Kingdee.BOS.Core.DynamicForm
{
    public interface ITaskProgressService
    {
        /// <summary>The task's progress (a new one for a task not seen yet).</summary>
        TaskProgressItem GetTaskProgress(Context ctx, string taskId);
    }
}
