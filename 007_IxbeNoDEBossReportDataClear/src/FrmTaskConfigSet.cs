/*
 * Dialog for one task's active flag and its schedule. On save the schedule is checked and stored
 * through TaskTimeSet. The active flag is written only when it changed. After that the in-memory
 * TaskInfo is updated and the caller is called back with the flag and the task number.
 */
using System;
using System.Windows.Forms;
using IxbeNo.DE.BossReport.DataClear.Model;
using IxbeNo.DE.BossReport.DataClear.BLL;

namespace IxbeNo.DE.BossReport.DataClear
{
    /// <summary>
    /// 任务配置: 任务是否有效、执行日期、执行时间规则
    /// </summary>
    public partial class FrmTaskConfigSet : Form
    {
        TaskInfo m_TaskInfo;
        /// <summary>
        /// 保存成功后回调: 任务是否有效, 任务编号
        /// </summary>
        Action<bool, int> m_Action;

        public FrmTaskConfigSet(TaskInfo taskInfo, Action<bool, int> action)
        {
            InitializeComponent();
            m_TaskInfo = taskInfo;
            m_Action = action;
            lbl_TaskName.Text = taskInfo.TaskName;
            chk_Active.Checked = taskInfo.TaskIsEActive;
            taskTimeSet.LoadTask(taskInfo);
        }

        private void btn_OK_Click(object sender, EventArgs e)
        {
            string err = taskTimeSet.Check();
            if (err != null)
            {
                MessageBox.Show(err, "提示");
                return;
            }
            bool isEActive = chk_Active.Checked;
            // Short-circuit order: UpdateTaskActive runs only if the schedule saved and the flag
            // differs. If the schedule saves but the flag update fails, the schedule stays stored
            // while the failure message shows.
            if (taskTimeSet.Save(m_TaskInfo) == -1
                || (m_TaskInfo.TaskIsEActive != isEActive && new DTS_Task_Oper().UpdateTaskActive(m_TaskInfo.Task_ID, isEActive ? 1 : 0) == -1))
            {
                MessageBox.Show("保存失败,详情请查看异常日志", "提示");
                return;
            }
            // The in-memory flag changes only after the stored update succeeds, so it follows what
            // was saved.
            m_TaskInfo.TaskIsEActive = isEActive;
            m_Action(isEActive, m_TaskInfo.TaskNo);
            this.Close();
        }

        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
