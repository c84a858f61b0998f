// Stand-in for the host platform: the list data service (rows of a table by key).
namespace Kingdee.BOS.Contracts
{
    public interface IListDataService
    {
        void DeleteTableRows(Context ctx, string tableName, string primaryKey, object[] primaryKeyValues);
    }
}
