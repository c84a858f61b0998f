/*
 * Dialog for the DBExchange connection string. The constructor splits the saved string into
 * server, database, user and password boxes. ConnectionString builds a new string from those
 * boxes, and Save writes it back through ConfigHelper. The check button only asks DTS_Task_Oper
 * whether a database with the typed name exists.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using IxbeNo.DE.BossReport.DataClear.BLL;
using IxbeNo.DE.Untils;

namespace IxbeNo.DE.BossReport.DataClear
{
    /// <summary>
    /// 系统配置: 数据库连接(连接字符串 DBExchange)
    /// </summary>
    public partial class FrmAppConfigSet : Form
    {
        public FrmAppConfigSet()
        {
            InitializeComponent();
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            // A missing or unreadable saved string is swallowed, and the boxes then show the
            // builder's empty defaults.
            try
            {
                builder.ConnectionString = ConfigHelper.GetConnectionString("DBExchange");
            }
            catch (Exception)
            {
            }
            txt_Server.Text = builder.DataSource;
            txt_DataBase.Text = builder.InitialCatalog;
            txt_User.Text = builder.UserID;
            txt_Password.Text = builder.Password;
        }

        /// <summary>
        /// 由界面所填内容生成连接字符串
        /// </summary>
        public string ConnectionString
        {
            get
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                // Server, database and user are trimmed. The password is not, so its leading or
                // trailing spaces are kept.
                builder.DataSource = txt_Server.Text.Trim();
                builder.InitialCatalog = txt_DataBase.Text.Trim();
                builder.UserID = txt_User.Text.Trim();
                builder.Password = txt_Password.Text;
                // Only these four keys go into the result. Other keywords in the saved string are
                // not carried over.
                return builder.ConnectionString;
            }
        }

        private void btn_Check_Click(object sender, EventArgs e)
        {
            // Checked through the connection in use; a saved change takes effect after a restart.
            switch (new DTS_Task_Oper().ExistDataBase(txt_DataBase.Text.Trim()))
            {
                // A result of 1 means the database exists and 0 means it does not. Any other value
                // is reported as a connection failure.
                case 1: MessageBox.Show("数据库存在", "提示"); break;
                case 0: MessageBox.Show("数据库不存在", "提示"); break;
                default: MessageBox.Show("数据库连接失败,详情请查看异常日志", "提示"); break;
            }
        }

        private void btn_OK_Click(object sender, EventArgs e)
        {
            // Saving does not run the check first, so an unreachable server can still be stored.
            ConfigHelper.SetConnectionString("DBExchange", ConnectionString);
            MessageBox.Show("保存成功,重启程序后生效", "提示");
            this.Close();
        }

        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
