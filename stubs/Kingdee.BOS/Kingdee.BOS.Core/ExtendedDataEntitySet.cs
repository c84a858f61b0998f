// Stand-in for the host platform: the data entities of a bill being made (by conversion), each kept
// under the key of its entity (header or entry).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kingdee.BOS.Core
{
    public class ExtendedDataEntitySet
    {
        private readonly Dictionary<string, List<ExtendedDataEntity>> byEntity = new Dictionary<string, List<ExtendedDataEntity>>(StringComparer.OrdinalIgnoreCase);

        public void AddExtendedDataEntities(string entityKey, ExtendedDataEntity[] entities)
        {
            List<ExtendedDataEntity> list;
            if (!byEntity.TryGetValue(entityKey, out list))
            {
                list = new List<ExtendedDataEntity>();
                byEntity[entityKey] = list;
            }
            list.AddRange(entities);
        }

        public void RemoveExtendedDataEntity(string entityKey, ExtendedDataEntity entity)
        {
            List<ExtendedDataEntity> list;
            if (byEntity.TryGetValue(entityKey, out list)) list.RemoveAll(x => x.DataEntity == entity.DataEntity);
        }

        public ExtendedDataEntity[] FindByEntityKey(string entityKey)
        {
            List<ExtendedDataEntity> list;
            return entityKey != null && byEntity.TryGetValue(entityKey, out list) ? list.ToArray() : new ExtendedDataEntity[0];
        }
    }
}
