/*
 * Pairs a DataTable with a table name string.
 */
namespace IxbeNo.DE.Exchange.Model
{
    public class PosData
    {
        public System.Data.DataTable data;
        public string tableName;
    }
}
