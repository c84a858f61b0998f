/*
 * Carries one task's sequence, action and target type, plus a row version, alongside a DataTable.
 */
using System.Data;

namespace IxbeNo.DE.Exchange.Model
{
    public class ExchangeData
    {
        public int task_seq;

        public string task_Action;

        public DataTable data;

        public string task_Target_Type;

        public long RowVersion;
    }
}
