// Stand-in for the host platform: the progress of a task run behind a loading form, as the task
// writes it and the loading form reads it: a message, a percentage and, at the end, the result.
using System;

namespace Kingdee.BOS.Core.DynamicForm
{
    public class TaskProgressItem
    {
        public string TaskId { get; set; }
        public string Message { get; set; }
        public int ProgressValue { get; set; }
        public IOperationResult Result { get; set; }
    }
}
