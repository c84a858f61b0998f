/*
 * Holds two lists of entity objects, CreatObject and RejectObject, which start empty so callers
 * can add to them without creating the lists.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using System.Collections.Generic;

namespace IxbeNo.DE.App.Core
{
    public class BalanceLstObject
    {
        public BalanceLstObject()
        {
            CreatObject = new List<DynamicObject>();
            RejectObject = new List<DynamicObject>();
        }

        public List<DynamicObject> CreatObject { get; set; }

        public List<DynamicObject> RejectObject { get; set; }
    }
}
