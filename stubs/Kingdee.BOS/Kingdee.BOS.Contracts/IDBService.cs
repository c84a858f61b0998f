// Stand-in for the host platform: the platform's data service (primary key sequences).
using System.Collections.Generic;

namespace Kingdee.BOS.Contracts
{
    public interface IDBService
    {
        IEnumerable<long> GetSequenceInt64(Context ctx, string tableName, int count);
    }
}
