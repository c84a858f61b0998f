/*
 * Serves a paged, filtered stock query for mobile clients. ExecuteService deserializes an
 * InventoryArg and calls getInventory, which builds one SQL statement; getSqlWhere supplies both
 * its filter clause and its parameter list. ConvertSqlResultToInventory maps each returned row to
 * a JSON object, and UpdAuxProp then adds auxiliary-property data to those same objects before the
 * array is wrapped as a success response. The steps must run in this order, because UpdAuxProp
 * reads the FMaterialId and FAuxPropId keys that the row mapper writes, and it removes FAuxPropId
 * afterward.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.JSON;
using Kingdee.BOS.Orm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.WebApi.ServicesStub;
using IxbeNo.DE.App.Core.Mobile;
using IxbeNo.DE.SCM.Common.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;


namespace IxbeNo.DE.SCM.App.Core
{

    [HotUpdate]
    public class InventoryService
    {

        /// <summary>
        /// 查询库存
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public JSONObject ExecuteService(string parameter, Context ctx)
        {
            //反序列化
            InventoryArg arg = KDObjectConverter.DeserializeObject<InventoryArg>(parameter);
            DynamicObjectCollection inventorys = getInventory(ctx, arg);
            JSONArray result = new JSONArray();
            foreach (DynamicObject item in inventorys)
            {
                result.Add(ConvertSqlResultToInventory(item));
            }
            // The return value is not needed, because UpdAuxProp changes the JSON objects held in
            // result directly.
            UpdAuxProp(ctx, result);
            //成功返回
            return MobileCommonService.WrapSuccess(result);
        }

        /// <summary>
        /// Builds one (material id, aux property id) pair per row and fetches all auxiliary
        /// properties in a single call. For each row it then stores the first property whose
        /// FAuxPropId matches under FAuxPropEntity. A row with no match gets no FAuxPropEntity key,
        /// and every row loses FAuxPropId either way.
        /// </summary>
        private JSONArray UpdAuxProp(Context ctx, JSONArray data)
        {
            List<Tuple<long, long>> authPropList = new List<Tuple<long, long>>();

            // 初始化物料主键，辅助属性主键列表
			foreach (JSONObject iterator in data)
            {
                var materialID = Convert.ToInt64(iterator.Get("FMaterialId"));
                var auxPropertyID = Convert.ToInt64(iterator.Get("FAuxPropId"));

                // Pairs are added once per row without removing duplicates, so rows sharing a
                // material and property produce repeated pairs.
                authPropList.Add(Tuple.Create(materialID, auxPropertyID));
            }

            // 获取辅助属性
            List<Dictionary<string, object>> allAuxProps = Common.BaseFunc.GetAuxProp(ctx, authPropList);

            // 遍历物料，将辅助属性赋给List
            foreach (JSONObject item in data)
            {
                long auxPropId = Convert.ToInt64(item.Get("FAuxPropId"));
                // Linear search for each row: n rows and m properties cost up to n×m comparisons,
                // and break keeps only the first match.
                foreach (var auxp in allAuxProps)
                {
                    if (Convert.ToInt64(auxp["FAuxPropId"]) == auxPropId)
                    {
                        item.Put("FAuxPropEntity", auxp);
                        break;
                    }
                }
                item.Remove("FAuxPropId");
            }

            return data;
        }

        /// <summary>
        /// 按筛选条件分页查询库存
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="arg"></param>
        /// <returns></returns>
        public DynamicObjectCollection getInventory(Context ctx, InventoryArg arg)
        {
            // StartRow is zero-based while row_number() starts at 1. For example, StartRow 20 with
            // Limit 10 gives startRow 21 and endRow 30, selecting rows 21 to 30 inclusive. A Limit
            // of 0 falls back to 2000, so StartRow 0 selects rows 1 to 2000.
            int startRow = arg.StartRow + 1;
            int endRow = (arg.Limit == 0 ? 2000 : arg.Limit) + startRow - 1;
            List<SqlParam> paras = new List<SqlParam>();

            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("SELECT * FROM (");
            strSql.AppendLine("SELECT row_number()over(order by FId) rownumber,* FROM (");
            strSql.AppendLine("SELECT");
            strSql.AppendLine("TI.FID FId");
            strSql.AppendLine(",TI.FMATERIALID FMaterialId");
            strSql.AppendLine(",M.FNUMBER FMaterialNumber");
            strSql.AppendLine(",ML.FNAME FMaterialName");
            strSql.AppendLine(",ML.FSPECIFICATION FModel");
            strSql.AppendLine(",M.FImageFileServer FImageFileServer");
            // Scales FBASEQTY by FSTOREURNOM/FSTOREURNUM and rounds to 10 decimals; a zero
            // FSTOREURNUM is replaced by 1 so the division cannot fail. Example: 12 × 1 / 6 gives
            // 2.
            strSql.AppendLine(",ROUND(TI.FBASEQTY * TMS.FSTOREURNOM / (CASE WHEN TMS.FSTOREURNUM=0 THEN 1 ELSE TMS.FSTOREURNUM END), 10) FQty");
            strSql.AppendLine(",OL.FORGID FStockOrgId");
            strSql.AppendLine(",MGL.FNAME FBaseProperty");
            strSql.AppendLine(",TMS.FSTOREUNITID");
            strSql.AppendLine(",TUL0.FNAME FStoreUnitName");
            strSql.AppendLine(",TI.FSTOCKID FStockId");
            strSql.AppendLine(",SL.FNAME FStockName");
            strSql.AppendLine(",TMS.FSTOREURNUM");
            strSql.AppendLine(",TMS.FSTOREURNOM");
            strSql.AppendLine(",TI.FOwnerId");
            strSql.AppendLine(",LM.FLotId");
            strSql.AppendLine(",LM.FNumber FLotNumber");
            strSql.AppendLine(",TI.FProduceDate");
            strSql.AppendLine(",TI.FExpiryDate");
            strSql.AppendLine(",TMS.FExpPeriod");
            strSql.AppendLine(",TMS.FExpUnit");
            strSql.AppendLine(",TMS.FIsKFPeriod");
            strSql.AppendLine(",TMS.FIsBatchManage");
            strSql.AppendLine(",LM.FProduceDate FLotProduceDate");
            strSql.AppendLine(",LM.FExpiryDate FLotExpiryDate");
            strSql.AppendLine(",TI.FAUXPROPID");
            strSql.AppendLine(",ML.FDESCRIPTION");
            strSql.AppendLine("from T_STK_INVENTORY TI");
            strSql.AppendLine("LEFT JOIN T_ORG_ORGANIZATIONS_L OL ON TI.FSTOCKORGID=OL.FORGID AND OL.FLOCALEID=2052 --机构名称");
            // A material row matches when its use org equals the stock org, or for any org once
            // T_META_BASEDATATYPE holds a BD_MATERIAL row with FSTRATEGYTYPE=1.
            strSql.AppendLine("INNER JOIN T_BD_MATERIAL M ON  ( M.FMASTERID = TI.FMATERIALID AND (M.FUSEORGID = TI.FSTOCKORGID");
            strSql.AppendLine("OR EXISTS (SELECT 1 FROM T_META_BASEDATATYPE BT WHERE BT.FBASEDATATYPEID= 'BD_MATERIAL' AND BT.FSTRATEGYTYPE=1))) --物料");
            strSql.AppendLine("LEFT JOIN T_BD_MATERIAL_L ML ON M.FMATERIALID=ML.FMATERIALID AND ML.FLOCALEID=2052 --物料名称、规格型号");
            // This inner join drops inventory rows whose material has no T_BD_MATERIALSTOCK row,
            // so those rows never reach the result.
            strSql.AppendLine("INNER JOIN T_BD_MATERIALSTOCK TMS ON M.FMATERIALID = TMS.FMATERIALID  --物料库存单位、基本单位的换算");
            strSql.AppendLine("LEFT JOIN T_BD_MATERIALGROUP_L MGL ON M.FMATERIALGROUP = MGL.FID AND MGL.FLOCALEID = 2052 --物料分组");
            strSql.AppendLine("LEFT JOIN T_BD_UNIT_L TUL0 ON TMS.FSTOREUNITID = TUL0.FUNITID AND TUL0.FLOCALEID = 2052 --单位名称");
            strSql.AppendLine("LEFT JOIN T_BD_STOCK_L SL ON TI.FSTOCKID = SL.FSTOCKID AND SL.FLOCALEID = 2052 --仓库名称");
            strSql.AppendLine("LEFT JOIN T_BD_LOTMASTER LM on TI.FLOT = LM.FLOTID");
            // The innermost select is wrapped as a1 so the generated WHERE can filter on output
            // aliases such as FQty, FBaseProperty and FMaterialName. row_number() at this level is
            // computed after that WHERE, so paging counts only the rows that pass the filters.
            strSql.AppendLine(") a1");
            strSql.AppendLine(getSqlWhere(arg, paras));
            // The page bounds must sit in the outermost layer, because rownumber exists only as a
            // column of the middle select.
            strSql.AppendLine(") a2 " + string.Format("where rownumber between {0} and {1}", startRow, endRow));
            // paras holds the parameters that getSqlWhere appended while building the clause
            // above, so the clause has to be built before this call.
            DynamicObjectCollection inventorys = DBUtils.ExecuteDynamicObject(ctx, strSql.ToString(), null, null, CommandType.Text, paras.ToArray());
            return inventorys;
        }

        /// <summary>
        /// 根据筛选条件构建sql语句
        /// </summary>
        /// <returns></returns>
        private string getSqlWhere(InventoryArg arg, List<SqlParam> paras)
        {
            // Starts from an always-true condition so each optional filter can simply append " and
            // ...". With nothing set, every row passes; a zero id or a null list means that filter
            // is off.
            string where = "where 1=1";
            if (arg.FStockOrgId!= 0)
            {
                where += $" and FStockOrgId = {arg.FStockOrgId}";
            }
            if (arg.FStockId != 0)
            {
                where += $" and FStockId = {arg.FStockId}";
            }
            if (arg.FBaseProperty != null&& arg.FBaseProperty.Count>0)
            {
                List<string> names = new List<string>();
                for (int i = 0; i < arg.FBaseProperty.Count; i++)
                {
                    // Each group name gets its own parameter, named @FBaseProperty0,
                    // @FBaseProperty1 and so on, and a null entry is sent as an empty string.
                    string name = "@FBaseProperty" + i;
                    names.Add(name);
                    paras.Add(new SqlParam(name, KDDbType.String, arg.FBaseProperty[i] ?? ""));
                }
                where += $" and FBaseProperty in ({string.Join(",", names)})";
            }
            // Any non-null Keyword adds the filter. An empty string becomes '%%', which matches
            // every non-null FMaterialName, while rows with a null name are excluded.
            if (arg.Keyword!=null)
            {
                where += " and FMaterialName like @Keyword";
                paras.Add(new SqlParam("@Keyword", KDDbType.String, "%" + arg.Keyword + "%"));
            }
            // Integer ids are written straight into the SQL text; for example, {3,5} becomes "in
            // (3,5)". The owner filter below works the same way.
            if (arg.FMaterialId != null && arg.FMaterialId.Length > 0)
            {
                where += $" and FMaterialId in ({string.Join(",", arg.FMaterialId)})";
            }
            if (arg.NoZeroQty)
            {
                where += $" and FQty <> 0";
            }
            if (arg.FOwnerId != null)
            {
                where += $" and FOwnerId in ({string.Join(",", arg.FOwnerId)})";
            }
            return where;
        }
        /// <summary>
        /// 将SQL结果转换为Mobile的Inventory对象
        /// </summary>
        /// <param name="inventory"></param>
        /// <returns></returns>
        private JSONObject ConvertSqlResultToInventory(DynamicObject inventory)
        {
            // Columns are read by the lowercase output names of the query. The DateTime casts
            // below are applied to every row.
            var FProduceDate = inventory["fproducedate"];
            var FExpiryDate = inventory["fexpirydate"];
            var FLotProduceDate = inventory["flotproducedate"];
            var FLotExpiryDate = inventory["flotexpirydate"];
            // If the inventory row's production date equals DateTime.MinValue, the lot's
            // production date is used instead; if that is also MinValue, the output is null.
            // Expiry date follows the same rule.
            if ((DateTime)FProduceDate == DateTime.MinValue)
            {
                FProduceDate = (DateTime)FLotProduceDate == DateTime.MinValue ? null : FLotProduceDate;
            }
            if ((DateTime)FExpiryDate == DateTime.MinValue)
            {
                FExpiryDate = (DateTime)FLotExpiryDate == DateTime.MinValue ? null : FLotExpiryDate;
            }
            JSONObject result = new JSONObject();
            result.Put("FId", inventory["fid"]);
            result.Put("FMaterialId", inventory["fmaterialid"]);
            result.Put("FNumber", inventory["fmaterialnumber"]);
            result.Put("FLotId", inventory["flotid"]);
            result.Put("FLotNumber", inventory["flotnumber"]);
            result.Put("FMaterialName", inventory["fmaterialname"]);
            result.Put("FModel", inventory["fmodel"]);
            result.Put("FImageFileServer", inventory["fimagefileserver"]);
            result.Put("FQty", inventory["fqty"]);
            result.Put("FStockId", inventory["FStockId"]);
            result.Put("FStockOrgId", inventory["fstockorgid"]);
            result.Put("FStockName", inventory["fstockname"]);
            result.Put("FStoreUnitId", inventory["FSTOREUNITID"]);
            result.Put("FStoreUnitName", inventory["fstoreunitname"]);
            // Flags are compared by their string form, so only a value whose text is "1" becomes
            // true.
            result.Put("FIsKFPeriod", inventory["fiskfperiod"].ToString() == "1");
            result.Put("FIsBatchManage", inventory["fisbatchmanage"].ToString() == "1");
            result.Put("FProduceDate", FProduceDate);
            result.Put("FExpPeriod", inventory["fexpperiod"]);
            result.Put("FExpUnit", inventory["fexpunit"]);
            result.Put("FExpiryDate", FExpiryDate);
            // FAuxPropId is written only so UpdAuxProp can match properties; it is removed again
            // before the response is sent.
            result.Put("FAuxPropId", inventory["FAUXPROPID"]);
            result.Put("FDescription", inventory["FDESCRIPTION"]);
            return result;
        }
    }

    /// <summary>
    /// Request body for the stock query. A zero id, a null list or a false NoZeroQty leaves the
    /// matching filter off, and a zero Limit means 2000 rows per page.
    /// </summary>
    public class InventoryArg
    {
        /// <summary>
        /// 分页大小
        /// </summary>
        public int Limit { get; set; }
        /// <summary>
        /// 分页起始行
        /// </summary>
        public int StartRow { get; set; }
        /// <summary>
        /// 库存组织id
        /// </summary>
        public int FStockOrgId { get; set; }
        /// <summary>
        /// 仓库id
        /// </summary>
        public int FStockId { get; set; }
        /// <summary>
        /// 物料分组名称
        /// </summary>
        public List<string> FBaseProperty { get; set; }
        /// <summary>
        /// 关键字
        /// </summary>
        public string Keyword { get; set; }
        /// <summary>
        /// 物料id列表
        /// </summary>
        public int [] FMaterialId { get; set; }
        /// <summary>
        /// 是否只显示非零库存
        /// </summary>
        public bool NoZeroQty { get; set; }
        /// <summary>
        /// 库存货主列表
        /// </summary>
        public int[] FOwnerId { get; set; }
    }
}
