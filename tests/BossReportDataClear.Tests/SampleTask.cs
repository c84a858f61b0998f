/*
 * Compiles a small task assembly from source text the first time DllPath is read, and hands back
 * the same file on every later read. NewTask builds TaskInfo objects whose module points at that
 * file and at a class in it. This lets the factory and thread tests load a real task from disk.
 * The tests check what RecordTask did by reading its last-error text.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxbeNo.DE.BossReport.DataClear.Interface;
using IxbeNo.DE.BossReport.DataClear.Model;
using Microsoft.CSharp;

namespace BossReportDataClear.Tests
{
    /// <summary>
    /// Builds, once per run, a task DLL like those the tool loads: Sample.RecordTask implements
    /// ITaskEntry and reports in its last-error text the parameters of its last run
    /// ("name=value;..." sorted, dates as yyyy-MM-dd); Sample.PlainClass does not implement it.
    /// </summary>
    static class SampleTask
    {
        /// <summary>
        /// Run orders the parameters by key before joining them, so the same dictionary always
        /// gives the same text whatever order it was filled in. The state text starts at its
        /// not-run value and changes only when Run is called.
        /// </summary>
        const string Source = @"
using System; using System.Collections.Generic; using System.Linq;
namespace Sample {
  public class RecordTask : IxbeNo.DE.BossReport.DataClear.Interface.ITaskEntry {
    string state = ""未运行""; DateTime last = DateTime.Now; string got = """";
    public void Run(Dictionary<string, object> d) {
      got = string.Join("";"", d.OrderBy(p => p.Key).Select(p => p.Key + ""="" + (p.Value is DateTime ? ((DateTime)p.Value).ToString(""yyyy-MM-dd"") : p.Value)));
      state = ""已运行""; last = DateTime.Now;
    }
    public Tuple<string, string, string> Get_Sate_LastRunTime_LastEx() {
      return new Tuple<string, string, string>(state, last.ToString(""yyyy-MM-dd HH:mm:ss""), got);
    }
  }
  public class PlainClass { }
}";
        static string path;

        /// <summary>
        /// After the first successful compile, this returns the cached path. A failed compile
        /// throws with the compiler output and leaves path null, so the next read tries to compile
        /// again.
        /// </summary>
        public static string DllPath
        {
            get
            {
                if (path != null)
                    return path;
                string dir = Path.Combine(Path.GetTempPath(), "DataClearTests_" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
                var parms = new CompilerParameters { OutputAssembly = Path.Combine(dir, "Sample.Task.dll"), GenerateInMemory = false };
                // System.Core is needed for the LINQ calls in Source. The ITaskEntry assembly is
                // needed so RecordTask can implement that interface.
                parms.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Core.dll", typeof(ITaskEntry).Assembly.Location });
                CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parms, Source);
                if (results.Errors.HasErrors)
                    throw new Exception(string.Join("\n", results.Output.Cast<string>()));
                return path = parms.OutputAssembly;
            }
        }

        /// <summary>
        /// A task the way the BLL reads it from a row, with a schedule that is always due.
        /// </summary>
        public static TaskInfo NewTask(int taskNo, byte taskType = 0, string instance = "Sample.RecordTask")
        {
            // The validity dates lie one day on either side of now, so the task is always in
            // range. From Parm_StartDate 2026-01-05 and Parm_RunDateNum 3, the tests expect
            // @BeginDate 2026-01-05 and @EndDate 2026-01-07, a span of three days counting the
            // start day.
            var task = new TaskInfo
            {
                Task_ID = taskNo, TaskNo = taskNo, TaskName = "任务" + taskNo, TaskType = taskType, TaskIsEActive = true,
                TaskBeginDate = DateTime.Now.AddDays(-1), TaskEndDate = DateTime.Now.AddDays(1),
                Task_TimeType = 1, TaskSpecTime = "00:00-0|", TaskIntervalTime = "00:00-24:00-1",
                Parm_StartDate = "2026-01-05", Parm_RunDateNum = 3, Parm_StartDateExecName = "@BeginDate", Parm_EndDateExecName = "@EndDate", ParmIsEActive = true,
                TaskParms = new List<TaskParm> { new TaskParm { Parm_Id = 1, Parm_Name = "门店", Parm_Value = "S01", Parm_ExecName = "@Shop", Task_No = taskNo } },
                ModuleFileName = DllPath, ModuleInstanceName = instance
            };
            // TranTime is built from the finished task. Any later change to the schedule fields
            // needs a new TranTime, as the test for task 6 does.
            task._TranTime = new TranTime(task);
            return task;
        }
    }
}
