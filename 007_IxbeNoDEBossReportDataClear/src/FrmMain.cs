/*
 * Main window that starts and stops a SerMgr service manager and shows its tasks in a grid. At
 * load, each task becomes a checked node in one of two trees, by task type, and checking a leaf
 * node adds that task's row to the grid while unchecking removes it. Every action finds its task
 * again through the row's hidden TaskNo cell: toolbar actions use rows whose CheckTask box is
 * ticked, and context-menu actions use the selected row. The row-update method and the two log
 * methods are handed to FrmHelper.LoadFun. The grid's check states are saved to the app setting
 * "CheckState" on exit and restored at the next load.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using IxbeNo.DE.BossReport.DataClear.Model;
using IxbeNo.DE.BossReport.DataClear.Core;
using IxbeNo.DE.BossReport.DataClear.Interface;
using System.Drawing;
using IxbeNo.DE.Utils;
using IxbeNo.DE.Untils;
using IxbeNo.DE.BossReport.DataClear.BLL;
using System.Linq;

namespace IxbeNo.DE.BossReport.DataClear
{
    public partial class FrmMain : Form
    {
        /// <summary>
        /// Created in the Load handler, not the constructor, so it is null until the form has
        /// loaded; btn_Stop_Click checks for that.
        /// </summary>
        SerMgr m_SerMgr;
        /// <summary>
        /// Whether the service manager has been started; LoadBtnEnabled reads it to pick which
        /// controls are usable.
        /// </summary>
        bool isStart = false;
        /// <summary>
        /// Stays true until the user confirms closing. After that, FrmMain_FormClosing does
        /// nothing, so the form closing again during Application.Exit does not ask a second time.
        /// </summary>
        bool isRun = true;
        public FrmMain()
        {
            InitializeComponent();
            // Registered in the constructor, before Load creates the manager and fills the grid.
            FrmHelper.LoadFun(ThrdInfoShow, TaskLogShow, ErrorLogShow);
            Load += (sender, e) =>
            {
                LoadBtnEnabled();
                m_SerMgr = new SerMgr();
                // Adds the CheckTask column with a header-click callback that copies the header's
                // check state to every row. Rows are compared by string form, e.g. "True" against
                // "True", so rows that already match are left alone.
                dgv_Thrds.AddCheckBoxColumn("CheckTask", "", 0, 50, (s, p) =>
                {
                    foreach (DataGridViewRow dr in dgv_Thrds.Rows)
                    {
                        if (p.CheckedState.ToString() != dr.Cells["CheckTask"].Value.ToString())
                        {
                            dr.Cells["CheckTask"].ReadOnly = true;
                            dr.Cells["CheckTask"].Value = p.CheckedState;
                            dr.Cells["CheckTask"].ReadOnly = false;
                        }
                    }
                });
                // The order matters. Checking each tree node runs tv_AfterCheck, which needs
                // m_SerMgr and writes the CheckTask cell, so both must exist first. SetCheck runs
                // last so the saved states have rows to apply to.
                LoadTree();
                TreeHide();
                SetCheck(ConfigHelper.GetAppSetting("CheckState"));
            };           
        }
        /// <summary>
        /// Rebuilds both trees as flat lists of nodes tagged with their TaskInfo. Setting Checked
        /// after the node is added raises AfterCheck, which is what creates each task's grid row.
        /// </summary>
        void LoadTree()
        {
            this.tv_DLL.Nodes.Clear();
            this.tv_DLL.CheckBoxes = true;
            foreach (TaskInfo task in m_SerMgr.GetTaskInfoByTaskType(Model.TaskType.DLL))
            {
                var t = task;
                TreeNode treeNode = new TreeNode(t.TaskName);
                treeNode.Tag = t;
                this.tv_DLL.Nodes.Add(treeNode);
                treeNode.Checked = true;
            }
            this.tv_DLL.ExpandAll();

            this.tv_Script.Nodes.Clear();
            this.tv_Script.CheckBoxes = true;
            foreach (TaskInfo task in m_SerMgr.GetTaskInfoByTaskType(Model.TaskType.Script))
            {
                var t = task;
                TreeNode treeNode = new TreeNode(t.TaskName);
                treeNode.Tag = t;
                this.tv_Script.Nodes.Add(treeNode);
                treeNode.Checked = true;
            }
            this.tv_Script.ExpandAll();
        }
        /// <summary>
        /// The left panel is shown only when both trees have nodes. For example, 3 DLL tasks and 0
        /// script tasks hide it.
        /// </summary>
        void TreeHide()
        {
            if (this.tv_DLL.Nodes.Count <= 0 || this.tv_Script.Nodes.Count <= 0)
                p_Left.Hide();
            else
                p_Left.Visible = true;
        }
        /// <summary>
        /// Applies one of two opposite control states: before start only Start is usable, and after
        /// start Stop and all task actions are usable. BeginInvoke queues the change on the UI
        /// thread, so it takes effect after the current handler returns.
        /// </summary>
        void LoadBtnEnabled()
        {
            if (!this.isStart)
            {
                this.BeginInvoke((System.Action)(() =>
                {
                    tsbtn_Start.Enabled = true;
                    启动ToolStripMenuItem.Enabled = true;
                    tsbtn_Stop.Enabled = false;
                    关闭ToolStripMenuItem.Enabled = false;
                    tsbtn_Enable.Enabled = false;
                    tsbtn__Forbid.Enabled = false;
                    启动任务ToolStripMenuItem.Enabled = false;
                    禁用任务ToolStripMenuItem.Enabled = false;
                    tsbtn_TaskConfig.Enabled = false;
                    contextMenuThrd.Enabled = false;
                    配置任务ToolStripMenuItem1.Enabled = false;

                }));
            }
            else if (this.isStart == true)
            {
                this.BeginInvoke((System.Action)(() =>
                {
                    tsbtn_Start.Enabled = false;
                    启动ToolStripMenuItem.Enabled = false;
                    tsbtn_Stop.Enabled = true;
                    关闭ToolStripMenuItem.Enabled = true;
                    tsbtn_Enable.Enabled = true;
                    tsbtn__Forbid.Enabled = true;
                    启动任务ToolStripMenuItem.Enabled = true;
                    禁用任务ToolStripMenuItem.Enabled = true;
                    tsbtn_TaskConfig.Enabled = true;
                    contextMenuThrd.Enabled = true;
                    配置任务ToolStripMenuItem1.Enabled = true;

                }));
            }
        }

        /// <summary>
        /// Wired both to FormClosing and to the exit menu item, so e may be a plain EventArgs.
        /// Cancel is set only when e really is FormClosingEventArgs. On Yes it saves check states,
        /// stops the manager and exits.
        /// </summary>
        private void FrmMain_FormClosing(object sender, EventArgs e)
        {
            if (isRun)
            {
                if (MessageBox.Show("是否确定关闭程序", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    this.isRun = false;
                    ConfigHelper.SetAppSetting("CheckState", this.GetCheck());
                    m_SerMgr.Stop();
                    Application.Exit();
                }
                else
                {
                    if (e is FormClosingEventArgs)
                        ((FormClosingEventArgs)e).Cancel = true;
                }
            }
        }

        /// <summary>
        /// The flag is set before LoadBtnEnabled runs, so the started layout is applied.
        /// </summary>
        private void btn_Start_Click(object sender, EventArgs e)
        {
            this.isStart = true;
            m_SerMgr.Start();
            this.LoadBtnEnabled();
        }

        private void btn_Stop_Click(object sender, EventArgs e)
        {
            if (m_SerMgr != null)
                m_SerMgr.Stop();
            this.isStart = false;
            this.LoadBtnEnabled();
        }

        /// <summary>
        /// A node with children passes its state down to them. A leaf node adds a row when checked
        /// and removes matching rows when unchecked. Inactive tasks get a light gray row, and any
        /// type other than DLL is shown as the script label.
        /// </summary>
        private void tv_AfterCheck(object sender, TreeViewEventArgs e)
        {
            var treeNode = e.Node;
            if (treeNode.Nodes.Count>0)
            {
                treeNode.Nodes.OfType<TreeNode>().ToList().ForEach(p => 
                {
                    if (p.Checked != treeNode.Checked)
                        p.Checked = treeNode.Checked;
                });
                Console.WriteLine(treeNode.Checked);
            }
            else
            {
                if (treeNode.Checked)
                {
                    TaskInfo taskInfo = treeNode.Tag as TaskInfo;
                    int index = dgv_Thrds.Rows.Add();
                    DataGridViewRow dgvr_Thrd = dgv_Thrds.Rows[index];
                    dgvr_Thrd.Cells["TaskNo"].Value = taskInfo.TaskNo;
                    dgvr_Thrd.Cells["TaskName"].Value = taskInfo.TaskName;
                    dgvr_Thrd.Cells["TaskType"].Value = taskInfo.TaskType == (int)Model.TaskType.DLL ? "DLL" : "脚本";
                    var sls = m_SerMgr.Get_Sate_LastRunTime_LastEx(taskInfo.TaskNo);
                    dgvr_Thrd.Cells["state"].Value = sls.Item1;
                    dgvr_Thrd.Cells["LastChangeTime"].Value = sls.Item2;
                    dgvr_Thrd.Cells["LastException"].Value = sls.Item3;
                    dgvr_Thrd.Cells["CheckTask"].Value = false;
                    if (!taskInfo.TaskIsEActive)
                        dgvr_Thrd.DefaultCellStyle.BackColor = Color.LightGray;
                }
                else
                {
                    // Walks backwards so that removing a row does not shift the rows not yet
                    // visited.
                    for (int i = dgv_Thrds.Rows.Count - 1; i >= 0; i--)
                    {
                        DataGridViewRow dr = dgv_Thrds.Rows[i];
                        if (dr.Cells["TaskNo"].Value.ToString() == (((TaskInfo)treeNode.Tag).TaskNo.ToString()))
                            dgv_Thrds.Rows.Remove(dr);
                    }
                }
            }
        }
        /// <summary>
        /// Collects rows whose CheckTask value reads "True"; a null value counts as unchecked. When
        /// none are ticked it shows a prompt and returns an empty array, and callers stop on length
        /// 0.
        /// </summary>
        private DataGridViewRow[] GetCheckRow()
        {
            List<DataGridViewRow> drList = new List<DataGridViewRow>();
            foreach (DataGridViewRow dr in dgv_Thrds.Rows)
            {
                if (dr.Cells["CheckTask"].Value != null && dr.Cells["CheckTask"].Value.ToString() == "True")
                    drList.Add(dr);
            }
            if (!(drList.Count > 0))
                MessageBox.Show("请勾选要操作的数据", "提示", MessageBoxButtons.OK);
            return drList.ToArray();
        }
        /// <summary>
        /// Uses the grid selection, not the check boxes. MultiSelect is off, so there is at most
        /// one selected row. Returns null after a prompt when nothing is selected.
        /// </summary>
        private DataGridViewRow GetCheckFirstRow()
        {
            DataGridViewRow dr = null;
            if (dgv_Thrds.SelectedRows.Count > 0)
            {
                dr = dgv_Thrds.SelectedRows[0];
            }
            else
                MessageBox.Show("请选中要操作的行");
            return dr;
        }
        /// <summary>
        /// Updates the row with a matching TaskNo and ignores unknown task numbers. A null or empty
        /// argument leaves its cell unchanged, and state is written only when it differs. The
        /// exception text is prefixed with the current time, as "yyyy-MM-dd HH:mm:ss,message".
        /// </summary>
        void ThrdInfoShow(string taskNo, string state, DateTime? lastTime, string ex)
        {
            DataGridViewRow dr = GetRowByTaskNo(taskNo);
            if (dr == null)
                return;
            if (!string.IsNullOrEmpty(state))
            {
                if (dr.Cells["state"].Value == null || dr.Cells["state"].Value.ToString() != state)
                    dr.Cells["state"].Value = state;
            }
            if (lastTime.HasValue)
            {
                dr.Cells["LastChangeTime"].Value = lastTime.Value.ToString("yyyy-MM-dd HH:mm:ss");
            }
            if (!string.IsNullOrEmpty(ex))
            {
                dr.Cells["LastException"].Value = string.Format("{0},{1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ex);
            }
        }
        /// <summary>
        /// Appends through BeginInvoke. Once the box holds more than 1000 lines it is cleared
        /// entirely, not trimmed, before the new line is added.
        /// </summary>
        void TaskLogShow(string content)
        {
            this.rtb_TaskLog.BeginInvoke((Action)(() =>
            {
                if (this.rtb_TaskLog.Lines.Length > 1000)
                    this.rtb_TaskLog.Clear();
                this.rtb_TaskLog.AppendText(content + "\r\n");
                this.rtb_TaskLog.ScrollToCaret();
            }));
        }
        /// <summary>
        /// Same cap-and-append behaviour as TaskLogShow, for the error box.
        /// </summary>
        void ErrorLogShow(string content)
        {
            this.rtb_ErrorLog.BeginInvoke((Action)(() =>
            {
                if (this.rtb_ErrorLog.Lines.Length > 1000)
                    this.rtb_ErrorLog.Clear();
                this.rtb_ErrorLog.AppendText(content + "\r\n");
                this.rtb_ErrorLog.ScrollToCaret();
            }));
        }
        /// <summary>
        /// Matches TaskNo by string. Any exception during the scan, such as a null TaskNo cell, is
        /// swallowed and ends the search with the row found so far, usually null.
        /// </summary>
        private DataGridViewRow GetRowByTaskNo(string taskNo)
        {
            DataGridViewRow dr = null;
            try
            {
                foreach (DataGridViewRow drRow in dgv_Thrds.Rows)
                {
                    if (drRow.Cells["TaskNo"].Value.ToString() == taskNo)
                    {
                        dr = drRow;
                        break;
                    }
                }
            }
            catch (Exception)
            {

            }
            return dr;
        }
        private void tsbtn_Config_Click(object sender, EventArgs e)
        {
            new FrmAppConfigSet().ShowDialog();
        }

        /// <summary>
        /// One ticked row opens the single-task dialog, which can recolour that row. Several ticked
        /// rows open the batch dialog with all their TaskInfos and m_SerMgr.WaitCancel.
        /// </summary>
        private void tsbtn_TaskConfig_Click(object sender, EventArgs e)
        {
            var drs = GetCheckRow();
            if (!(drs.Length > 0))
                return;
            if (drs.Length == 1)
            {
                Task_Config(drs[0]);
            }
            else
            {
                TaskInfo[] taskInfos = new TaskInfo[drs.Length];
                for (int i = 0; i < drs.Length; i++)
                {
                    var dr = drs[i];
                    int tNo = Convert.ToInt32(dr.Cells["TaskNo"].Value);
                    taskInfos[i] = m_SerMgr.GetTaskInfoByTaskNo(tNo);
                }
                new FrmBatchTaskConfigSet(taskInfos, m_SerMgr.WaitCancel).ShowDialog();
            }
        }

        /// <summary>
        /// The dialog's callback receives the active flag and a task number: it colours the row
        /// white or light gray and passes the number to m_SerMgr.WaitCancel.
        /// </summary>
        void Task_Config(DataGridViewRow dr)
        {
            int tNo = Convert.ToInt32(dr.Cells["TaskNo"].Value);//获取TaskNo
            TaskInfo taskInfo = m_SerMgr.GetTaskInfoByTaskNo(tNo);
            if (taskInfo == null)
            {
                MessageBox.Show("没有找到指定任务");
                return;
            }
            new FrmTaskConfigSet(taskInfo, (b, tNo1) =>
            {
                Color BackColor = b ? Color.White : Color.LightGray;
                if (dr.DefaultCellStyle.BackColor != BackColor)
                    dr.DefaultCellStyle.BackColor = BackColor;
                m_SerMgr.WaitCancel(tNo1);
            }).ShowDialog();
        }

        /// <summary>
        /// true selects manual execution in the parameter dialog.
        /// </summary>
        private void menu_ManualInvoke_Click(object sender, EventArgs e)
        {
            ConfigParm(true);
        }

        private void menu_Config_Click(object sender, EventArgs e)
        {
            DataGridViewRow dgrvr;
            if ((dgrvr = GetCheckFirstRow()) != null)
                Task_Config(dgrvr);
        }

        private void tsBtn_ManualSend_Click(object sender, EventArgs e)
        {
            ConfigParm(true);
        }

        private void tsbtn_Enable_Click(object sender, EventArgs e)
        {
            BatchActivethrd(true);
        }
        private void tsbtn__Forbid_Click(object sender, EventArgs e)
        {
            BatchActivethrd(false);
        }
        /// <summary>
        /// Applies the state to each ticked row in turn. A task that cannot be found shows its own
        /// prompt without stopping the others.
        /// </summary>
        private void BatchActivethrd(bool isEActive)
        {
            var drs = GetCheckRow();
            if (!(drs.Length > 0))
                return;
            foreach (var dr in drs)
            {
                Activethrd(dr, isEActive);
            }
        }
        /// <summary>
        /// Does nothing when the task already has the requested state. Otherwise it updates the
        /// in-memory TaskInfo and the row colour, stores 1 or 0 through
        /// DTS_Task_Oper.UpdateTaskActive, and then refreshes the state, time and exception cells
        /// from the manager.
        /// </summary>
        private void Activethrd(DataGridViewRow dr, bool isEActive)
        {
            int tNo = Convert.ToInt32(dr.Cells["TaskNo"].Value);//获取TaskNo
            TaskInfo taskInfo = m_SerMgr.GetTaskInfoByTaskNo(tNo);
            if (taskInfo == null)
            {
                MessageBox.Show("没有找到指定任务");
                return;
            }
            if (taskInfo.TaskIsEActive == isEActive)
                return;
            taskInfo.TaskIsEActive = isEActive;
            dr.DefaultCellStyle.BackColor = taskInfo.TaskIsEActive ? Color.White : Color.LightGray;
            DTS_Task_Oper task_Oper = new DTS_Task_Oper();
            task_Oper.UpdateTaskActive(taskInfo.Task_ID, taskInfo.TaskIsEActive ? 1 : 0);
            var sls = m_SerMgr.Get_Sate_LastRunTime_LastEx(taskInfo.TaskNo);
            dr.Cells["state"].Value = sls.Item1;
            dr.Cells["LastChangeTime"].Value = sls.Item2;
            dr.Cells["LastException"].Value = sls.Item3;
        }

        /// <summary>
        /// Opens the developer registration dialog. Its callback places a new task's node in the
        /// tree for its type. Checking the node adds its grid row through tv_AfterCheck, and
        /// TreeHide then rechecks whether the left panel should show.
        /// </summary>
        private void 注册任务ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new FrmTaskRegister(m_SerMgr, (Action<TaskInfo>)((taskInfo) => {
                if (taskInfo == null)
                    return;
                TreeNode TaskNode = new TreeNode(taskInfo.TaskName);
                TaskNode.Tag = taskInfo;
                switch (taskInfo.TaskType)
                {
                    case (int)Model.TaskType.DLL:
                        this.tv_DLL.Nodes.Add(TaskNode);
                        break;
                    case (int)Model.TaskType.Script:
                        this.tv_Script.Nodes.Add(TaskNode);
                        break;
                    default:
                        break;
                }
                TaskNode.Checked = true;
                TreeHide();
            })).ShowDialog();
        }

        private void menu_Enable_Click(object sender, EventArgs e)
        {
            DataGridViewRow dgrvr;
            if ((dgrvr = GetCheckFirstRow()) != null)
                Activethrd(dgrvr, true);
        }

        private void menu_Forbid_Click(object sender, EventArgs e)
        {
            DataGridViewRow dgrvr;
            if ((dgrvr = GetCheckFirstRow()) != null)
                Activethrd(dgrvr, false);
        }

        private void menu_ConfigParm_Click(object sender, EventArgs e)
        {
            ConfigParm(false);
        }
        /// <summary>
        /// Uses the selected row's task. The flag and m_SerMgr.ManRun are passed to the parameter
        /// dialog; false opens it for configuration only.
        /// </summary>
        private void ConfigParm(bool manInvoke)
        {
            DataGridViewRow dgrvr;
            if ((dgrvr = GetCheckFirstRow()) != null)
            {
                int tNo = Convert.ToInt32(dgrvr.Cells["TaskNo"].Value);
                new FrmTaskParmConfig(m_SerMgr.GetTaskInfoByTaskNo(tNo), manInvoke, m_SerMgr.ManRun).ShowDialog();
            }
        }
        #region 托盘功能
        /// <summary>
        /// Minimizing hides the window and shows the tray icon with a balloon tip. Any other size
        /// change hides the icon.
        /// </summary>
        private void MainForm_SizeChanged(object sender, EventArgs e)
        {
            if (this.WindowState == FormWindowState.Minimized)
            {
                this.Visible = false;
                this.notifyIcon.Visible = true;
                this.notifyIcon.ShowBalloonTip(3, "提示", "系统仍在运行！\n如要打开，请双击图标", ToolTipIcon.Info);
            }
            else
            {
                this.notifyIcon.Visible = false;
            }
        }
        /// <summary>
        /// Restores the hidden window; ShowMenuItem_Click does the same from the tray menu.
        /// </summary>
        private void notifyIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            this.Visible = true;
            this.WindowState = FormWindowState.Normal;
        }
        private void ShowMenuItem_Click(object sender, EventArgs e)
        {
            this.Visible = true;
            this.WindowState = FormWindowState.Normal;
        }
        /// <summary>
        /// Right-click opens the tray menu at the cursor position.
        /// </summary>
        private void notifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
                contextMenuStrip1.Show(Control.MousePosition.X, Control.MousePosition.Y);
        }
        /// <summary>
        /// Close raises FormClosing, so exiting from the tray still asks for confirmation.
        /// </summary>
        private void ExitMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        #endregion

        /// <summary>
        /// Serialises each row as "TaskNo:Checked|". For example, task 3 ticked and task 7 not
        /// gives "3:True|7:False|".
        /// </summary>
        private string GetCheck()
        {
            StringBuilder result = new StringBuilder();
            foreach (DataGridViewRow dr in dgv_Thrds.Rows)
            {
                result.AppendFormat("{0}:{1}|", dr.Cells["TaskNo"].Value, dr.Cells["CheckTask"].Value);
            }
            return result.ToString();
        }
        /// <summary>
        /// Parses the GetCheck format back into a map. Entries without two parts, or that fail int
        /// or bool parsing, are skipped, and a later duplicate TaskNo overrides an earlier one.
        /// Rows whose TaskNo is absent keep their current value.
        /// </summary>
        private void SetCheck(string strCheck)
        {
            if (string.IsNullOrEmpty(strCheck))
                return;
            string[] checkArrs = strCheck.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            Dictionary<int, bool> result = new Dictionary<int, bool>();
            foreach (var check in checkArrs)
            {
                var checkArr = check.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                if (checkArr.Length < 2)
                    continue;
                int k = 0;
                bool v = false;
                if (!(int.TryParse(checkArr[0], out k) && bool.TryParse(checkArr[1], out v)))
                    continue;
                result[k] = v;
            }
            if (!(result.Count > 0))
                return;
            foreach (DataGridViewRow dr in dgv_Thrds.Rows)
            {
                int TaskNo = Convert.ToInt32(dr.Cells["TaskNo"].Value);
                if (!result.ContainsKey(TaskNo))
                    continue;               
                dr.Cells["CheckTask"].Value = result[TaskNo];
            }
        }

        /// <summary>
        /// Commits a check-box click at once, so the cell Value changes immediately. Without this,
        /// GetCheckRow and the header callback would read the old value until the current cell
        /// changed.
        /// </summary>
        private void dgv_Thrds_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            if (dgv_Thrds.IsCurrentCellDirty)
            {
                dgv_Thrds.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }
    }
}
