// Stand-in for the platform maker's standard modules: a cost accounting dimension (accounting
// system, accounting organisation, accounting policy), made over the dimensions the host holds
// (T_HS_CALDIMENSIONS rows, as CommonServiceHelper.GetCalDimensionsData reads them).
using System;
using Kingdee.BOS.Orm.DataEntity;

namespace IxbeNo.FIN.Core.Object
{
    public class CalDimension
    {
        public CalDimension(DynamicObjectCollection calDimensionsData)
        {
            CalDimensionsData = calDimensionsData;
        }

        public DynamicObjectCollection CalDimensionsData { get; private set; }
        public long AcctSystemId { get; set; }
        public long AcctOrgId { get; set; }
        public long AcctPolicyId { get; set; }
    }
}
