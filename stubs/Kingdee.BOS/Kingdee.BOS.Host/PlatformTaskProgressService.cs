// Stand-in for the host platform: the progress of the tasks, kept in this process by task id.
using System;
using System.Collections.Concurrent;
using Kingdee.BOS.Core.DynamicForm;

namespace Kingdee.BOS.Host
{
    public class PlatformTaskProgressService : ITaskProgressService
    {
        private static readonly ConcurrentDictionary<string, TaskProgressItem> tasks = new ConcurrentDictionary<string, TaskProgressItem>();

        public TaskProgressItem GetTaskProgress(Context ctx, string taskId)
        {
            return tasks.GetOrAdd(taskId, id => new TaskProgressItem { TaskId = id });
        }
    }
}
