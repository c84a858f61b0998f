/*
 * Dialog that applies one TaskTimeSet schedule to several tasks. The constructor lists the task
 * names and loads the first task's settings into the control. On save the input is checked once
 * and then saved to each task in turn. m_Action is called for each task that saves, and the dialog
 * stays open if any task fails.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using IxbeNo.DE.BossReport.DataClear.Model;

namespace IxbeNo.DE.BossReport.DataClear
{
    /// <summary>
    /// 批量任务配置: 为勾选的多个任务设置同一执行日期与执行时间规则
    /// </summary>
    public partial class FrmBatchTaskConfigSet : Form
    {
        TaskInfo[] m_TaskInfos;
        /// <summary>
        /// 每个保存成功的任务回调一次: 任务编号
        /// </summary>
        Action<int> m_Action;

        public FrmBatchTaskConfigSet(TaskInfo[] taskInfos, Action<int> action)
        {
            InitializeComponent();
            m_TaskInfos = taskInfos;
            m_Action = action;
            // taskInfos must hold at least one task, because the next line reads element 0.
            lbl_TaskNames.Text = string.Join(",", taskInfos.Select(p => p.TaskName));
            // The fields start from the first task's settings.
            taskTimeSet.LoadTask(taskInfos[0]);
        }

        private void btn_OK_Click(object sender, EventArgs e)
        {
            string err = taskTimeSet.Check();
            if (err != null)
            {
                MessageBox.Show(err, "提示");
                return;
            }
            // A failure is counted and the loop goes on, so one bad task does not stop the others
            // from being saved.
            int failed = 0;
            foreach (TaskInfo taskInfo in m_TaskInfos)
            {
                if (taskTimeSet.Save(taskInfo) == -1)
                {
                    failed++;
                    continue;
                }
                m_Action(taskInfo.TaskNo);
            }
            // Tasks that did save are already stored and reported through m_Action. Only the
            // failures keep the dialog open.
            if (failed > 0)
            {
                MessageBox.Show(string.Format("{0}个任务保存失败,详情请查看异常日志", failed), "提示");
                return;
            }
            this.Close();
        }

        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
