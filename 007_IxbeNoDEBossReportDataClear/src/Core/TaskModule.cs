/*
 * Holds one task's settings, its created entry and its worker loop; the entry is null if creation
 * failed, and the loop is null until started.
 */
using IxbeNo.DE.BossReport.DataClear.Interface;
using IxbeNo.DE.BossReport.DataClear.Model;

namespace IxbeNo.DE.BossReport.DataClear.Core
{
    /// <summary>  
    /// 任务模块.  
    /// </summary>  
    public class TaskModule
    {
        internal WorkThrd _WorkThrd;
        internal ITaskEntry _TaskEntry;
        internal TaskInfo _Task;
    }
}
