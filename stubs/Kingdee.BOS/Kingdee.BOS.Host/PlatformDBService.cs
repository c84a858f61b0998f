// Stand-in for the host platform: the data service: new key values through SequenceReader.
using System.Collections.Generic;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;

namespace Kingdee.BOS.Host
{
    public class PlatformDBService : IDBService
    {
        public IEnumerable<long> GetSequenceInt64(Context ctx, string tableName, int count)
        {
            return new SequenceReader(ctx).GetSequence<long>(tableName, count);
        }
    }
}
