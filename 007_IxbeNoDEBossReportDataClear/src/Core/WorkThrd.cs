/*
 * Runs one task on a background loop. Each pass checks that the task is active and inside its date
 * window, asks the schedule whether it is due, builds the parameter dictionary and calls the
 * entry. It then reports status and waits WaitTime seconds on an event. Start and Stop toggle a
 * shared flag, and Stop and WaitCancel set the event to cut the wait short. A generation counter
 * retires loops left over from an earlier Start.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using  IxbeNo.DE.Utils;
using IxbeNo.DE.BossReport.DataClear.Model;
using IxbeNo.DE.BossReport.DataClear.Interface;
using IxbeNo.DE.BossReport.DataClear.BLL;

namespace IxbeNo.DE.BossReport.DataClear.Core
{
    /// <summary>  
    /// 任务运行类.  
    /// </summary>  
    public class WorkThrd
    {
        private TaskInfo m_TaskInfo;
        private ITaskEntry m_TaskEntry;
        protected bool m_ThrdFlag = false;
        /// <summary>
        /// Auto-reset: a Set made while the loop is busy stays pending, so the next wait returns
        /// immediately and resets the event.
        /// </summary>
        private AutoResetEvent waitEvent;
        // Incremented by each Start; only the loop started with the latest value keeps running.
        private int m_LoopGen = 0;


        public  WorkThrd(TaskInfo taskInfo,ITaskEntry taskEntry)
        {
            m_TaskInfo = taskInfo;
            m_TaskEntry = taskEntry;
            waitEvent = new AutoResetEvent(false);
        }

        public  bool Start()
        {
            try
            {
                if (m_ThrdFlag == true)
                    return false;

                // For example, calling Stop and then Start during a wait moves m_LoopGen from 1 to
                // 2. The old loop, woken by Stop, sees 2 and exits while the new one runs.
                int loopGen = Interlocked.Increment(ref m_LoopGen);
                m_ThrdFlag = true;
                Task.Factory.StartNew(() => ThrdMethod(loopGen));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public  bool Stop()
        {
            try
            {
                if (m_ThrdFlag == false)
                    return false;
                m_ThrdFlag = false;
                // Wakes a waiting loop so it sees the cleared flag now rather than after the full
                // interval.
                waitEvent.Set();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void WaitCancel()
        {
            waitEvent.Set();
        }
       

        protected void ThrdMethod(int loopGen)
        {
           
     
            while (m_ThrdFlag && loopGen == Volatile.Read(ref m_LoopGen))
            {
                if (m_ThrdFlag == false || loopGen != Volatile.Read(ref m_LoopGen))
                {
                    break;
                }
                try
                {
                    if (m_TaskInfo.TaskIsEActive && m_TaskInfo.TaskBeginDate <= DateTime.Now && DateTime.Now <= m_TaskInfo.TaskEndDate)
                    {//任务有效,且在生效日期内
                        // CheckTime decides whether the schedule is due at this moment and may
                        // invoke the callback, which writes the task's time string back through
                        // ModifyTaskTime. Nothing runs when there is no entry.
                        if ( m_TaskInfo._TranTime.CheckTime(DateTime.Now, () => { new DTS_Task_Oper().ModifyTaskTime(m_TaskInfo.Task_ID, m_TaskInfo._TranTime.SpecTimeStr, string.Empty,(byte)255); }) && m_TaskEntry!=null)
                        {
                            DateTime RunDate = DateHelper.StrToDate( (m_TaskInfo.Parm_StartDate));
                            Dictionary<string,object> dicExec_Name_Value = new Dictionary<string, object>();
                            if (m_TaskInfo.ParmIsEActive)
                            {
                                //存放参数  
                                if(!string.IsNullOrEmpty(m_TaskInfo.Parm_StartDateExecName))
                                dicExec_Name_Value.Add(m_TaskInfo.Parm_StartDateExecName,RunDate); 
                                if(!string.IsNullOrEmpty(m_TaskInfo.Parm_EndDateExecName))
                                dicExec_Name_Value.Add(m_TaskInfo.Parm_EndDateExecName, RunDate.AddDays(m_TaskInfo.Parm_RunDateNum-1));
                                // Dictionary.Add throws on a repeated name; the general catch
                                // below logs it before the wait.
                                foreach(TaskParm taskParm in m_TaskInfo.TaskParms)
                                dicExec_Name_Value.Add(taskParm.Parm_ExecName,taskParm.Parm_Value);
                            }
                            int result = Run(dicExec_Name_Value);  
                        }
                      
                        // Status is reported on every pass inside the active window, whether the
                        // task ran or not; Item2 must parse as a date for Convert.ToDateTime.
                        var info = m_TaskEntry.Get_Sate_LastRunTime_LastEx();
                        FrmHelper.ThrdInfoShow(m_TaskInfo.TaskNo.ToString(), info.Item1, Convert.ToDateTime(info.Item2), info.Item3);
                    }
                }
                catch (TaskCanceledException ex)
                {//任务在等待过程中被取消但仍继续运行                    
                    LogHelper.WriteErrorLog(string.Format("任务取消等待异常,{0},{1}",m_TaskInfo.TaskName,ex.Message));
                }
                catch (Exception ex)
                {
                    FrmHelper.ErrorLogShow("任务执行异常,{0},{1}", m_TaskInfo.TaskName, ex.Message);
                    LogHelper.WriteErrorLog(string.Format("任务执行异常,{0},{1}",m_TaskInfo.TaskName, ex.Message));
                }
                finally
                {                   
                    // Runs after every pass, including failed ones, so a failing task retries at
                    // the normal interval; a WaitTime of 60 gives a 60,000 ms wait.
                    waitEvent.WaitOne(m_TaskInfo._TranTime.WaitTime*1000);
                }
            }
        }

        /// <summary>
        /// Returns 1 on success, 0 when there is no entry and -1 when the entry throws. The error
        /// is logged here, so it never reaches the loop's catch.
        /// </summary>
        public  int Run(Dictionary<string, object> dicParm_Name_Value)
        {
            try
            {
                if (m_TaskEntry == null)
                {
                     FrmHelper.ErrorLogShow("任务没有实现,{0}", m_TaskInfo.TaskName);
                    LogHelper.WriteErrorLog(string.Format("任务没有实现,{0}", m_TaskInfo.TaskName));
                    return 0;
                }
             
                m_TaskEntry.Run(dicParm_Name_Value);
                return 1;
            }
            catch (Exception ex)
            {
                FrmHelper.ErrorLogShow("任务执行异常,{0},{1}",m_TaskInfo.TaskName, ex.Message);
                LogHelper.WriteErrorLog(string.Format("任务执行异常,{0},{1}", m_TaskInfo.TaskName, ex.Message));
                return -1;
            }
          
        }
    }
}
