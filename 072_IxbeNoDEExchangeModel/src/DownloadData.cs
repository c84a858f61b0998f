/*
 * Plain data holder that pairs a task's table, sequence, action, description and target type with
 * a DataTable.
 */
namespace IxbeNo.DE.Exchange.Model
{
    public class DownloadData
    {
        public string task_Table;

        public int task_seq;

        public string task_Action;

        public string task_Discription;

        public System.Data.DataTable data;

        public string task_Target_Type;
    }
}
