/*
 * A dialog with two modes, chosen by manInvoke. In parameter mode, save stores the start-date
 * text, day span, the two date parameter names and the active flag through UpdateTaskParm, then
 * copies them onto the TaskInfo. In manual mode, the button builds a parameter dictionary from the
 * fields and the grid and hands it with the task number to m_ManRun. The constructor fills every
 * field from the TaskInfo and picks the title, button text and grid editability by mode. Any
 * exception from either path is shown in a message box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using IxbeNo.DE.BossReport.DataClear.Model;
using IxbeNo.DE.BossReport.DataClear.BLL;
using IxbeNo.DE.BossReport.DataClear.Core;

namespace IxbeNo.DE.BossReport.DataClear
{
    /// <summary>
    /// 任务参数配置; manInvoke为true时为人工执行: 按所填参数立即执行一次任务
    /// </summary>
    public partial class FrmTaskParmConfig : Form
    {
        TaskInfo m_TaskInfo;
        /// <summary>
        /// Set once in the constructor. It decides which branch btn_OK_Click takes.
        /// </summary>
        bool m_ManInvoke;
        /// <summary>
        /// 人工执行: 任务编号, 执行参数名与参数值, 返回 1 命令已发送, 0 任务接口不存在, -1 失败
        /// </summary>
        Func<int, Dictionary<string, object>, int> m_ManRun;

        public FrmTaskParmConfig(TaskInfo taskInfo, bool manInvoke, Func<int, Dictionary<string, object>, int> manRun)
        {
            InitializeComponent();
            m_TaskInfo = taskInfo;
            m_ManInvoke = manInvoke;
            m_ManRun = manRun;
            this.Text = manInvoke ? "人工执行" : "参数配置";
            btn_OK.Text = manInvoke ? "执行" : "保存";
            lbl_TaskName.Text = taskInfo.TaskName;
            // The combo box allows typed text, so a stored value that matches none of the three
            // items still shows as is.
            cmb_StartDate.Text = taskInfo.Parm_StartDate;
            // NumericUpDown rejects values outside 1..3650, so the stored span is clamped first: 0
            // becomes 1, and 5000 becomes 3650.
            num_RunDateNum.Value = Math.Min(num_RunDateNum.Maximum, Math.Max(num_RunDateNum.Minimum, taskInfo.Parm_RunDateNum));
            txt_StartDateExecName.Text = taskInfo.Parm_StartDateExecName;
            txt_EndDateExecName.Text = taskInfo.Parm_EndDateExecName;
            chk_ParmActive.Checked = taskInfo.ParmIsEActive;
            if (taskInfo.TaskParms != null)
                foreach (TaskParm taskParm in taskInfo.TaskParms)
                    dgv_Parm.Rows.Add(taskParm.Parm_Name, taskParm.Parm_Value, taskParm.Parm_ExecName);
            // Parameter rows have no stored update, so their values are only edited for a manual run.
            dgv_Parm.ReadOnly = !manInvoke;
        }

        /// <summary>
        /// 按界面所填参数生成执行参数, 与任务线程的规则相同: 参数有效时放入开始日期、结束日期(开始日期
        /// 加跨度减一天)和各任务参数.
        /// </summary>
        public Dictionary<string, object> GetExecParm()
        {
            // The start date comes from the combo text through DateHelper.StrToDate.
            DateTime RunDate = DateHelper.StrToDate(cmb_StartDate.Text);
            Dictionary<string, object> dicExec_Name_Value = new Dictionary<string, object>();
            // With the box unchecked, an empty dictionary is returned and the run gets no
            // parameters.
            if (chk_ParmActive.Checked)
            {
                // Date parameters are added only when a name is filled in, and their values are
                // DateTime objects, not strings.
                if (!string.IsNullOrEmpty(txt_StartDateExecName.Text))
                    dicExec_Name_Value.Add(txt_StartDateExecName.Text, RunDate);
                if (!string.IsNullOrEmpty(txt_EndDateExecName.Text))
                    dicExec_Name_Value.Add(txt_EndDateExecName.Text, RunDate.AddDays((int)num_RunDateNum.Value - 1));
                // Grid values go in as strings. Dictionary.Add throws on a repeated name, for
                // example two rows with the same execution name, or a row named like a date
                // parameter.
                foreach (DataGridViewRow dr in dgv_Parm.Rows)
                    dicExec_Name_Value.Add(Convert.ToString(dr.Cells["Parm_ExecName"].Value), Convert.ToString(dr.Cells["Parm_Value"].Value));
            }
            return dicExec_Name_Value;
        }

        /// <summary>
        /// 人工执行一次任务
        /// </summary>
        public int ManRun()
        {
            // Uses the values on screen as they are now. Nothing is saved before the run.
            return m_ManRun(m_TaskInfo.TaskNo, GetExecParm());
        }

        /// <summary>
        /// 保存执行参数, 成功后改写内存中的任务. 失败返回-1.
        /// </summary>
        public int SaveParm()
        {
            int runDateNum = (int)num_RunDateNum.Value;
            // Only the header fields are sent; grid rows are not part of this update.
            int result = new DTS_Task_Oper().UpdateTaskParm(m_TaskInfo.Task_ID, cmb_StartDate.Text, runDateNum, txt_StartDateExecName.Text, txt_EndDateExecName.Text, chk_ParmActive.Checked);
            // On failure the in-memory TaskInfo is left unchanged, so it still matches what is
            // stored.
            if (result == -1)
                return result;
            m_TaskInfo.Parm_StartDate = cmb_StartDate.Text;
            m_TaskInfo.Parm_RunDateNum = runDateNum;
            m_TaskInfo.Parm_StartDateExecName = txt_StartDateExecName.Text;
            m_TaskInfo.Parm_EndDateExecName = txt_EndDateExecName.Text;
            m_TaskInfo.ParmIsEActive = chk_ParmActive.Checked;
            return result;
        }

        private void btn_OK_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_ManInvoke)
                {
                    // Any value other than 1 or 0 is reported as a failure.
                    switch (ManRun())
                    {
                        case 1: MessageBox.Show("人工执行命令发送成功", "提示"); break;
                        case 0: MessageBox.Show("任务接口不存在,人工执行失败", "提示"); break;
                        default: MessageBox.Show("人工执行失败,详情请查看异常日志", "提示"); break;
                    }
                    // In manual mode the dialog stays open, so the task can be run again with
                    // changed values.
                    return;
                }
                if (SaveParm() == -1)
                {
                    MessageBox.Show("保存失败,详情请查看异常日志", "提示");
                    return;
                }
                this.Close();
            }
            catch (Exception ex)
            {
                // Errors such as a repeated parameter name from GetExecParm are shown here, and
                // the dialog stays open.
                MessageBox.Show(ex.Message, "提示");
            }
        }

        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
