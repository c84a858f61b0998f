// Stand-in for the host platform: a list of typed views over DynamicObjects.
using System;
using System.Collections.ObjectModel;

namespace Kingdee.BOS.Orm.DataEntity
{
    [Serializable]
    public class DynamicObjectViewCollection<T> : Collection<T>
    {
    }
}
