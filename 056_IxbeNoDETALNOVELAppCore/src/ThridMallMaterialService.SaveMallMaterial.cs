/*
 * Saves a first download of mall materials as a new mapping bill: a header row inserted directly,
 * then one entry per material written from a DataTable. The source is the SH response when it is
 * given, otherwise the ZHWD response. The result carries the new FID on success, or the exception
 * message on failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using IxbeNo.DE.Contracts;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    public partial class ThridMallMaterialService
    {
        /// <summary>
        /// 保存首次下载的商城物料：新建一张物料对应单（T_DE_ThridMallMaterial，暂存、未禁用），每个商城物料一行
        /// （T_DE_ThridMlMaterialEntry），尚未对应金蝶物料。蜀海按其组织建单，智慧微店每个商城一张单（当前组织）。
        /// </summary>
        private ResponseInfo SavaThirdMallMaterial(Context ctx, ShApiResponse shApiResponse, ZhwdApiResponseMaterial responeMaterialItem)
        {
            ResponseInfo responseInfo = new ResponseInfo();
            try
            {
                // The presence of shApiResponse alone decides the mall code, the organization and
                // the item list.
                string thirdMall = shApiResponse != null ? "SH" : "ZHWD";
                long orgId = shApiResponse != null ? shApiResponse.orgid : ctx.CurrentOrganizationInfo.ID;
                // Each item becomes four strings in a fixed order (id, name, size, unit), which
                // the entry columns read by index.
                List<string[]> items = shApiResponse != null
                    ? shApiResponse.data.Select(p => new[] { p.materialNumber, p.skuName, p.skuType, p.unitName }).ToList()
                    : responeMaterialItem.data.Select(p => new[] { p.productId, p.skuName, p.skuType, p.unitName }).ToList();
                IDBService service = Kingdee.BOS.Contracts.ServiceFactory.GetService<IDBService>(ctx);
                // The header FID is reserved first, and the draft and not-forbidden statuses are
                // written directly.
                int fid = service.GetSequenceInt32(ctx, "T_DE_ThridMallMaterial", 1).First();
                DBUtils.Execute(ctx, "INSERT INTO T_DE_ThridMallMaterial (FID, FTHIRDMALL, FUSEORGID, FDOCUMENTSTATUS, FFORBIDSTATUS) VALUES (@FID, @ThirdMall, @OrgId, 'Z', 'A')",
                    new List<SqlParam>
                    {
                        new SqlParam("@FID", KDDbType.Int32, fid),
                        new SqlParam("@ThirdMall", KDDbType.String, thirdMall),
                        new SqlParam("@OrgId", KDDbType.Int64, orgId),
                    });
                // Entries are collected in a DataTable shaped on the entry table and written in
                // one SaveData call.
                DataTable entryTable = CreateBillTable("T_DE_ThridMlMaterialEntry", 1);
                // One entry ID is reserved per item; an empty item list adds no rows.
                List<int> entryIds = service.GetSequenceInt32(ctx, "T_DE_ThridMlMaterialEntry", items.Count).ToList();
                for (int i = 0; i < items.Count; i++)
                {
                    DataRow drParam = entryTable.NewRow();
                    drParam["FID"] = fid;
                    drParam["FEntryID"] = entryIds[i];
                    drParam["FSeq"] = i + 1;
                    drParam["FTHIRDMATERIALID"] = items[i][0];
                    drParam["FTHIRDMATERIALNAME"] = items[i][1];
                    // Null size and unit become empty text; id and name are written as they are.
                    drParam["FTHIRDMATERIALSIZE"] = items[i][2] ?? "";
                    drParam["FTHIRDMATERIALUNIT"] = items[i][3] ?? "";
                    drParam["FCOMPARISON"] = "对应";
                    // FMATERIALID 0 means no Kingdee material has been mapped yet.
                    drParam["FMATERIALID"] = 0;
                    entryTable.Rows.Add(drParam);
                }
                SaveData(ctx, entryTable);
                responseInfo.Result = true;
                responseInfo.ReturnValue = fid;
            }
            catch (Exception ex)
            {
                // On failure ReturnValue holds the exception message instead of an FID, so callers
                // must check Result first.
                responseInfo.Result = false;
                responseInfo.ReturnValue = ex.Message;
            }
            return responseInfo;
        }
    }
}
