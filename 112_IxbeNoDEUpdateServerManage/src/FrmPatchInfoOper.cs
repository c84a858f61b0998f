using System;
using System.Drawing;
using System.Windows.Forms;

namespace IxbeNo.DE.Update.ServerManage
{
    /// <summary>
    /// Details of one patch from the patch platform, opened from a patch row's "详细" link;
    /// read-only.
    /// </summary>
    public class FrmPatchInfoOper : Form
    {
        /// <summary>
        /// Values are shown as given. Any type other than 1 is shown as a regular patch.
        /// </summary>
        public FrmPatchInfoOper(string patch_no, string patch_name, string prepatch_no, string publish_date, string patch_content, int type)
        {
            InitializeComponent();
            txt_PatchNo.Text = patch_no;
            txt_PatchName.Text = patch_name;
            txt_PrePatchNo.Text = prepatch_no;
            txt_PublishDate.Text = publish_date;
            // 0 常规补丁, 1 脚本补丁 (Sys_PatchInfo.patch_type)
            txt_PatchType.Text = type == 1 ? "脚本补丁" : "常规补丁";
            txt_Content.Text = patch_content;
        }

        private TextBox AddField(string caption, int y)
        {
            Label label = new Label() { Text = caption, Location = new Point(12, y + 3), AutoSize = true };
            // Every field is read-only, one 28-pixel row each (12, 40, 68…).
            TextBox box = new TextBox() { Location = new Point(100, y), Size = new Size(360, 21), ReadOnly = true };
            this.Controls.Add(label);
            this.Controls.Add(box);
            return box;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.txt_PatchNo = AddField("补丁号：", 12);
            this.txt_PatchName = AddField("补丁名称：", 40);
            this.txt_PrePatchNo = AddField("前置补丁号：", 68);
            this.txt_PublishDate = AddField("发布日期：", 96);
            this.txt_PatchType = AddField("补丁类型：", 124);
            this.Controls.Add(new Label() { Text = "补丁内容：", Location = new Point(12, 155), AutoSize = true });
            this.txt_Content = new TextBox() { Location = new Point(100, 152), Size = new Size(360, 150), Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
            this.Controls.Add(this.txt_Content);
            this.btn_Close = new Button() { Text = "关闭", Location = new Point(385, 312), Size = new Size(75, 23), DialogResult = DialogResult.OK };
            this.Controls.Add(this.btn_Close);
            this.AcceptButton = this.btn_Close;
            this.ClientSize = new Size(474, 347);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmPatchInfoOper";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "补丁详细信息";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private TextBox txt_PatchNo;
        private TextBox txt_PatchName;
        private TextBox txt_PrePatchNo;
        private TextBox txt_PublishDate;
        private TextBox txt_PatchType;
        private TextBox txt_Content;
        private Button btn_Close;
    }
}
