using System;
using System.Collections.Generic;

namespace IxbeNo.DE.BossReport.DataClear.Interface
{
    /// <summary>
    /// 任务接口: 任务DLL中的实例需实现此接口
    /// </summary>
    public interface ITaskEntry
    {
        /// <summary>
        /// 执行任务
        /// </summary>
        /// <param name="dicExec_Name_Value">执行参数名与参数值</param>
        void Run(Dictionary<string, object> dicExec_Name_Value);

        /// <summary>
        /// 获取任务状态、最后运行时间、最后异常
        /// </summary>
        Tuple<string, string, string> Get_Sate_LastRunTime_LastEx();
    }
}
