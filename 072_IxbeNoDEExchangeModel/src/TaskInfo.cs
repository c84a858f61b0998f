/*
 * Holds a task's ID, table, table key, a second key string and an action as properties.
 */
namespace IxbeNo.DE.Exchange.Model
{
    public class TaskInfo
    {
        public int FTASK_ID { set; get; }

        public string FTASK_TABLE { set; get; }

        public string FTASK_TABLE_PK { get; set; }

        public string TaskTabePK { get; set; }

        public string TaskAction { get; set; }
    }
}
