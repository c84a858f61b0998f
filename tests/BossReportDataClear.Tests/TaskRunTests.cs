/*
 * Tests the data clear tool's task pieces in-process, using the DLL from SampleTask.
 * TaskModuleFactory turns a TaskInfo into an ITaskEntry, WorkThrd runs it on its own thread,
 * SerMgr holds and starts tasks, and FrmTaskParmConfig and TaskTimeSet read and check settings.
 * FrmHelper.LoadFun must be set before any thread runs, since its three callbacks collect state
 * changes, task log lines and error log lines. Threads are polled with WaitFor and stopped in
 * finally blocks. One test instead starts the built executable under mono and waits for its log
 * file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using IxbeNo.DE.BossReport.DataClear;
using IxbeNo.DE.BossReport.DataClear.Core;
using IxbeNo.DE.BossReport.DataClear.Interface;
using IxbeNo.DE.BossReport.DataClear.Model;
using IxbeNo.DE.Utils;
using Xunit;

namespace BossReportDataClear.Tests
{
    /// <summary>
    /// Task DLL loading, the task threads, start/stop, manual runs and the dialogs' rules. The
    /// tests have no SQL Server: every data step returns -1 and is shown in the error log.
    /// </summary>
    public class TaskRunTests
    {
        /// <summary>
        /// This is the sorted text RecordTask reports after a run with NewTask's parameters.
        /// </summary>
        const string Expected = "@BeginDate=2026-01-05;@EndDate=2026-01-07;@Shop=S01";

        /// <summary>
        /// Polls up to 100 times at 50 ms, about five seconds, then checks once more. A condition
        /// that turns true right at the end still passes.
        /// </summary>
        static bool WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++)
                Thread.Sleep(50);
            return done();
        }

        // The tool's start runs the log writer: the failed database step is in its log.
        [Fact]
        public void Start_WritesAFailedDatabaseStepToItsLog()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory, log = Path.Combine(dir, "App_Data", "Log");
            // The log folder is deleted first, so only a file written during this run can satisfy
            // the check.
            if (Directory.Exists(log)) Directory.Delete(log, true);
            Func<bool> logged = () => Directory.Exists(log) && Directory.GetFiles(log, "DBMSSQLCmd_Error_*.log", SearchOption.AllDirectories).Any();
            using (Process tool = Process.Start(new ProcessStartInfo("mono", "IxbeNo.DE.BossReport.DataClear.exe") { WorkingDirectory = dir, UseShellExecute = false }))
            {
                // Waits up to 150 × 200 ms, or 30 seconds, for the log file. The tool is killed
                // either way.
                for (int i = 0; i < 150 && !logged(); i++) Thread.Sleep(200);
                tool.Kill();
            }
            Assert.True(logged());
        }

        [Fact]
        public void Factory_RejectsWhatCannotBeATask()
        {
            // A class that is not an ITaskEntry, a missing type and a missing file must each throw
            // with the expected text.
            Assert.Contains("未实现", Assert.ThrowsAny<Exception>(() => TaskModuleFactory.Instance(SampleTask.NewTask(2, 0, "Sample.PlainClass"))).Message);
            Assert.Contains("不存在", Assert.ThrowsAny<Exception>(() => TaskModuleFactory.Instance(SampleTask.NewTask(2, 0, "Sample.Missing"))).Message);
            var noFile = SampleTask.NewTask(2);
            noFile.ModuleFileName = SampleTask.DllPath + ".missing";
            Assert.Contains("不存在", Assert.ThrowsAny<Exception>(() => TaskModuleFactory.Instance(noFile)).Message);
            // A script task with an empty procedure name must throw. Once a name is set, it
            // becomes a StoredProcedureTask.
            var script = SampleTask.NewTask(2, TaskType.Script);
            script.ExecProcedureName = "";
            Assert.ThrowsAny<Exception>(() => TaskModuleFactory.Instance(script));
            script.ExecProcedureName = "P_DataClear";
            Assert.IsType<StoredProcedureTask>(TaskModuleFactory.Instance(script));
        }

        [Fact]
        public void TaskThread_RunsWithTheTaskParameters_AndShowsItsState()
        {
            var shown = new List<string>();
            FrmHelper.LoadFun((no, state, time, ex) => { lock (shown) shown.Add(no + ":" + state); }, s => { }, s => { });
            TaskInfo task = SampleTask.NewTask(3);
            ITaskEntry entry = TaskModuleFactory.Instance(task);
            var thrd = new WorkThrd(task, entry);
            Assert.True(thrd.Start());
            // A second Start on a running thread returns false.
            Assert.False(thrd.Start());
            try
            {
                // The test passes only when the entry reports the expected parameters and the
                // state callback has also seen task 3 in its run state.
                Assert.True(WaitFor(() => entry.Get_Sate_LastRunTime_LastEx().Item3 == Expected));
                Assert.True(WaitFor(() => { lock (shown) return shown.Contains("3:已运行"); }));
            }
            finally
            {
                thrd.Stop();
            }
        }

        [Fact]
        public void TaskThread_StoppedAndStartedAgain_RunsOnlyTheNewLoop()
        {
            // The thread of each pass of task 7. The first pass stops and starts the task again
            // before its loop sees the cleared flag; every later pass comes from the new loop.
            WorkThrd thrd = null;
            var shown = new List<int>();
            // For task 7 only, this records which thread made each call. The first call stops and
            // restarts the task from inside the running loop's own callback. Later calls only
            // record.
            FrmHelper.LoadFun((no, state, time, ex) =>
            {
                if (no != "7") return;
                lock (shown)
                {
                    shown.Add(Thread.CurrentThread.ManagedThreadId);
                    if (shown.Count > 1) return;
                }
                thrd.Stop();
                thrd.Start();
            }, s => { }, s => { });
            TaskInfo task = SampleTask.NewTask(7);
            thrd = new WorkThrd(task, TaskModuleFactory.Instance(task));
            thrd.Start();
            try
            {
                Thread.Sleep(1500);
                // Skip(1) drops the first pass's thread. Every later pass must come from one
                // single thread, which shows the old loop did not run again.
                lock (shown) Assert.Single(shown.Skip(1).Distinct());
            }
            finally
            {
                thrd.Stop();
            }
        }

        [Fact]
        public void TaskThread_DoesNotRunADisabledOrExpiredTask()
        {
            TaskInfo disabled = SampleTask.NewTask(4);
            disabled.TaskIsEActive = false;
            TaskInfo expired = SampleTask.NewTask(5);
            // The end date is set a minute in the past.
            expired.TaskEndDate = DateTime.Now.AddMinutes(-1);
            var entries = new List<ITaskEntry>();
            var thrds = new List<WorkThrd>();
            foreach (TaskInfo task in new[] { disabled, expired })
            {
                ITaskEntry entry = TaskModuleFactory.Instance(task);
                entries.Add(entry);
                thrds.Add(new WorkThrd(task, entry));
            }
            thrds.ForEach(t => t.Start());
            Thread.Sleep(1500);
            thrds.ForEach(t => t.Stop());
            // After 1.5 seconds, neither entry may have left its initial state.
            entries.ForEach(e => Assert.Equal("未运行", e.Get_Sate_LastRunTime_LastEx().Item1));
        }

        [Fact]
        public void StartStopAll_AndManualRunFromTheParameterDialog()
        {
            var taskLog = new List<string>();
            var errorLog = new List<string>();
            FrmHelper.LoadFun((no, state, time, ex) => { }, s => { lock (taskLog) taskLog.Add(s); }, s => { lock (errorLog) errorLog.Add(s); });
            // Without SQL Server the manager starts with no tasks and says so in the error log.
            var serMgr = new SerMgr();
            Assert.Contains(errorLog, s => s.EndsWith("数据初始化失败"));

            TaskInfo task = SampleTask.NewTask(6);
            // The task switches to time type 0 with one fixed time. TranTime is rebuilt so the
            // manager sees the change.
            task.Task_TimeType = 0;
            task.TaskSpecTime = "23:59-1|";
            task._TranTime = new TranTime(task);
            serMgr.AddTask(task);
            serMgr.Start();
            Assert.Contains(taskLog, s => s.EndsWith("【任务】 任务6 启动成功"));

            var dialog = new FrmTaskParmConfig(serMgr.GetTaskInfoByTaskNo(6), true, serMgr.ManRun);
            // ManRun returns 1 for task 6, which the manager holds, and starts a run. It returns 0
            // for task 99, which was never added.
            Assert.Equal(1, dialog.ManRun());
            Assert.True(WaitFor(() => serMgr.Get_Sate_LastRunTime_LastEx(6).Item3 == Expected));
            Assert.Equal(0, new FrmTaskParmConfig(SampleTask.NewTask(99), true, serMgr.ManRun).ManRun());

            // Changing the TaskInfo after AddTask changes the state the manager reports, so the
            // manager uses this same object.
            task.TaskIsEActive = false;
            Assert.Equal("禁用", serMgr.Get_Sate_LastRunTime_LastEx(6).Item1);
            serMgr.Stop();
            Assert.Contains(taskLog, s => s.EndsWith("【任务】 任务6 关闭成功"));
            dialog.Dispose();
        }

        [Fact]
        public void TimeDialog_KeepsTodaysRunFlags_AndChecksBothRules()
        {
            TaskInfo task = SampleTask.NewTask(7);
            // Each spec entry is "HH:mm-flag|". The text box shows only the times, joined by '|'.
            task._TranTime.SetTranTime(0, "08:00-1|20:00-0|");
            using (var timeSet = new TaskTimeSet())
            {
                timeSet.LoadTask(task);
                // Text boxes in layout order: fixed times, interval start, interval stop.
                TextBox[] boxes = timeSet.Controls.OfType<TextBox>().ToArray();
                Assert.Equal("08:00|20:00", boxes[0].Text);
                // A comma and '|' both separate times. 08:00 keeps its flag 1, and the new 12:30
                // gets 0.
                boxes[0].Text = "08:00, 12:30|20:00";
                Assert.Equal("08:00-1|12:30-0|20:00-0|", timeSet.GetSpecTime(task._TranTime));
                Assert.Null(timeSet.Check());

                // The interval rule is checked even while fixed times are chosen.
                boxes[2].Text = "25:00";
                Assert.Equal("时间间隔发送字符串错误", timeSet.Check());
                boxes[2].Text = "24:00";

                // Without the database nothing is saved and the running task keeps its rule.
                Assert.Equal(-1, timeSet.Save(task));
                Assert.Equal("08:00-1|20:00-0|", task._TranTime.SpecTimeStr);
            }
        }
    }
}
