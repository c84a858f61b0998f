namespace IxbeNo.DE.BossReport.DataClear
{
    partial class TaskTimeSet
    {
        private void InitializeComponent()
        {
            this.lbl_Begin = new System.Windows.Forms.Label();
            this.dtp_Begin = new System.Windows.Forms.DateTimePicker();
            this.lbl_End = new System.Windows.Forms.Label();
            this.dtp_End = new System.Windows.Forms.DateTimePicker();
            this.rb_Spec = new System.Windows.Forms.RadioButton();
            this.txt_SpecTime = new System.Windows.Forms.TextBox();
            this.rb_Interval = new System.Windows.Forms.RadioButton();
            this.txt_IntervalStart = new System.Windows.Forms.TextBox();
            this.txt_IntervalStop = new System.Windows.Forms.TextBox();
            this.num_Interval = new System.Windows.Forms.NumericUpDown();
            this.lbl_Interval = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.num_Interval)).BeginInit();
            this.SuspendLayout();
            this.lbl_Begin.Location = new System.Drawing.Point(8, 12);
            this.lbl_Begin.Size = new System.Drawing.Size(90, 20);
            this.lbl_Begin.Text = "开始执行日期";
            this.dtp_Begin.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtp_Begin.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            this.dtp_Begin.Location = new System.Drawing.Point(100, 8);
            this.dtp_Begin.Size = new System.Drawing.Size(180, 21);
            this.lbl_End.Location = new System.Drawing.Point(8, 42);
            this.lbl_End.Size = new System.Drawing.Size(90, 20);
            this.lbl_End.Text = "到期执行日期";
            this.dtp_End.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtp_End.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            this.dtp_End.Location = new System.Drawing.Point(100, 38);
            this.dtp_End.Size = new System.Drawing.Size(180, 21);
            this.rb_Spec.Location = new System.Drawing.Point(8, 72);
            this.rb_Spec.Size = new System.Drawing.Size(90, 20);
            this.rb_Spec.Text = "规定时间";
            this.txt_SpecTime.Location = new System.Drawing.Point(100, 70);
            this.txt_SpecTime.Size = new System.Drawing.Size(260, 21);
            this.rb_Interval.Location = new System.Drawing.Point(8, 102);
            this.rb_Interval.Size = new System.Drawing.Size(90, 20);
            this.rb_Interval.Text = "间隔时间";
            this.txt_IntervalStart.Location = new System.Drawing.Point(100, 100);
            this.txt_IntervalStart.Size = new System.Drawing.Size(50, 21);
            this.txt_IntervalStop.Location = new System.Drawing.Point(156, 100);
            this.txt_IntervalStop.Size = new System.Drawing.Size(50, 21);
            this.num_Interval.Location = new System.Drawing.Point(212, 100);
            this.num_Interval.Maximum = new decimal(new int[] { 86400, 0, 0, 0 });
            this.num_Interval.Size = new System.Drawing.Size(70, 21);
            this.lbl_Interval.Location = new System.Drawing.Point(8, 128);
            this.lbl_Interval.Size = new System.Drawing.Size(360, 20);
            this.lbl_Interval.Text = "规定时间 HH:mm|HH:mm; 间隔时间 开始HH:mm 结束HH:mm 间隔(秒)";
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lbl_Begin, this.dtp_Begin, this.lbl_End, this.dtp_End, this.rb_Spec, this.txt_SpecTime, this.rb_Interval, this.txt_IntervalStart, this.txt_IntervalStop, this.num_Interval, this.lbl_Interval });
            this.Name = "TaskTimeSet";
            this.Size = new System.Drawing.Size(370, 150);
            ((System.ComponentModel.ISupportInitialize)(this.num_Interval)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lbl_Begin;
        private System.Windows.Forms.DateTimePicker dtp_Begin;
        private System.Windows.Forms.Label lbl_End;
        private System.Windows.Forms.DateTimePicker dtp_End;
        private System.Windows.Forms.RadioButton rb_Spec;
        private System.Windows.Forms.TextBox txt_SpecTime;
        private System.Windows.Forms.RadioButton rb_Interval;
        private System.Windows.Forms.TextBox txt_IntervalStart;
        private System.Windows.Forms.TextBox txt_IntervalStop;
        private System.Windows.Forms.NumericUpDown num_Interval;
        private System.Windows.Forms.Label lbl_Interval;
    }
}
