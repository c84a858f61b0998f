/*
 * Finds the current purchase price for a material and returns it in the requested unit. It queries
 * audited, enabled price lists that the organization created or received, matches any material
 * sharing the given material's master ID, and takes the most recently effective list. If the
 * list's unit differs, the price is passed through the conversion rate for the material, and zero
 * is returned when no list applies.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using IxbeNo.DE.GM.Contracts;
using IxbeNo.BD.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.App.Data;
using IxbeNo.Core.BD;
using System;
using IxbeNo.Core.BD.ServiceArgs;

/// <summary>
/// 餐票领用
/// </summary>
namespace IxbeNo.DE.GM.App.Core
{
    public class CateringMealService : ICateringMealService
    {

        public decimal GetPrice(Context ctx, long orgId, long materialId, long unitId)
        {
            decimal dPrice = new decimal(0);

            // The database server's time, not the local clock, fixes "today" for both date
            // filters.
            DateTime dNow = ServiceHelper.GetService<Kingdee.BOS.Contracts.ITimeService>().GetSystemDateTime(ctx);

            // Lists effective any time today still qualify, because EffectiveEnd is midnight of
            // the next day; for example, 10:30 gives the next day at 00:00.
            string sql = string.Format(@"select top 1 ml.FMASTERID,case when a.FISINCLUDEDTAX = '1' then b.FTAXPRICE else b.FPRICE end as FPrice,b.FUNITID 
                from t_PUR_PriceList a inner join T_PUR_PRICELISTENTRY b on a.FID=b.FID 
                inner join T_BD_MATERIAL ml on b.FMATERIALID=ml.FMATERIALID
                where a.FDOCUMENTSTATUS = 'C' and a.FFORBIDSTATUS = 'A' 
                and (a.FCREATEORGID = {0} or Exists(select 1 from T_PUR_PRICELIST_ISSUE d where d.FID=a.FID and d.FISSUEORGID = {0})) and a.FEXPIRYDATE >= '{1}' and a.FEffectiveDate < @EffectiveEnd 
                and Exists(select 1 from T_BD_MATERIAL c where ml.FMASTERID=c.FMASTERID and c.FMATERIALID = {2})
                order by a.FEffectiveDate desc", orgId, dNow.ToShortDateString(), materialId);

            DynamicObjectCollection resultCollection = DBUtils.ExecuteDynamicObject(ctx, sql, null, null, System.Data.CommandType.Text, new SqlParam("@EffectiveEnd", KDDbType.DateTime, dNow.Date.AddDays(1)));
            if(null != resultCollection && resultCollection.Count > 0)
            {
                // The unit IDs are compared as Int64 values.
                if(Convert.ToInt64(resultCollection[0]["FUNITID"]) == unitId)
                {
                    return dPrice = Convert.ToDecimal(resultCollection[0]["FPrice"]);
                }
                else
                {
                    //物料换算
                    UnitConvert result = UnitConvertServiceHelper.GetUnitConvertRate(ctx, new GetUnitConvertRateArgs()
                    {
                        MaterialId = Convert.ToInt64(resultCollection[0]["FMASTERID"]),
                        SourceUnitId = unitId,
                        DestUnitId = Convert.ToInt64(resultCollection[0]["FUNITID"])
                    });

                    dPrice = result.ConvertQty(Convert.ToDecimal(resultCollection[0]["FPrice"]), "");
                }
            }

            // When no price list matches, this is still zero.
            return dPrice;
        }
    }
}
