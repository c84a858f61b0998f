/*
 * Describes one task entry by its ID, sequence, table, table name and key, action, SQL text,
 * forbid flag, description and target type; these are public fields with no behaviour.
 */
namespace IxbeNo.DE.Exchange.Model
{
    public class ExChangeDataDTS
    {
        public int Ftask_ID;
        public int Ftask_Seq;
        public string Ftask_Table;
        public string Ftask_Table_Name;
        public string Ftask_Table_PK;
        public string Ftask_Action;
        public string Ftask_Sql;
        public bool Ftask_Isforbid;
        public string Ftask_Discription;
        public string Ftask_Target_Type;

    }


}
