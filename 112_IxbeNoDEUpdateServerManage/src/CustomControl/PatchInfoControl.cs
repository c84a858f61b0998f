/*
 * Shows one patch entry as a selectable row with its name, publish date and a shortened two-line
 * description, and makes all such rows under one parent act as a single-choice group. The full
 * constructor wires clicks on the control and on each of its labels to check the radio button,
 * then fills the labels through Refresh. Checking the radio button raises CheckPatchInfoEvent with
 * the stored patch number and the displayed name, then unchecks the radio button of every sibling
 * PatchInfoControl. Clicking the details link raises CheckLinkDetailedEvent with the same data.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using IxbeNo.DE.Update.BLL;
using IxbeNo.DE.Update.Model;

namespace IxbeNo.DE.Update.ServerManage.CustomControl
{
    public class PatchInfoControl : UserControl
    {
        public PatchInfoControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Rows built at run time need this constructor; the parameterless one adds no click
        /// forwarding and keeps the designer's sample text.
        /// </summary>
        public PatchInfoControl(string patch_no, string patch_Name, string publish_date, string patch_content)
        {
            InitializeComponent();
            this.Click += (sender, e) =>
            {
                if (!rb_Check.Checked) rb_Check.Checked = true;
            };
            // Only controls added by InitializeComponent get the hook; LinkLabel derives from
            // Label, so clicking the details link also checks the row.
            foreach (Control item in this.Controls)
            {
                if (item is Label) ((Label)item).Click += (sender, e) =>
                {
                    if (!rb_Check.Checked) rb_Check.Checked = true;
                };
            }
            Refresh(patch_no, patch_Name, publish_date, patch_content);
        }
        private string _patch_no;
        public void Refresh(string patch_no, string patch_Name, string publish_date, string patch_content)
        {
            _patch_no = patch_no;
            lb_patch_name.Text = patch_Name;
            lb_publish_date.Text = publish_date;
            // Spaces are removed before the 5-character prefix is added, so the prefix counts
            // toward the length limits below.
            patch_content = "产品简介：" + patch_content.Replace(" ", "");
            // The first line holds up to 39 characters and the second up to 36 more, with '..'
            // added past 75; for example, 80 characters show as 39, a line break, the next 36,
            // then '..'.
            var patch_content_display = patch_content.Count() > 39 ? patch_content.Substring(0, 39) : patch_content;
            patch_content_display += "\r\n";
            if (patch_content.Count() > 39)
            {
                patch_content_display += patch_content.Substring(39, patch_content.Count() - 39 > 36 ? 36 : patch_content.Count() - 39);
                if (patch_content.Count() > 75) patch_content_display += "..";
            }

            lb_patch_content.Text = patch_content_display;
        }
        public delegate void CheckPatchInfo(object sender, CustomCheckPatchInfoArgs e);
        public event CheckPatchInfo CheckPatchInfoEvent;
        public event CheckPatchInfo CheckLinkDetailedEvent;
        private void rb_Check_CheckedChanged(object sender, EventArgs e)
        {
            if (!rb_Check.Checked)
                return;
            if (CheckPatchInfoEvent != null)
            {
                CustomCheckPatchInfoArgs args = new CustomCheckPatchInfoArgs()
                {
                    Patch_Name = lb_patch_name.Text,
                    Patch_No = _patch_no
                };
                CheckPatchInfoEvent(sender, args);
            }
            // Unchecking siblings keeps a single selection under the parent, so Parent must
            // already be set; each sibling's own handler returns early because it is now
            // unchecked.
            foreach (var item in this.Parent.Controls)
            {
                if (item == this) continue;
                if (item is PatchInfoControl)
                    ((PatchInfoControl)item).rb_Check.Checked = false;
            }
        }

        private void llb_Detailed_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (CheckLinkDetailedEvent != null)
            {
                CustomCheckPatchInfoArgs args = new CustomCheckPatchInfoArgs()
                {
                    Patch_Name = lb_patch_name.Text,
                    Patch_No = _patch_no
                };
                CheckLinkDetailedEvent(sender, args);
            }
        }

        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.rb_Check = new System.Windows.Forms.RadioButton();
            this.lb_1 = new System.Windows.Forms.Label();
            this.lb_2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lb_patch_content = new System.Windows.Forms.Label();
            this.llb_Detailed = new System.Windows.Forms.LinkLabel();
            this.lb_patch_name = new System.Windows.Forms.Label();
            this.lb_publish_date = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // rb_Check
            // 
            this.rb_Check.AutoSize = true;
            this.rb_Check.Location = new System.Drawing.Point(11, 34);
            this.rb_Check.Name = "rb_Check";
            this.rb_Check.Size = new System.Drawing.Size(14, 13);
            this.rb_Check.TabIndex = 0;
            this.rb_Check.TabStop = true;
            this.rb_Check.UseVisualStyleBackColor = true;
            this.rb_Check.CheckedChanged += new System.EventHandler(this.rb_Check_CheckedChanged);
            // 
            // lb_1
            // 
            this.lb_1.AutoSize = true;
            this.lb_1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lb_1.Location = new System.Drawing.Point(33, 16);
            this.lb_1.Name = "lb_1";
            this.lb_1.Size = new System.Drawing.Size(70, 12);
            this.lb_1.TabIndex = 1;
            this.lb_1.Text = "产品名称：";
            // 
            // lb_2
            // 
            this.lb_2.AutoSize = true;
            this.lb_2.Location = new System.Drawing.Point(292, 16);
            this.lb_2.Name = "lb_2";
            this.lb_2.Size = new System.Drawing.Size(65, 12);
            this.lb_2.TabIndex = 2;
            this.lb_2.Text = "发布时间：";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(423, 16);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(83, 12);
            this.label3.TabIndex = 3;
            this.label3.Text = "大小：824.25M";
            // 
            // lb_patch_content
            // 
            this.lb_patch_content.AutoSize = true;
            this.lb_patch_content.Location = new System.Drawing.Point(33, 43);
            this.lb_patch_content.Name = "lb_patch_content";
            this.lb_patch_content.Size = new System.Drawing.Size(65, 12);
            this.lb_patch_content.TabIndex = 4;
            this.lb_patch_content.Text = "产品简介：";
            // 
            // llb_Detailed
            // 
            this.llb_Detailed.AutoSize = true;
            this.llb_Detailed.Location = new System.Drawing.Point(477, 55);
            this.llb_Detailed.Name = "llb_Detailed";
            this.llb_Detailed.Size = new System.Drawing.Size(29, 12);
            this.llb_Detailed.TabIndex = 5;
            this.llb_Detailed.TabStop = true;
            this.llb_Detailed.Text = "详细";
            this.llb_Detailed.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llb_Detailed_LinkClicked);
            // 
            // lb_patch_name
            // 
            this.lb_patch_name.AutoSize = true;
            this.lb_patch_name.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lb_patch_name.Location = new System.Drawing.Point(98, 16);
            this.lb_patch_name.Name = "lb_patch_module";
            this.lb_patch_name.Size = new System.Drawing.Size(85, 12);
            this.lb_patch_name.TabIndex = 6;
            this.lb_patch_name.Text = "K3 食神餐饮 ";
            // 
            // lb_publish_date
            // 
            this.lb_publish_date.AutoSize = true;
            this.lb_publish_date.Location = new System.Drawing.Point(350, 16);
            this.lb_publish_date.Name = "lb_publish_date";
            this.lb_publish_date.Size = new System.Drawing.Size(65, 12);
            this.lb_publish_date.TabIndex = 7;
            this.lb_publish_date.Text = "2000.11.11";
            // 
            // PatchInfoControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lb_publish_date);
            this.Controls.Add(this.lb_patch_name);
            this.Controls.Add(this.llb_Detailed);
            this.Controls.Add(this.lb_patch_content);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lb_2);
            this.Controls.Add(this.lb_1);
            this.Controls.Add(this.rb_Check);
            this.Name = "PatchInfoControl";
            this.Size = new System.Drawing.Size(540, 85);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private RadioButton rb_Check;
        private Label lb_1;
        private Label lb_2;
        private Label label3;
        private Label lb_patch_content;
        private LinkLabel llb_Detailed;
        private Label lb_patch_name;
        private Label lb_publish_date;
    }
    /// <summary>
    /// Event data holding the patch number kept by Refresh and the name shown in the label.
    /// </summary>
    public class CustomCheckPatchInfoArgs : EventArgs
    {
        /// <summary>
        /// 产品编码
        /// </summary>
        private string patch_no;
        public string Patch_No
        {
            get { return patch_no; }
            set { patch_no = value; }
        }
        /// <summary>
        /// 产品名称
        /// </summary>
        private string patch_name;
        public string Patch_Name
        {
            get { return patch_name; }
            set { patch_name = value; }
        }
    }
}
