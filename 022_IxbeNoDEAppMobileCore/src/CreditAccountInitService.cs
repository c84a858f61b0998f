/*
 * Reads every row of the credit account init table as dynamic objects, with no filter and no fixed
 * order.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using System.Text;
using IxbeNo.DE.Mobile.Contracts;

namespace IxbeNo.DE.App.Mobile.Core
{
    /// <summary>
    /// 信用额度初始化服务
    /// </summary>
    public class CreditAccountInitService : ICreditAccountInitService
    {
        //初始化单
        private string ENTITY_NAME = "T_SCMS_CreditAccountInit";

        public DynamicObjectCollection GetEntryData(Context ctx)
        {
            StringBuilder sbSql = new StringBuilder();

            sbSql.AppendLine("SELECT FID,FORGID,FDEPTID,FCREDITAMOUNT,FREMAININGAMOUNT,FDATE,FSTATUS");
            sbSql.AppendLine(string.Format(" FROM {0} ", ENTITY_NAME));


            // Returns one dynamic object per row, with only the seven columns listed.
            var result = DBUtils.ExecuteDynamicObject(ctx, sbSql.ToString());

            return result;
        }
    }
}
