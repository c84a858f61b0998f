using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace IxbeNo.DE.Update.ServerManage.CustomControl
{
    public delegate void PageChangedEventHander(object sender, PageChangedEventArgs e);

    /// <summary>
    /// Pager under a list: first / previous / next / last, a page box with a jump button, and the
    /// counts. It holds no rows itself: each page change raises OnPageChanged with the page index
    /// and size, and the form fills its rows from that.
    /// </summary>
    public class PagerControl : UserControl
    {
        /// <summary>
        /// pageIndex is 1-based, and GoPage keeps it within 1..PageCount.
        /// </summary>
        private int pageIndex = 1;
        private int pageSize = 10;
        private int recordCount = 0;

        public event PageChangedEventHander OnPageChanged;

        public PagerControl()
        {
            InitializeComponent();
        }

        [DefaultValue(1)]
        public int PageIndex
        {
            get { return pageIndex; }
            // The setters neither clamp, redraw nor raise OnPageChanged. DrawControl does all
            // three.
            set { pageIndex = value; }
        }

        [DefaultValue(10)]
        public int PageSize
        {
            get { return pageSize; }
            set { pageSize = value; }
        }

        [DefaultValue(0)]
        public int RecordCount
        {
            get { return recordCount; }
            set { recordCount = value; }
        }

        /// <summary>
        /// Text of the jump button.
        /// </summary>
        public string JumpText
        {
            get { return btn_Go.Text; }
            set { btn_Go.Text = value; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ShowState();
        }

        public int PageCount
        {
            // Never below 1, so an empty list shows page 1 of 1. For example, 25 records at 10 per
            // page give (25 + 9) / 10 = 3.
            get { return pageSize <= 0 || recordCount <= 0 ? 1 : (recordCount + pageSize - 1) / pageSize; }
        }

        /// <summary>
        /// Takes a new record count, goes to page 1 and raises OnPageChanged. May be called from a
        /// worker thread: the pager's own controls are updated on the UI thread, the event is
        /// raised on the caller's thread.
        /// </summary>
        public void DrawControl(int count)
        {
            recordCount = count;
            GoPage(1);
        }

        private void GoPage(int index)
        {
            // Clamped: 0 becomes 1, and a typed 99 with 3 pages becomes 3.
            pageIndex = Math.Max(1, Math.Min(index, PageCount));
            // Invoke needs a created handle. The event below is raised on the calling thread
            // either way.
            if (InvokeRequired && IsHandleCreated)
                Invoke(new Action(ShowState));
            else
                ShowState();
            // Raised even when the page is unchanged, so Go on the current page reloads it.
            if (OnPageChanged != null)
                OnPageChanged(this, new PageChangedEventArgs() { PageIndex = pageIndex, PageSize = pageSize });
        }

        private void ShowState()
        {
            lb_Info.Text = string.Format("共{0}条 每页{1}条 第{2}/{3}页", recordCount, pageSize, pageIndex, PageCount);
            txt_Page.Text = pageIndex.ToString();
            btn_First.Enabled = btn_Prev.Enabled = pageIndex > 1;
            btn_Next.Enabled = btn_Last.Enabled = pageIndex < PageCount;
        }

        private void btn_Go_Click(object sender, EventArgs e)
        {
            int index;
            // Text that is not a number puts back the current page. Numbers out of range are
            // clamped by GoPage.
            if (int.TryParse(txt_Page.Text.Trim(), out index))
                GoPage(index);
            else
                txt_Page.Text = pageIndex.ToString();
        }

        private void InitializeComponent()
        {
            this.lb_Info = new Label();
            this.btn_First = new Button();
            this.btn_Prev = new Button();
            this.btn_Next = new Button();
            this.btn_Last = new Button();
            this.txt_Page = new TextBox();
            this.btn_Go = new Button();
            this.SuspendLayout();
            this.lb_Info.AutoSize = true;
            this.lb_Info.Location = new System.Drawing.Point(6, 8);
            this.lb_Info.Text = "共0条 每页10条 第1/1页";
            SetButton(this.btn_First, "首页", 170, (s, e) => GoPage(1));
            SetButton(this.btn_Prev, "上一页", 218, (s, e) => GoPage(pageIndex - 1));
            SetButton(this.btn_Next, "下一页", 266, (s, e) => GoPage(pageIndex + 1));
            SetButton(this.btn_Last, "尾页", 314, (s, e) => GoPage(PageCount));
            this.txt_Page.Location = new System.Drawing.Point(364, 4);
            this.txt_Page.Size = new System.Drawing.Size(36, 21);
            this.txt_Page.Text = "1";
            SetButton(this.btn_Go, "Go", 402, btn_Go_Click);
            this.Controls.AddRange(new Control[] { lb_Info, btn_First, btn_Prev, btn_Next, btn_Last, txt_Page, btn_Go });
            this.Name = "PagerControl";
            this.Size = new System.Drawing.Size(594, 29);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void SetButton(Button button, string text, int x, EventHandler click)
        {
            button.Location = new System.Drawing.Point(x, 3);
            button.Size = new System.Drawing.Size(46, 23);
            button.Text = text;
            button.Click += click;
        }

        private Label lb_Info;
        private Button btn_First;
        private Button btn_Prev;
        private Button btn_Next;
        private Button btn_Last;
        private TextBox txt_Page;
        private Button btn_Go;
    }
}
