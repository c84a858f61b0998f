// Stand-in for the host platform: a task run in the background behind a loading form: the method of
// a service class (ClassName "Namespace.Class,Assembly") with its parameters.
using System;

namespace Kingdee.BOS.Core.DynamicForm
{
    public class TaskProxyItem
    {
        public TaskProxyItem()
        {
            TaskId = Guid.NewGuid().ToString();
        }

        public string TaskId { get; set; }
        public string ClassName { get; set; }
        public string MethodName { get; set; }
        public object[] Parameters { get; set; }
        /// <summary>Seconds between two reads of the task's progress.</summary>
        public int ProgressQueryInterval { get; set; }
        public string Title { get; set; }
    }
}
