/*
 * Keeps one TaskModule per configured task and drives its lifecycle. The constructor reads every
 * task record and builds each entry through TaskModuleFactory, keeping the module even when that
 * fails. Start gives each module that has an entry its own WorkThrd loop, and Stop ends those
 * loops. The isStart flag lets AddTask start a new task's loop at once while the service runs.
 * ManRun, WaitCancel and the lookups find modules by TaskNo in the shared list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using IxbeNo.DE.BossReport.DataClear.Model;
using IxbeNo.DE.BossReport.DataClear.BLL;
using IxbeNo.DE.Utils;
using System.Linq;

namespace IxbeNo.DE.BossReport.DataClear.Core
{
    /// <summary>  
    /// 服务管理.  
    /// </summary>  
    public class SerMgr
    {
        /// <summary>
        /// Modules whose entry failed to build stay in this list so status queries can still report
        /// them.
        /// </summary>
        private List<TaskModule> TaskModules = new List<TaskModule>();

        public SerMgr()
        {
            List<TaskInfo> lst;
            // SelectTask signals failure with -1; the error is shown, but the constructor carries
            // on with whatever lst holds.
            if (new DTS_Task_Oper().SelectTask(out lst) == -1)
                FrmHelper.ErrorLogShow("数据初始化失败");
            if (lst != null)
            {
                TaskModule taskModule;
                foreach (TaskInfo info in lst)
                {
                    taskModule = new TaskModule() { _Task = info };
                    try
                    {
                        // A failure here is logged, and the module is still added with a null
                        // _TaskEntry, so Start, ManRun and the status calls treat it as not
                        // instantiated.
                        taskModule._TaskEntry = TaskModuleFactory.Instance(info);
                    }
                    catch (Exception ex)
                    {
                        FrmHelper.ErrorLogShow("DLL初始化异常,{0},{1}", taskModule._Task.TaskName, ex.Message);
                        LogHelper.WriteErrorLog(string.Format("DLL初始化异常,{0},{1}", taskModule._Task.TaskName, ex));
                    }
                    TaskModules.Add(taskModule);
                }
            }
        }

        /// <summary>
        /// Set by Start and cleared by Stop; AddTask reads it to decide whether a new task starts
        /// right away.
        /// </summary>
        private bool isStart = false;    
        /// <summary>  
        /// 启动所有任务.  
        /// </summary>  
        public void Start()
        {
            foreach (TaskModule taskModule in TaskModules)
            {
                if (taskModule._TaskEntry != null)
                {
                    taskModule._WorkThrd = new WorkThrd(taskModule._Task, taskModule._TaskEntry);
                    taskModule._WorkThrd.Start();

                    FrmHelper.TaskLogShow("【任务】 {0} 启动成功", taskModule._Task.TaskName);
                    LogHelper.WriteInfoLog(string.Format("【任务】 {0} 启动成功", taskModule._Task.TaskName));
                }
                else
                {
                    FrmHelper.TaskLogShow("【任务】 {0} 启动失败，【原因】 任务未实例", taskModule._Task.TaskName);
                    LogHelper.WriteInfoLog(string.Format("【任务】 {0} 启动失败，【原因】 任务未实例", taskModule._Task.TaskName));
                }
            }
            isStart = true;
        }

        /// <summary>  
        /// 停止所有服务.  
        /// </summary>  
        public void Stop()
        {
            foreach (TaskModule taskModule in TaskModules)
            {
                // Only modules with a loop are stopped. The loop ends after its current pass or
                // wait, and the reference is dropped so a later Start builds a fresh WorkThrd.
                if(taskModule._WorkThrd!=null)
                {
                    taskModule._WorkThrd.Stop();
                    taskModule._WorkThrd = null;

                    FrmHelper.TaskLogShow("【任务】 {0} 关闭成功", taskModule._Task.TaskName);
                    LogHelper.WriteInfoLog(string.Format("【任务】 {0} 关闭成功", taskModule._Task.TaskName));
                }
            }
            isStart = false;
        }
  /// <summary>  
        /// 人工运行服务.  
        /// </summary>  
        public int ManRun(int taskNo,Dictionary<string ,object> dicParm_Name_Value)
        {

          
           // Returns 0 when no module has this TaskNo or its entry is null, 1 once the run is
           // queued, and -1 if queuing throws.
           TaskModule taskModule = TaskModules.Find(p=>p._Task.TaskNo==taskNo);
            if (taskModule==null||taskModule._TaskEntry==null)
            {
                string taskName = taskModule == null ? taskNo.ToString() : taskModule._Task.TaskName;
                FrmHelper.TaskLogShow("【任务】 {0} 接口不存在，人工执行失败", taskName);
                LogHelper.WriteInfoLog(string.Format("【任务】 {0} 接口不存在，人工执行失败", taskName));
                return 0;
            }

            try
            {
                // The run goes to the thread pool and may overlap the scheduled loop. Errors
                // thrown inside Run surface on that task, not in this catch.
                Task.Factory.StartNew(()=>taskModule._TaskEntry.Run(dicParm_Name_Value));
                FrmHelper.TaskLogShow("【任务】 {0} ，人工执行命令发送成功", taskModule._Task.TaskName);
                LogHelper.WriteErrorLog(string.Format("【任务】 {0} ，人工执行命令发送成功", taskModule._Task.TaskName));
                return 1;
            }
            catch (Exception ex)
            {
                FrmHelper.ErrorLogShow("【任务】 {0} 人工执行失败 【原因】 {1}",taskModule._Task.TaskName,ex.Message);
                LogHelper.WriteErrorLog(string.Format("【任务】 {0} 人工执行失败 【原因】 {1}",taskModule._Task.TaskName, ex));
                return -1;
            }
        }
        /// <summary>  
        /// 增加任务.  
        /// </summary>  
        /// <param name="taskInfo">任务信息.</param>  
        public void AddTask(TaskInfo taskInfo)
        {
            // Mirrors the constructor: a failed build still adds the module, with a null entry and
            // no loop.
            TaskModule taskModule = new TaskModule() { _Task = taskInfo };
            try
            {
                taskModule._TaskEntry = TaskModuleFactory.Instance(taskInfo);
            }
            catch (Exception ex)
            {
                FrmHelper.TaskLogShow("【任务】 {0} 接口添加失败 ，【原因】{1}", taskModule._Task.TaskName, ex.Message);
                LogHelper.WriteInfoLog(string.Format("【任务】 {0} 接口添加失败 ，【原因】{1}", taskModule._Task.TaskName, ex));
            }
            TaskModules.Add(taskModule);
            // Tasks added before Start get their loop from Start; tasks added while the service
            // runs start here.
            if (taskModule._TaskEntry != null && isStart)
            {
                taskModule._WorkThrd = new WorkThrd(taskModule._Task, taskModule._TaskEntry);
                taskModule._WorkThrd.Start();
            }
        }

        /// <summary>  
        /// 将任务从Waiting状态中唤醒.  
        /// </summary>  
        /// <param name="taskNo"></param>  
        public void WaitCancel(int taskNo)
        {
           TaskModule taskModule = TaskModules.Find(p => p._Task.TaskNo == taskNo);
            // Wakes the loop from its wait so the next schedule check happens at once. Nothing
            // happens if the task is unknown or has no loop.
            if(taskModule!=null  && taskModule._WorkThrd!=null)
                taskModule._WorkThrd.WaitCancel();
        }

        /// <summary>  
        /// 通过任务类型获取任务信息.  
        /// </summary>  
        /// <param name="taskType">任务类型.</param>  
        /// <returns>任务对应的信息.</returns>  
        public IEnumerable<TaskInfo> GetTaskInfoByTaskType(byte taskType)
        {
            return TaskModules.Where(c=>c._Task.TaskType==taskType).Select(c=>c._Task);
        }

        /// <summary>  
        /// 通过任务编号获取任务信息.  
        /// </summary>  
        /// <param name="taskNo">Key.</param>  
        /// <returns>任务对应的信息.</returns>  
        public TaskInfo GetTaskInfoByTaskNo(int taskNo)
        {
            // First throws InvalidOperationException when no module has this TaskNo.
            return TaskModules.Where(c => c._Task.TaskNo == taskNo).Select(c=>c._Task).First();
        }

        public TaskModule GetTaskInfoByTaskModule(int taskNo)
        {
            return TaskModules.Where(c => c._Task.TaskNo == taskNo).First();
        }

        public Tuple<string, string, string> Get_Sate_LastRunTime_LastEx(int TaskNo)
        {
            // The tuple is (state, last run time, last error). An unknown task or a missing entry
            // gives a fixed error tuple.
            var task = TaskModules.Where(c => c._Task.TaskNo == TaskNo).FirstOrDefault();
            if (task ==null || task._TaskEntry == null)
                return new Tuple<string, string, string>("异常","未运行","任务未成功初始化");
            // A disabled task keeps the entry's time and error text, but its state is replaced;
            // the entry is queried twice to get them.
            if (!task._Task.TaskIsEActive)
            {
                return new Tuple<string, string, string>("禁用", task._TaskEntry.Get_Sate_LastRunTime_LastEx().Item2, task._TaskEntry.Get_Sate_LastRunTime_LastEx().Item3);

            }
            return task._TaskEntry.Get_Sate_LastRunTime_LastEx();
        }
    }
}
