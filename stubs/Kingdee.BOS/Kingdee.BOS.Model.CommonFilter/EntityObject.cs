// Stand-in for the host platform: the entities a filter model may cover.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.CommonFilter;

namespace Kingdee.BOS.Model.CommonFilter
{
    public class EntityObject
    {
        public List<FilterEntity> Entities { get; set; } = new List<FilterEntity>();

        public List<FilterEntity> GetAllEntities()
        {
            return Entities;
        }
    }
}
