// Stand-in for the platform maker's standard modules: the inventory (stock on hand) business entity.
using System;

namespace IxbeNo.SCM.Common.BusinessEntity.STK
{
    [Serializable]
    public class STK_Inventory
    {
    }
}
