/*
 * Carries the same task fields as DownloadData, but holds a long tableRowVersion where
 * DownloadData holds a DataTable.
 */
namespace IxbeNo.DE.Exchange.Model
{
    public class DownloadDataRequest
    {
        public string task_Table;

        public int task_seq;

        public string task_Action;

        public string task_Discription;

        public string task_Target_Type;

        public long tableRowVersion;
    }
}
