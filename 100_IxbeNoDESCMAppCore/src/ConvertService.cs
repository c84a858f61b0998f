/*
 * Converts a batch of quantities between units of measure. ExecuteService deserializes a JSON
 * array of ConvertArg and passes each element, in order, to ConvertQty. ConvertQty looks up the
 * rate through the unit-convert service and converts the source quantity. The results are returned
 * as a success response in the same order as the request.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.WebApi.ServicesStub;
using IxbeNo.BD.Contracts;
using IxbeNo.Core.BD;
using IxbeNo.Core.BD.ServiceArgs;
using IxbeNo.DE.App.Core.Mobile;
using IxbeNo.DE.SCM.Common.BusinessEntity;
using IxbeNo.DE.SCM.Common.Core;
using System.Collections.Generic;


namespace IxbeNo.DE.SCM.App.Core
{
    public class ConvertService
    {
        /// <summary>
        /// 单位换算
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public JSONObject ExecuteService(string parameter, Context ctx)
        {
            //反序列化
            List<ConvertArg> arg = KDObjectConverter.DeserializeObject<List<ConvertArg>>(parameter);
            // One result slot per request element keeps output indexes aligned with input indexes;
            // an empty request list yields an empty array.
            decimal[] list = new decimal[arg.Count];
            for (int i = 0; i < list.Length; i++)
            {
                list[i] = ConvertQty(ctx, arg[i]);
            }
            //成功返回
            return MobileCommonService.WrapSuccess(list);
        }
        public decimal ConvertQty(Context ctx,ConvertArg arg)
        {
            //获取单位换算服务
            IUnitConvertService svr = IxbeNo.DE.App.ServiceHelper.GetUnitConvertService();
            UnitConvert convert = svr.GetUnitConvertRate(ctx, new GetUnitConvertRateArgs()
            {
                MasterId = arg.MasterId,
                SourceUnitId = arg.SourceUnitId,
                DestUnitId = arg.DestUnitId
            });
         
            // When the rate's denominator is zero or negative, this element gets -1 instead of a
            // converted quantity, and the remaining elements are still converted.
            if (convert.ConvertDenominator <= 0)
            {
                return -1;
            }
            return convert.ConvertQty(arg.SourceQty);
        }
    }
    /// <summary>
    /// One conversion request: the material, the source and destination unit ids, and the quantity
    /// expressed in the source unit.
    /// </summary>
    public class ConvertArg
    {
        public long MasterId { get; set; }
        public long SourceUnitId { get; set; }
        public long DestUnitId { get; set; }
        public decimal SourceQty { get; set; }
    }
}
