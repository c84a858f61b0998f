// Stand-in for the host platform: the control choosing the entities a filter covers.
using System;
using System.Collections.Generic;
using Kingdee.BOS.Core.CommonFilter;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel
{
    public class EntitySelect : Control
    {
        public EntitySelect(string key) : base(key)
        {
        }

        public List<FilterEntity> Entities { get; private set; } = new List<FilterEntity>();

        public void SetEntities(List<FilterEntity> entities)
        {
            Entities = entities ?? new List<FilterEntity>();
        }

        /// <summary>The chosen entities' keys, comma-separated (",FBILLHEAD,").</summary>
        public void SetSelectEntities(string keys)
        {
            CustomProperties["selected"] = keys;
        }
    }
}
