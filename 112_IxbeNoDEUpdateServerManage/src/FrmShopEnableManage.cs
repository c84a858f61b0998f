/*
 * Lists the shops that can take updates, with an enable check box for each, and saves a toggle as
 * soon as it is clicked. The constructor hooks a Load handler that fills the grid through
 * RefreshData, which can be called again to reload. Clicking a check box flips its value and
 * writes it back for that shop through TaskManage, using the shop id kept in the row's Tag.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using IxbeNo.DE.Update.BLL;

namespace IxbeNo.DE.Update.ServerManage
{
    public partial class FrmShopEnableManage : Form
    {

        public FrmShopEnableManage()
        {
            InitializeComponent();
            // The designer also hooks FrmShopEnableManage_Load_1, whose body is empty; the grid is
            // loaded through this handler.
            this.Load += new EventHandler(FrmShopEnableManage_Load);
        }

        void FrmShopEnableManage_Load(object sender, EventArgs e)
        {
            RefreshData();
        }




        public void RefreshData()
        {
            dgv_Shop.Rows.Clear();

            DataSet ds = null;
            // -1 shows an error message; any other value but 1 is treated as no data and leaves
            // the grid empty.
            int ret = TaskManage.SelectEnableUpdateShop(out ds);
            if (ret == -1) {
                MessageBox.Show("获取异常,详情请查看日志");
                return;
            }
            if (ret != 1) return;
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                string shopId = row["shopId"].ToString();
                string shopName = row["shopName"].ToString();
                // Only the string "1" counts as enabled; anything else, including DBNull (whose
                // ToString is empty), is shown unchecked.
                bool enableValue = row["enableStatus"].ToString() == "1" ? true : false;
                int index = dgv_Shop.Rows.Add();
                DataGridViewRow r = dgv_Shop.Rows[index];
                // The id kept in Tag is what the click handler sends when saving.
                r.Tag = shopId;
                r.Cells["shopId"].Value = shopId;
                r.Cells["shopName"].Value = shopName;
                r.Cells["enableStatus"].Value = enableValue;
            }
        }

        private void p_top_left_Paint(object sender, PaintEventArgs e)
        {

        }

        private void p_top_center_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// Embeds another form in p_center as a borderless child that fills the panel; TopLevel
        /// must be false before the form can be given a parent.
        /// </summary>
        public void PCenterNestForm(Form from)
        {
            from.FormBorderStyle = FormBorderStyle.None;
            from.TopLevel = false;
            from.Parent = this.p_center;
            from.ControlBox = false;
            from.Dock = DockStyle.Fill;
            from.Show();
        }

        private void p_Bottom_Paint(object sender, PaintEventArgs e)
        {
            Control ctrl = sender as Control;
            e.Graphics.DrawLine(Pens.DarkOliveGreen, 0, 0, ctrl.Width, 0);
        }

        private void dgv_Shop_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Commits the pending cell edit immediately so the cell value is current.
            DataGridView clickDgv = sender as DataGridView;
            if (clickDgv != null)
                clickDgv.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void dgv_Shop_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView clickDgv = sender as DataGridView;
            if (clickDgv != null && e.RowIndex >= 0)
            {
                if (clickDgv.Columns[e.ColumnIndex].Name == "enableStatus")
                {
                    DataGridViewCheckBoxCell chk = clickDgv.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewCheckBoxCell;
                    if (chk != null)
                    {
                        // The value is flipped in code because the column is read-only, so a click
                        // does not change it by itself.
                        bool isEnable = !Convert.ToBoolean(chk.Value);
                        chk.Value = isEnable;
                        string shopId = clickDgv.Rows[e.RowIndex].Tag.ToString();
                        // If saving fails, the box keeps its new state and only a message is
                        // shown.
                        if (TaskManage.ModifyShopUpdateEnable(shopId, isEnable) == -1)
                            MessageBox.Show("保存失败,详情请查看日志");
                    }
                }
            }
        }

        private void FrmShopEnableManage_Load_1(object sender, EventArgs e)
        {

        }


    }
}
