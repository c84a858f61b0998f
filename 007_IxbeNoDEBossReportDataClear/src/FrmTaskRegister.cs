using System;
using System.IO;
using System.Windows.Forms;
using IxbeNo.DE.BossReport.DataClear.Model;
using IxbeNo.DE.BossReport.DataClear.BLL;
using IxbeNo.DE.BossReport.DataClear.Core;

namespace IxbeNo.DE.BossReport.DataClear
{
    /// <summary>
    /// 注册任务(开发者模式): DLL任务(程序目录下实现ITaskEntry的模块)或脚本任务(存储过程)
    /// </summary>
    public partial class FrmTaskRegister : Form
    {
        SerMgr m_SerMgr;
        /// <summary>
        /// 注册成功后回调: 新任务
        /// </summary>
        Action<TaskInfo> m_Action;

        public FrmTaskRegister(SerMgr serMgr, Action<TaskInfo> action)
        {
            InitializeComponent();
            m_SerMgr = serMgr;
            m_Action = action;
            cmb_TaskType.Items.AddRange(new object[] { "DLL", "脚本" });
            cmb_TaskType.SelectedIndex = TaskType.DLL;
            foreach (string file in Directory.GetFiles(Application.StartupPath, "*.dll"))
                cmb_ModuleFileName.Items.Add(Path.GetFileName(file));
        }

        private void cmb_TaskType_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool isDLL = cmb_TaskType.SelectedIndex == TaskType.DLL;
            cmb_ModuleFileName.Enabled = isDLL;
            txt_ModuleInstanceName.Enabled = isDLL;
            txt_ExecProcedureName.Enabled = !isDLL;
        }

        /// <summary>
        /// 校验所填内容, 返回错误信息, 可注册时返回null
        /// </summary>
        public string Check()
        {
            if (string.IsNullOrWhiteSpace(txt_TaskName.Text))
                return "任务名称不能为空";
            if (cmb_TaskType.SelectedIndex == TaskType.Script)
                return string.IsNullOrWhiteSpace(txt_ExecProcedureName.Text) ? "存储过程名不能为空" : null;
            try
            {
                if (!TaskModuleFactory.InterfaceCanImplementation(cmb_ModuleFileName.Text, txt_ModuleInstanceName.Text))
                    return string.Format("{0} 未实现接口ITaskEntry", txt_ModuleInstanceName.Text);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return null;
        }

        private void btn_OK_Click(object sender, EventArgs e)
        {
            string err = Check();
            if (err != null)
            {
                MessageBox.Show(err, "提示");
                return;
            }
            byte taskType = (byte)cmb_TaskType.SelectedIndex;
            bool isDLL = taskType == TaskType.DLL;
            DTS_Task_Oper oper = new DTS_Task_Oper();
            int taskNo;
            TaskInfo taskInfo;
            if (oper.GetNewTaskNo(out taskNo) == -1
                || oper.InsertTask(taskNo, txt_TaskName.Text.Trim(), taskType, isDLL ? cmb_ModuleFileName.Text : null, isDLL ? txt_ModuleInstanceName.Text : null, isDLL ? null : txt_ExecProcedureName.Text, out taskInfo) != 1)
            {
                MessageBox.Show("注册失败,详情请查看异常日志", "提示");
                return;
            }
            m_SerMgr.AddTask(taskInfo);
            m_Action(taskInfo);
            this.Close();
        }

        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
