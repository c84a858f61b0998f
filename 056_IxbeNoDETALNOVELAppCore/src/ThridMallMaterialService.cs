/*
 * Keeps local material-mapping documents in step with the product lists of third-party malls, and
 * sends mapped materials back to one of them. For mall 'SH', each audited and enabled merchant row
 * is signed with an MD5 hash and its product list is fetched over HTTP. The list either becomes a
 * new mapping document through SavaThirdMallMaterial or is merged into that organization's
 * existing one. For mall 'ZHWD', an access token is fetched first, and then products are
 * downloaded or mappings uploaded in the same way. Merging stages the API rows in a session temp
 * table, updates entries whose third-party id matches, and appends the rest with fresh entry ids
 * and sequence numbers. Outcomes are reported as OperateResult items added to a collection that
 * the public methods return.
 */
using Kingdee.BOS;
using Kingdee.BOS.Cache;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FormElement;
using System;
using Kingdee.BOS.Log;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Data.SqlClient;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.DE.Common.BusinessEntity;
using Newtonsoft.Json;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using static IxbeNo.DE.TALNOVEL.App.Core.ThridMallMaterialService;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.TALNOVEL.Contracts;
using System.Security.Cryptography;
namespace IxbeNo.DE.TALNOVEL.App.Core
{
    /// <summary>
    /// 第三方商城物料接口
    /// </summary>
    public partial class ThridMallMaterialService : IThridMallMaterialService
    {
        /// <summary>
        /// 下载蜀海物料
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public OperateResultCollection DownLoadShMaterial(Context ctx)
        {
            // Fetches products for every SH merchant configuration and reconciles each one with
            // the mapping document of its organization. A failing configuration adds a failure
            // result and the loop moves on to the next, so the returned collection can mix success
            // and failure results. Each configuration that reaches a conclusion adds one result.
            OperateResultCollection results = new OperateResultCollection();
            // Joins the merchant header, its shop rows and their organization rows. Each result
            // row then carries the credentials, endpoint, ENT code, and the organization's id and
            // name in the user's locale. Only headers that are audited ('C'), not forbidden ('A')
            // and for mall 'SH' qualify. A merchant with several organizations yields one row per
            // organization.
            string sql = string.Format(@"SELECT SHOPAPPID AS apiKey, APPKEY AS secret,AUTHADDRESS,FENTCODE,ORGNUM,d.FNAME as orgname FROM POS_YZInfoDEF a
                            INNER JOIN t_TALNOVEL_YZShopInfo b ON a.FID=b.FID
                            INNER JOIN t_TALNOVEL_YZWDInfo c ON b.FEntryID=c.FEntryID
                            INNER JOIN T_ORG_ORGANIZATIONS_l d ON d.FORGID=c.ORGNUM
                            WHERE a.FDOCUMENTSTATUS='C' AND a.FFORBIDSTATUS='A' AND a.FTHIRDMALL='SH' AND d.FLOCALEID={0}", ctx.UserLocale.LCID);
            DynamicObjectCollection Objresult = DBUtils.ExecuteDynamicObject(ctx, sql);
            // With no configuration there is nothing to fetch, so a single failure result is
            // returned.
            if (Objresult == null || Objresult.Count() == 0)
            {
                BuildMessage(results, "第三方商城商户信息中未配置对应商城为蜀海的基础参数，请核查！", "第三方商城商户信息");
                return results;
            }
            foreach (var item in Objresult)
            {
                // Declared before the try so it is still in scope after it. When the call fails,
                // the loop continues before this value is used.
                ShApiResponse shApiResponse = new ShApiResponse();
                // Network errors, error status codes raised by GetResponse and JSON parse errors
                // all land in the catch below, and only this configuration is skipped.
                try
                {


                    //根据接口获取蜀海物料信息
                    string strShApiResponse = GetMaterialListFromApi(item);
                    // The body is parsed into ShApiResponse. Success is decided below by its
                    // status field, not by the HTTP status.
                    shApiResponse = JsonConvert.DeserializeObject<ShApiResponse>(strShApiResponse);

                }
                catch (Exception ex)
                {

                    // The label names the apiKey, ENT code and organization so the user can tell
                    // which configuration the result belongs to. Every result in this loop builds
                    // the same label.
                    BuildMessage(results, ex.Message, $"apiKEY-{item["apiKey"].ToString()}、客户ENT码-{item["FENTCODE"].ToString()}、对应组织-{item["orgname"].ToString()}");
                    continue;
                }
                // Organization and ENT code come from the configuration row, not from the API.
                // They are set before the checks, so the object handed to SavaThirdMallMaterial
                // already carries them.
                shApiResponse.orgid = Convert.ToInt32(item["ORGNUM"]);//组织
                shApiResponse.orgname = item["orgname"].ToString();
                shApiResponse.ent = item["FENTCODE"].ToString();
                // Any status other than 200 counts as a failure, and the API's own message is
                // shown.
                if (shApiResponse.status != 200)
                {
                    BuildMessage(results, shApiResponse.message, $"apiKEY-{item["apiKey"].ToString()}、客户ENT码-{item["FENTCODE"].ToString()}、对应组织-{item["orgname"].ToString()}");
                    continue;
                }
                // An empty or absent product list skips the configuration without touching
                // existing mapping data.
                if (shApiResponse.data == null || shApiResponse.data.Count() == 0)
                {
                    BuildMessage(results, "物料明细为空！", $"apiKEY-{item["apiKey"].ToString()}、客户ENT码-{item["FENTCODE"].ToString()}、对应组织-{item["orgname"].ToString()}");
                    continue;
                }
                //是否已经下载
                string tempStr = string.Format(@"SELECT fid FROM T_DE_ThridMallMaterial WHERE FTHIRDMALL='SH' AND FUSEORGID={0}", Convert.ToInt32(item["ORGNUM"]));
                // Looks up an existing mapping document for mall 'SH' and this organization. If
                // there are several, only the first fid is used below.
                DynamicObjectCollection hdMObjCollection = DBUtils.ExecuteDynamicObject(ctx, tempStr);
                // No document yet: the whole response goes to SavaThirdMallMaterial, with null in
                // the slot for the ZHWD response.
                if (hdMObjCollection == null || hdMObjCollection.Count() == 0)//未下载
                {
                    ResponseInfo responseInfoRes = SavaThirdMallMaterial(ctx, shApiResponse, null);
                    // A false Result reports the text of ReturnValue as the failure message.
                    if (!responseInfoRes.Result)
                    {
                        BuildMessage(results, responseInfoRes.ReturnValue.ToString(), $"apiKEY-{item["apiKey"].ToString()}、客户ENT码-{item["FENTCODE"].ToString()}、对应组织-{item["orgname"].ToString()}");
                    }
                    else
                    {
                        BuildMessage(results, $"下载完成，请继续完成物料对应关系中金蝶物料的设置！", $"apiKEY-{item["apiKey"].ToString()}、客户ENT码-{item["FENTCODE"].ToString()}、对应组织-{item["orgname"].ToString()}", true);
                    }

                }
                else//已经下载
                {
                    // A document already exists, so the fresh list is merged into it rather than
                    // replacing it. Entries that are already mapped keep their FMATERIALID; only
                    // their name, size and unit columns can change.
                    using (SessionScope sessionScope = new SessionScope())
                    {
                        // Column layout of the staging table. It matches the four columns that
                        // CreateBillTable adds for type 0, which is the DataTable bulk-inserted
                        // into it.
                        string itemDefine = "(FTHIRDMATERIALID NVARCHAR(100)  NULL,FTHIRDMATERIALNAME NVARCHAR(100)  NULL,FTHIRDMATERIALSIZE NVARCHAR(100)  NULL,FTHIRDMATERIALUNIT NVARCHAR(100)  NULL)";
                        // The returned name is the temp table actually created. It serves as the
                        // DataTable name and is used in the dialect SQL below, and the finally
                        // block drops it.
                        string tableName = DBUtils.CreateSessionTemplateTable(ctx, "TM_ThirdMallMaterial", itemDefine);
                        DataTable dataTableParam = CreateBillTable(tableName);
                        // Each API item becomes one staging row; a product id repeated in the
                        // response is staged once per occurrence.
                        foreach (var itemRes in shApiResponse.data)
                        {
                            DataRow drParam = dataTableParam.NewRow();
                            drParam["FTHIRDMATERIALID"] = itemRes.materialNumber;
                            drParam["FTHIRDMATERIALNAME"] = itemRes.skuName;
                            drParam["FTHIRDMATERIALSIZE"] = itemRes.skuType;
                            drParam["FTHIRDMATERIALUNIT"] = itemRes.unitName;
                            dataTableParam.Rows.Add(drParam);
                        }
                        // This insert runs before the try, so an exception here is not handled by
                        // the catch below.
                        SaveData(ctx, dataTableParam);//插入临时表
                        // The fid of the existing header; every update and insert below targets
                        // it.
                        int tid = Convert.ToInt32(hdMObjCollection[0]["fid"]);
                        try
                        {
                            // First merge step: entries whose FTHIRDMATERIALID appears in the
                            // staging table get the new name, size and unit. Entries the API no
                            // longer returns are left as they are, and nothing is deleted.
                            string sql1 = string.Format(@"/*dialect*/ update a  
                                                set a.FTHIRDMATERIALNAME=b.FTHIRDMATERIALNAME,
                                                      a.FTHIRDMATERIALSIZE=b.FTHIRDMATERIALSIZE,
                                                      a.FTHIRDMATERIALUNIT=b.FTHIRDMATERIALUNIT
                                                from T_DE_ThridMlMaterialEntry a  inner join {0} b ON a.FTHIRDMATERIALID=b.FTHIRDMATERIALID
                                                WHERE a.fid={1}", tableName, tid);
                            DBUtils.Execute(ctx, sql1);

                            // Second merge step: staging rows whose id has no entry under this
                            // header yet are the new products. The first step touches only ids
                            // that already exist, so running it first does not change this result.
                            string sql2 = string.Format(@"/*dialect*/ select FTHIRDMATERIALID,FTHIRDMATERIALNAME,FTHIRDMATERIALSIZE,FTHIRDMATERIALUNIT from {0} a 
                                               WHERE NOT EXISTS(SELECT 1 FROM T_DE_ThridMlMaterialEntry b WHERE a.FTHIRDMATERIALID=b.FTHIRDMATERIALID AND b.fid={1})", tableName, tid);
                            DynamicObjectCollection newItemColl = DBUtils.ExecuteDynamicObject(ctx, sql2);
                            if (newItemColl == null || newItemColl.Count() == 0)
                            {
                                // With no new products the header status is left unchanged.
                                BuildMessage(results, $"下载更新完成，无新增物料！", $"apiKEY-{item["apiKey"].ToString()}、客户ENT码-{item["FENTCODE"].ToString()}、对应组织-{item["orgname"].ToString()}", true);
                                // A continue inside the try still runs the finally block, so the
                                // temp table is dropped before the next configuration.
                                continue;
                            }
                            else
                            {
                                //找最大序号
                                string sql3 = $@"select max(fseq) FROM  T_DE_ThridMlMaterialEntry WHERE fid={tid}";
                                // Highest current FSeq under the header; new rows continue
                                // numbering from it. If the scalar comes back as 0, the first new
                                // row gets FSeq 1.
                                int maxFseq = DBUtils.ExecuteScalar<int>(ctx, sql3, 0);
                                // Type 1 adds FID, FEntryID, FSeq, FCOMPARISON and FMATERIALID
                                // ahead of the four material columns, matching the entry table.
                                DataTable entryTable = CreateBillTable("T_DE_ThridMlMaterialEntry", 1);
                                IDBService service = Kingdee.BOS.Contracts.ServiceFactory.GetService<IDBService>(ctx);
                                // Reserves one entry id per new product in a single call. The
                                // index pairs the n-th new row with the n-th reserved id.
                                List<int> dataArr = service.GetSequenceInt32(ctx, "T_DE_ThridMlMaterialEntry", newItemColl.Count()).ToList();
                                int index = 0;
                                foreach (var itemRes in newItemColl)
                                {
                                    DataRow drParam = entryTable.NewRow();
                                    drParam["FID"] = tid;
                                    drParam["FEntryID"] = dataArr[index];
                                    // Pre-increment numbers the rows consecutively after the
                                    // current maximum. With maxFseq 7 and two new products, the
                                    // rows get FSeq 8 and 9.
                                    drParam["FSeq"] = ++maxFseq;
                                    drParam["FTHIRDMATERIALID"] = itemRes["FTHIRDMATERIALID"].ToString();
                                    drParam["FTHIRDMATERIALNAME"] = itemRes["FTHIRDMATERIALNAME"].ToString();
                                    // Size and unit may be NULL in the staging table; NULLs are
                                    // written as empty strings.
                                    drParam["FTHIRDMATERIALSIZE"] = (itemRes["FTHIRDMATERIALSIZE"] == null ? "" : itemRes["FTHIRDMATERIALSIZE"].ToString());
                                    drParam["FTHIRDMATERIALUNIT"] = (itemRes["FTHIRDMATERIALUNIT"] == null ? "" : itemRes["FTHIRDMATERIALUNIT"].ToString());
                                    // New rows get a fixed comparison text and FMATERIALID 0, and
                                    // keep 0 until a local material is set on the entry.
                                    drParam["FCOMPARISON"] = "对应";
                                    drParam["FMATERIALID"] = 0;
                                    entryTable.Rows.Add(drParam);
                                    index++;
                                }

                                SaveData(ctx, entryTable);//插入实体
                                // The header status becomes 'Z' whenever new entries are appended.
                                string sql4 = $"UPDATE T_DE_ThridMallMaterial SET FDocumentStatus='Z' WHERE FID={tid}";
                                DBUtils.Execute(ctx, sql4);
                                BuildMessage(results, $"下载完成，有新增物料，请继续完成物料对应关系中金蝶物料的设置！", $"apiKEY-{item["apiKey"].ToString()}、客户ENT码-{item["FENTCODE"].ToString()}、对应组织-{item["orgname"].ToString()}", true);
                            }
                        }
                        catch (Exception EX)
                        {
                            // A failure in the update, select, sequence or insert steps is
                            // reported for this configuration only. The loop moves on after the
                            // finally block.
                            BuildMessage(results, EX.Message, $"apiKEY-{item["apiKey"].ToString()}、客户ENT码-{item["FENTCODE"].ToString()}、对应组织-{item["orgname"].ToString()}");
                            continue;
                        }
                        finally
                        {
                            // Runs on success, on continue and on exception, so each
                            // configuration's staging table is removed before the next one creates
                            // its own.
                            DBUtils.DropSessionTemplateTable(ctx, tableName);
                        }

                    }

                }
            }


            // Results appear in the order the configuration rows were read.
            return results;



        }

        /// <summary>
        /// Sends the ZHWD mall's local-material mappings to its materials endpoint. The steps run
        /// in a fixed order: read the configuration, get a token, read the mapped entries, build
        /// the payload, post it. A failing early step returns a single failure result. Credentials
        /// and endpoint come from the first configuration row only.
        /// </summary>
        public OperateResultCollection UploadZhwdMaterial(Context ctx)
        {
            OperateResultCollection results = new OperateResultCollection();
            // Unlike the SH query, this one doesn't join organizations, so it yields one row per
            // shop row. SHOPID becomes grant_id.
            string sql = $@"SELECT SHOPID as grant_id,SHOPAPPID AS client_id, APPKEY AS client_secret,AUTHADDRESS
                            FROM POS_YZInfoDEF a
                            INNER JOIN t_TALNOVEL_YZShopInfo b ON a.FID=b.FID
                            WHERE a.FDOCUMENTSTATUS='C' AND a.FFORBIDSTATUS='A' AND a.FTHIRDMALL='ZHWD' ";
            DynamicObjectCollection Objresult = DBUtils.ExecuteDynamicObject(ctx, sql);
            if (Objresult == null || Objresult.Count() == 0)
            {
                BuildMessage(results, "第三方商城商户信息中未配置对应商城为智慧微店的基础参数，请核查！", "智慧微店物料下载");
                return results;
            }
            // Starting value only; GetZhwdToken replaces it with the parsed response.
            ZhwdApiResponseToken tokenResule = new ZhwdApiResponseToken();
            try
            {
                // Any exception from the HTTP call or the parsing is logged and reported as a
                // configuration error.
                tokenResule = GetZhwdToken(Objresult, tokenResule);
            }
            catch (Exception EX)
            {
                Logger.Error("智慧微店物料上传", EX.Message);
                BuildMessage(results, "第三方商城商户信息中配置对应商城为智慧微店的基础参数错误，请核查", "智慧微店物料上传");
                return results;
            }
            // A code other than 200 reports the API's msg. On success, data.access_token is read
            // further down.
            if (tokenResule.code != 200)
            {
                BuildMessage(results, tokenResule.msg, "智慧微店物料上传");
                return results;
            }
            // Collects each entry of an audited, enabled ZHWD mapping document, together with the
            // local material's number, localized name, base unit name (empty when NULL) and
            // conversion rate. The inner join on t_BD_Material keeps only entries whose
            // FMATERIALID matches a material row, so appended entries holding 0 are left out
            // unless such a row exists.
            string sqlSel = $@"SELECT b.FTHIRDMATERIALID AS productId,c.FNUMBER AS galvivioMaterialNo,cl.FNAME AS galvivioMaterialName,ISNULL(dl.FNAME,'') AS galvivioMaterialUnit,FCONVERSIONRATE AS ratio FROM T_DE_ThridMallMaterial a
                                            INNER JOIN T_DE_ThridMlMaterialEntry b ON a.fid=b.FID
                                            INNER JOIN t_BD_Material c ON b.FMATERIALID=c.FMATERIALID
                                            INNER JOIN t_BD_MaterialBase cb ON cb.FMATERIALID=c.FMATERIALID
                                            INNER JOIN T_BD_MATERIAL_L cl ON c.FMATERIALID=cl.FMATERIALID
                                            INNER JOIN T_BD_UNIT_L dl ON cb.FBASEUNITID=dl.FUNITID
                                            WHERE A.FTHIRDMALL='ZHWD' AND a.FDOCUMENTSTATUS='C' AND a.FFORBIDSTATUS='A'
                                            AND cl.FLOCALEID={ctx.UserLocale.LCID} AND dl.FLOCALEID={ctx.UserLocale.LCID}";
            // Headers with status 'Z' fail the 'C' filter. A document that just gained entries
            // through DownLoadZhwdMaterial therefore yields no rows here until its status is 'C'
            // again.
            DynamicObjectCollection dmMobj = DBUtils.ExecuteDynamicObject(ctx, sqlSel);
            if (dmMobj == null || dmMobj.Count == 0)
            {
                BuildMessage(results, "对应商城为智慧微店的物料数据为空（或未审核），请核查！", "智慧微店物料上传");
                return results;
            }
            // The payload carries the token, client_id and grant_id at the top level, plus one
            // item per mapped entry.
            ZhwdApiMaterialUpload zhwdApiMaterialUpload = new ZhwdApiMaterialUpload();
            zhwdApiMaterialUpload.access_token = tokenResule.data.access_token;
            zhwdApiMaterialUpload.client_id = Objresult[0]["client_id"].ToString();
            zhwdApiMaterialUpload.grant_id = Objresult[0]["grant_id"].ToString();
            //组装
            List<ZhwdApiMaterialUploadItem> listZhwdApiMaterialUploadItem = new List<ZhwdApiMaterialUploadItem>();
            foreach (var item in dmMobj)
            {
                ZhwdApiMaterialUploadItem materialUploadItem = new ZhwdApiMaterialUploadItem();
                materialUploadItem.galvivioMaterialName = item["galvivioMaterialName"].ToString();
                materialUploadItem.galvivioMaterialNo = item["galvivioMaterialNo"].ToString();
                materialUploadItem.galvivioMaterialUnit = item["galvivioMaterialUnit"].ToString();
                // The ratio is sent as a decimal string without trailing zeros: 2.5 stays "2.5"
                // and 2 stays "2".
                materialUploadItem.ratio = Convert.ToDecimal(item["ratio"]).ToString("G29", System.Globalization.CultureInfo.InvariantCulture);
                // productId is the third-party id stored on the entry; it ties each local material
                // to the mall's product.
                materialUploadItem.productId = item["productId"].ToString();
                listZhwdApiMaterialUploadItem.Add(materialUploadItem);
            }
            zhwdApiMaterialUpload.materials = listZhwdApiMaterialUploadItem;
            // Posts the serialized payload as the raw body with no extra headers. The reply is
            // parsed as ZhwdApiResponseToken because only code and msg are read. This call sits
            // outside any try, so a network or parse exception passes to the caller.
            ZhwdApiResponseToken responeUpload = JsonConvert.DeserializeObject<ZhwdApiResponseToken>(GetHttpResponseData(Objresult[0]["AUTHADDRESS"].ToString() + "/galvivio/materials", null, null, JsonConvert.SerializeObject(zhwdApiMaterialUpload)));
            if (responeUpload.code != 200)
            {
                BuildMessage(results, responeUpload.msg, "智慧微店物料上传");
                return results;
            }
            // Success is reported once for the whole batch, with no per-item result.
            BuildMessage(results, "上传成功", "智慧微店物料上传", true);
            return results;
        }

        /// <summary>
        /// 平台商品
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public OperateResultCollection DownLoadZhwdMaterial(Context ctx)
        {
            // Fetches the ZHWD product list, then either creates the mapping document or merges
            // into the existing one. The merge uses the same staging steps as DownLoadShMaterial.
            // Unlike that method, it handles a single document for the mall, uses the first
            // configuration row, and returns early on failure instead of looping.
            OperateResultCollection results = new OperateResultCollection();
            string sql = $@"SELECT SHOPID as grant_id,SHOPAPPID AS client_id, APPKEY AS client_secret,AUTHADDRESS
                            FROM POS_YZInfoDEF a
                            INNER JOIN t_TALNOVEL_YZShopInfo b ON a.FID=b.FID
                            WHERE a.FDOCUMENTSTATUS='C' AND a.FFORBIDSTATUS='A' AND a.FTHIRDMALL='ZHWD' ";
            DynamicObjectCollection Objresult = DBUtils.ExecuteDynamicObject(ctx, sql);
            if (Objresult == null || Objresult.Count() == 0)
            {
                BuildMessage(results, "第三方商城商户信息中未配置对应商城为智慧微店的基础参数，请核查！", "智慧微店物料下载");
                return results;
            }
            //获取token
            ZhwdApiResponseToken tokenResule = new ZhwdApiResponseToken();
            try
            {
                // The token request uses the first configuration row's client credentials and
                // grant id.
                tokenResule = GetZhwdToken(Objresult, tokenResule);
            }
            catch (Exception EX)
            {
                Logger.Error("智慧微店物料下载", EX.Message);
                BuildMessage(results, "第三方商城商户信息中配置对应商城为智慧微店的基础参数错误，请核查", "智慧微店物料下载");
                return results;
            }
            if (tokenResule.code != 200)
            {
                BuildMessage(results, tokenResule.msg, "智慧微店物料下载");
                return results;
            }
            //下载
            ZhwdApiResponseMaterial responeMaterialItem = new ZhwdApiResponseMaterial();
            try
            {
                // The product query sends client_id, access_token and grant_id as a JSON body, all
                // taken from the first configuration row.
                Dictionary<string, string> dicParam = new Dictionary<string, string>();
                dicParam.Add("client_id", Objresult[0]["client_id"].ToString());
                dicParam.Add("access_token", tokenResule.data.access_token);
                dicParam.Add("grant_id", Objresult[0]["grant_id"].ToString());
                responeMaterialItem = JsonConvert.DeserializeObject<ZhwdApiResponseMaterial>(GetHttpResponseData(Objresult[0]["AUTHADDRESS"].ToString() + "/galvivio/getESProducts", null, null, JsonConvert.SerializeObject(dicParam)));
            }
            catch (Exception EX)
            {
                Logger.Error("智慧微店物料下载", EX.Message);
                BuildMessage(results, "第三方商城商户信息中配置对应商城为智慧微店的基础参数错误，请核查", "智慧微店物料下载");
                return results;
            }
            if (responeMaterialItem.code != 200)
            {
                BuildMessage(results, responeMaterialItem.msg, "智慧微店物料下载");
                return results;
            }
            // An empty list ends the call with a failure result and leaves any existing document
            // untouched.
            if (responeMaterialItem.data.Count == 0)
            {
                BuildMessage(results, "下载的物料为空！", "智慧微店物料下载");
                return results;
            }
            //是否存在
            string select = "SELECT fid FROM T_DE_ThridMallMaterial WHERE FTHIRDMALL='ZHWD'";
            // This lookup filters by mall only, not by organization; the first fid found is the
            // one merged into.
            DynamicObjectCollection objMall = DBUtils.ExecuteDynamicObject(ctx, select);
            //是否存在
            if (objMall == null || objMall.Count() == 0)
            {
                // With no document yet, the whole response goes to SavaThirdMallMaterial, with
                // null in the slot for the SH response.
                ResponseInfo responseInfoRes = SavaThirdMallMaterial(ctx, null, responeMaterialItem);
                if (!responseInfoRes.Result)
                {
                    BuildMessage(results, responseInfoRes.ReturnValue.ToString(), "智慧微店物料下载保存");
                    return results;
                }
                else
                {
                    BuildMessage(results, $"下载完成，请继续完成物料对应关系中金蝶物料的设置！", "智慧微店物料下载", true);
                }
            }
            else
            {
                // The same staging merge as in DownLoadShMaterial: stage the rows, update matching
                // ids, append the rest, drop the temp table.
                using (SessionScope sessionScope = new SessionScope())
                {
                    string itemDefine = "(FTHIRDMATERIALID NVARCHAR(100)  NULL,FTHIRDMATERIALNAME NVARCHAR(100)  NULL,FTHIRDMATERIALSIZE NVARCHAR(100)  NULL,FTHIRDMATERIALUNIT NVARCHAR(100)  NULL)";
                    string tableName = DBUtils.CreateSessionTemplateTable(ctx, "TM_ThirdMallMaterial", itemDefine);
                    DataTable dataTableParam = CreateBillTable(tableName);
                    foreach (var itemRes in responeMaterialItem.data)
                    {
                        DataRow drParam = dataTableParam.NewRow();
                        // productId is the key used to match staging rows against existing
                        // entries.
                        drParam["FTHIRDMATERIALID"] = itemRes.productId;
                        drParam["FTHIRDMATERIALNAME"] = itemRes.skuName;
                        drParam["FTHIRDMATERIALSIZE"] = itemRes.skuType;
                        drParam["FTHIRDMATERIALUNIT"] = itemRes.unitName;
                        dataTableParam.Rows.Add(drParam);
                    }
                    SaveData(ctx, dataTableParam);//插入临时表
                    // The first matching header's fid; all updates and inserts below go to it.
                    int tid = Convert.ToInt32(objMall[0]["fid"]);
                    try
                    {
                        string sql1 = string.Format(@"/*dialect*/ update a  
                                                set a.FTHIRDMATERIALNAME=b.FTHIRDMATERIALNAME,
                                                      a.FTHIRDMATERIALSIZE=b.FTHIRDMATERIALSIZE,
                                                      a.FTHIRDMATERIALUNIT=b.FTHIRDMATERIALUNIT
                                                from T_DE_ThridMlMaterialEntry a  inner join {0} b ON a.FTHIRDMATERIALID=b.FTHIRDMATERIALID
                                                WHERE a.fid={1}", tableName, tid);
                        DBUtils.Execute(ctx, sql1);

                        string sql2 = string.Format(@"/*dialect*/ select FTHIRDMATERIALID,FTHIRDMATERIALNAME,FTHIRDMATERIALSIZE,FTHIRDMATERIALUNIT from {0} a 
                                               WHERE NOT EXISTS(SELECT 1 FROM T_DE_ThridMlMaterialEntry b WHERE a.FTHIRDMATERIALID=b.FTHIRDMATERIALID AND b.fid={1})", tableName, tid);
                        DynamicObjectCollection newItemColl = DBUtils.ExecuteDynamicObject(ctx, sql2);
                        if (newItemColl == null || newItemColl.Count() == 0)
                        {
                            BuildMessage(results, $"下载更新完成，无新增物料！", "智慧微店物料下载", true);
                        }
                        else
                        {
                            //找最大序号
                            string sql3 = $@"select max(fseq) FROM  T_DE_ThridMlMaterialEntry WHERE fid={tid}";
                            // New rows continue numbering after this value. If the scalar comes
                            // back as 0, the first new row gets FSeq 1.
                            int maxFseq = DBUtils.ExecuteScalar<int>(ctx, sql3, 0);
                            DataTable entryTable = CreateBillTable("T_DE_ThridMlMaterialEntry", 1);
                            IDBService service = Kingdee.BOS.Contracts.ServiceFactory.GetService<IDBService>(ctx);
                            List<int> dataArr = service.GetSequenceInt32(ctx, "T_DE_ThridMlMaterialEntry", newItemColl.Count()).ToList();
                            int index = 0;
                            foreach (var itemRes in newItemColl)
                            {
                                DataRow drParam = entryTable.NewRow();
                                drParam["FID"] = tid;
                                drParam["FEntryID"] = dataArr[index];
                                // With maxFseq 3 and one new product, the row gets FSeq 4.
                                drParam["FSeq"] = ++maxFseq;
                                drParam["FTHIRDMATERIALID"] = itemRes["FTHIRDMATERIALID"].ToString();
                                drParam["FTHIRDMATERIALNAME"] = itemRes["FTHIRDMATERIALNAME"].ToString();
                                drParam["FTHIRDMATERIALSIZE"] = (itemRes["FTHIRDMATERIALSIZE"] == null ? "" : itemRes["FTHIRDMATERIALSIZE"].ToString());
                                drParam["FTHIRDMATERIALUNIT"] = (itemRes["FTHIRDMATERIALUNIT"] == null ? "" : itemRes["FTHIRDMATERIALUNIT"].ToString());
                                drParam["FCOMPARISON"] = "对应";
                                drParam["FMATERIALID"] = 0;
                                entryTable.Rows.Add(drParam);
                                index++;
                            }
                            SaveData(ctx, entryTable);//插入实体
                            // Setting 'Z' takes the header out of UploadZhwdMaterial's 'C' filter
                            // until its status is set back.
                            string sql4 = $"UPDATE T_DE_ThridMallMaterial SET FDocumentStatus='Z' WHERE FID={tid}";
                            DBUtils.Execute(ctx, sql4);
                            BuildMessage(results, $"下载完成，有新增物料，请继续完成物料对应关系中金蝶物料的设置！", "智慧微店物料下载", true);
                        }
                    }
                    catch (Exception EX)
                    {
                        // Unlike the SH path, the result carries a fixed text, and the exception
                        // itself goes to the log on the next line.
                        BuildMessage(results, "智慧微店物料下载失败", "智慧微店物料下载保存");
                        Logger.Error("智慧微店物料下载保存", "", EX);
                    }
                    finally
                    {
                        // Drops the staging table whether the merge succeeded or failed.
                        DBUtils.DropSessionTemplateTable(ctx, tableName);
                    }
                }
            }
            // Every path that reaches this point has added exactly one result.
            return results;
        }

        /// <summary>
        /// Requests an access token from the auth endpoint of the first configuration row. The
        /// incoming tokenResule is never read; it is replaced by the parsed response, which is
        /// returned.
        /// </summary>
        private ZhwdApiResponseToken GetZhwdToken(DynamicObjectCollection Objresult, ZhwdApiResponseToken tokenResule)
        {
            Dictionary<string, string> dicParamToken = new Dictionary<string, string>();
            dicParamToken.Add("client_id", Objresult[0]["client_id"].ToString());
            dicParamToken.Add("client_secret", Objresult[0]["client_secret"].ToString());
            dicParamToken.Add("grant_id", Objresult[0]["grant_id"].ToString());
            // client_id, client_secret and grant_id are sent as a JSON body. The token path is
            // appended to AUTHADDRESS as is, so a trailing slash in AUTHADDRESS would give a
            // double slash.
            tokenResule = JsonConvert.DeserializeObject<ZhwdApiResponseToken>(GetHttpResponseData(Objresult[0]["AUTHADDRESS"].ToString() + "/galvivio/auth/token", null, null, JsonConvert.SerializeObject(dicParamToken)));
            return tokenResule;
        }

        /// <summary>
        /// 获取信管家物料
        /// </summary>
        /// <param name="vo"></param>
        /// <returns></returns>
        private string GetMaterialListFromApi(DynamicObject vo)
        {

            // Builds and sends the signed product query for one SH configuration row. The
            // signature covers method, timestamp, apiKey and secret; the ENT code is outside it.
            string authddress = vo["AUTHADDRESS"].ToString();//url
            Dictionary<string, string> dicParam = new Dictionary<string, string>();
            dicParam.Add("method", "platformApi/v1/product/query");
            // dicENT is passed as the param argument of GetHttpResponseData, so it becomes the
            // JSON body, not a header.
            Dictionary<string, string> dicENT = new Dictionary<string, string>();
            dicENT.Add("ent", vo["FENTCODE"].ToString());
            // The Unix epoch converted to local time. Subtracting its ticks from the local current
            // time keeps both values in the same time zone.
            DateTime dt1970 = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));
            // Ticks are 100-nanosecond units, so dividing by 10000 gives milliseconds: a
            // difference of 15,000,000 ticks becomes 1500.
            long currentTicks = (DateTime.Now.Ticks - dt1970.Ticks) / 10000;
            dicParam.Add("timestamp", currentTicks.ToString());
            dicParam.Add("apiKey", vo["apiKey"].ToString());
            dicParam.Add("secret", vo["secret"].ToString());
            // Keys are sorted before joining, so the string to sign always has the order apiKey,
            // method, secret, timestamp.
            var newDic = dicParam.OrderBy(o => o.Key).ToDictionary(p => p.Key, p => p.Value);
            var linkStr = "";
            foreach (KeyValuePair<string, string> O in newDic)
            {
                // Example: "apiKey=a&method=m&secret=s&timestamp=t&", then the trailing '&' is
                // trimmed before hashing.
                linkStr = linkStr + O.Key + "=" + O.Value + "&";
            }
            // The hash is the uppercase hex MD5 of the joined pairs.
            string mD5 = MD5(linkStr.TrimEnd('&'));//md5转换
            // sign and signType are added after hashing, so they are not part of the signed
            // string.
            dicParam.Add("sign", mD5);
            dicParam.Add("signType", "Md5");

            // dicParam fills the headerParams slot. Method, timestamp, apiKey, secret, sign and
            // signType therefore travel as HTTP headers, while the body holds only the ENT code.
            return GetHttpResponseData(authddress, dicENT, dicParam);

        }

        /// <summary>
        /// 获取返回结果
        /// </summary>
        /// <param name="url"></param>
        /// <param name="param"></param>
        /// <param name="headerParams"></param>
        /// <returns></returns>
        public string GetHttpResponseData(string url, Dictionary<string, string> param, Dictionary<string, string> headerParams = null,string objJson=null)
        {
            // Posts a JSON body to url and returns the response body as text. The body is objJson
            // when it is given, otherwise param serialized; when both are null, Newtonsoft writes
            // the literal null.
            HttpWebRequest request = null;
            string objstr = objJson;
            if (objJson==null)
            {
                objstr = JsonConvert.SerializeObject(param);
            }
            request = (HttpWebRequest)WebRequest.Create(url);
            request.ContentType = "application/json";
            request.Method = "post";
            // Each pair is added as is; Headers.Add throws for restricted header names such as
            // Content-Length.
            if (headerParams != null && headerParams.Count() > 0)
            {
                foreach (var item in headerParams)
                {
                    request.Headers.Add(item.Key, item.Value);
                }
            }
            // Content-Length is set from the UTF-8 byte count, not the character count; a Chinese
            // character takes three bytes.
            byte[] btBodys = Encoding.UTF8.GetBytes(objstr);
            request.ContentLength = btBodys.Length;
            // The whole body is written before GetResponse is called.
            using (Stream stream = request.GetRequestStream())//创建请求流
            {
                stream.Write(btBodys, 0, btBodys.Length);
                stream.Close();
            }
            // GetResponse throws WebException for error status codes, so callers see such failures
            // as exceptions rather than as a body.
            using (WebResponse response = request.GetResponse())//创建响应
            using (Stream stream = response.GetResponseStream())
            {
                string result = string.Empty;
                using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
                {
                    // The response is read as UTF-8 whatever charset the server declares.
                    result = sr.ReadToEnd();
                    sr.Close();
                }
                response.Close();
                return result;
            }
        }

        /// <summary>
        /// MD5加密
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private string MD5(string s)
        {
            // Returns the MD5 hash of s as 32 uppercase hex characters, two for each byte of the
            // 16-byte digest.
            char[] hexDigits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
            MD5 md5 = new MD5CryptoServiceProvider();
            // ASCII encoding turns any non-ASCII character into '?' before hashing, so such input
            // hashes as if it held question marks.
            byte[] btNew = Encoding.ASCII.GetBytes(s);
            byte[] btSign = md5.ComputeHash(btNew);
            int length = btSign.Length;
            char[] str = new char[length * 2];
            int k = 0;
            for (int i = 0; i < length; i++)
            {
                byte byte0 = btSign[i];
                // High nibble first: the byte 0x3C yields '3' and then 'C'. The shift binds
                // tighter than &, so this reads as (byte0 >> 4) & 0xf.
                str[k++] = hexDigits[byte0 >> 4 & 0xf];
                str[k++] = hexDigits[byte0 & 0xf];
            }
            return new string(str);
        }
        #region 公共帮助方法
        /// <summary>
        /// Builds an in-memory bill view for form formid. It loads the form metadata, creates the
        /// import view type by its assembly-qualified name through reflection, and initializes it
        /// with the parameters from CreateOpenParameter.
        /// </summary>
        private IBillView CreateView(Context cxt, string formid)
        {
            var metadata = MetaDataServiceHelper.Load(cxt, formid, true) as FormMetadata;
            var form = metadata.BusinessInfo.GetForm();
            // Type.GetType returns null if the assembly can't be loaded, and
            // Activator.CreateInstance then throws.
            Type type = Type.GetType("Kingdee.BOS.Web.Import.ImportBillView,Kingdee.BOS.Web");
            IDynamicFormViewService dynamicFormViewService = (IDynamicFormViewService)Activator.CreateInstance(type);
            var openParam = CreateOpenParameter(cxt, metadata);

            var formKey = form.GetFormServiceProvider();

            dynamicFormViewService.Initialize(openParam, formKey);

            // The as cast yields null if the created service is not an IBillView.
            return dynamicFormViewService as IBillView;
        }

        /// <summary>
        /// Prepares parameters for opening the form in add-new mode, with a fresh page id, no
        /// primary key and empty default bill type and flow. Each form plug-in sees them through
        /// PreOpenForm before they are returned.
        /// </summary>
        private BillOpenParameter CreateOpenParameter(Context cxt, FormMetadata meta)
        {
            var form = meta.BusinessInfo.GetForm();

            var openParam = new BillOpenParameter(form.Id, meta.GetLayoutInfo().Id);
            openParam.Context = cxt;
            openParam.ServiceName = form.FormServiceName;
            openParam.PageId = Guid.NewGuid().ToString();
            openParam.FormMetaData = meta;
            openParam.Status = OperationStatus.ADDNEW;

            openParam.PkValue = null;
            openParam.CreateFrom = CreateFrom.Default;
            openParam.DefaultBillTypeId = "";
            openParam.DefaultBusinessFlowId = "";

            openParam.SetCustomParameter("ShowConfirmDialogWhenChangeOrg", false);

            // The plug-ins are created once, stored on the parameters and then run in list order.
            // Whatever a plug-in changes in PreOpenForm lands on the same openParam that is
            // returned.
            var plugins = form.CreateFormPlugIns();
            openParam.SetCustomParameter(FormConst.PlugIns, plugins);
            PreOpenFormEventArgs args = new PreOpenFormEventArgs(cxt, openParam);
            foreach (var plugin in plugins)
            {
                plugin.PreOpenForm(args);
            }

            return openParam;
        }

        /// <summary>
        /// 插入错误信息
        /// </summary>
        /// <param name="opResults"></param>
        /// <param name="message"></param>
        /// <param name="name"></param>
        /// <param name="IsSuccess"></param>
        private void BuildMessage(OperateResultCollection opResults, string message, string name, bool IsSuccess = false)
        {
            // Appends one result to opResults. Results count as failures unless IsSuccess is
            // passed as true. Name gets a fixed prefix, and PKValue gets the same fixed text for
            // every result.
            OperateResult opResult = new OperateResult();
            opResult.Message = message;
            opResult.Name = $"结果:{name}";
            opResult.SuccessStatus = IsSuccess;
            opResult.PKValue = "THirdMallMaterialBill";
            opResults.Add(opResult);
        }

        /// <summary>
        /// 初始化数据表
        /// </summary>
        /// <returns></returns>
        private DataTable CreateBillTable(string tableName, int type = 0)
        {

            //表头信息
            DataTable dtTmp = new DataTable(tableName);
            //行
            if (type == 1)
            {
                // Type 1 shapes the table like the mapping entry table, putting the five key and
                // mapping columns first. Any other type gives only the four material columns used
                // by the staging table.
                var idField = new DataColumn("FID", typeof(Int32));
                var entryIdField = new DataColumn("FEntryID", typeof(Int32));
                var seqField = new DataColumn("FSeq", typeof(Int32));
                var matchStateField = new DataColumn("FCOMPARISON", typeof(String));
                var fmaterialIdField = new DataColumn("FMATERIALID", typeof(Int32));
                dtTmp.Columns.Add(idField);
                dtTmp.Columns.Add(entryIdField);
                dtTmp.Columns.Add(seqField);
                dtTmp.Columns.Add(matchStateField);
                dtTmp.Columns.Add(fmaterialIdField);
            }

            // These four material columns are added for every type.
            var FTHIRDMATERIALID = new DataColumn("FTHIRDMATERIALID", typeof(string));
            var FTHIRDMATERIALNAME = new DataColumn("FTHIRDMATERIALNAME", typeof(string));
            var FTHIRDMATERIALSIZE = new DataColumn("FTHIRDMATERIALSIZE", typeof(string));
            var FTHIRDMATERIALUNIT = new DataColumn("FTHIRDMATERIALUNIT", typeof(string));
            dtTmp.Columns.Add(FTHIRDMATERIALID);
            dtTmp.Columns.Add(FTHIRDMATERIALNAME);
            dtTmp.Columns.Add(FTHIRDMATERIALSIZE);
            dtTmp.Columns.Add(FTHIRDMATERIALUNIT);
            return dtTmp;
        }

        /// <summary>
        /// Bulk-inserts each table, splitting any table with more than 5000 rows into batches of at
        /// most 5000. For example, 12000 rows go in as 5000, 5000 and 2000, and exactly 10000 rows
        /// go in as two batches with no empty third one.
        /// </summary>
        private void SaveData(Context ctx, params DataTable[] dts)
        {
            foreach (DataTable dt in dts)
            {
                if (dt.Rows.Count > 5000)
                {
                    // Clone copies the schema and table name but no rows, so every batch keeps the
                    // destination name.
                    DataTable tmp_dt = dt.Clone();
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        DataRow row = tmp_dt.NewRow();
                        // The values are copied into a new row of the clone because DataTable
                        // rejects adding a row that already belongs to dt.
                        row.ItemArray = dt.Rows[i].ItemArray;
                        tmp_dt.Rows.Add(row);

                        // A full batch is sent and cleared. The else branch flushes the remainder
                        // at the last row, and is skipped when the last row has just completed a
                        // batch.
                        if (tmp_dt.Rows.Count == 5000)
                        {
                            DBUtils.BulkInserts(ctx, tmp_dt);
                            tmp_dt.Rows.Clear();
                        }
                        else if (i == dt.Rows.Count - 1)
                        {
                            // Sends the final partial batch.
                            DBUtils.BulkInserts(ctx, tmp_dt);
                            tmp_dt.Rows.Clear();
                        }
                    }
                }
                else
                    DBUtils.BulkInserts(ctx, dt);
            }
        }
        #endregion
        #region 蜀海返回的实体值
        /// <summary>
        /// Parsed reply of the SH product query. orgid, orgname and ent are filled from the
        /// configuration row after parsing.
        /// </summary>
        public class ShApiResponse
        {
            /// <summary>
            /// Compared with 200 to decide success.
            /// </summary>
            public int status { get; set; }

            /// <summary>
            /// Shown to the user when status is not 200.
            /// </summary>
            public string message { get; set; }

            public long timestamp { get; set; }
            /// <summary>
            /// 组织id
            /// </summary>
            public int orgid { get; set; }
            /// <summary>
            /// 组织名称
            /// </summary>
            public string orgname { get; set; }
            /// <summary>
            /// ENT码
            /// </summary>
            public string ent { get; set; }
            /// <summary>
            /// 数据
            /// </summary>
            public List<ShApiResponseItem> data { get; set; }
        }

        /// <summary>
        /// One product in the SH reply. Only materialNumber, skuName, skuType and unitName are
        /// copied into the staging table.
        /// </summary>
        public class ShApiResponseItem
        {
            /// <summary>
            /// 商品编码
            /// </summary>
            public string materialNumber { get; set; }
            /// <summary>
            /// 商品名称
            /// </summary>
            public string skuName { get; set; }
            /// <summary>
            /// 购买单位
            /// </summary>
            public string unitName { get; set; }
            /// <summary>
            /// 商品规格
            /// </summary>
            public string skuType { get; set; }
            /// <summary>
            /// 客户商品编码
            /// </summary>
            public string customerMaterialNumber { get; set; }
            /// <summary>
            /// 所属城市
            /// </summary>
            public string citySiteName { get; set; }
            /// <summary>
            /// 所属工厂
            /// </summary>
            public string factoryName { get; set; }
            /// <summary>
            /// 所属商城
            /// </summary>
            public string memberName { get; set; }
        }
        #endregion

        #region 智慧微店
        /// <summary>
        /// 获取token
        /// </summary>
        public class ZhwdApiResponseToken
        {
            /// <summary>
            /// code
            /// </summary>
            public int code { get; set; }
            /// <summary>
            /// 描述
            /// </summary>
            public string msg { get; set; }
            /// <summary>
            ///返回值
            /// </summary>
            public ZhwdApiResponseTokenItem data { get; set; }
        }
        /// <summary>
        /// 获取token返回值
        /// </summary>
        public class ZhwdApiResponseTokenItem
        {
            /// <summary>
            ///返回值
            /// </summary>
            public string access_token { get; set; }
        }


        /// <summary>
        /// 获取物料
        /// </summary>
        public class ZhwdApiResponseMaterial
        {
            /// <summary>
            /// code
            /// </summary>
            public int code { get; set; }
            /// <summary>
            /// 描述
            /// </summary>
            public string msg { get; set; }
            /// <summary>
            ///返回值
            /// </summary>
            public List<ZhwdApiResponseMaterialItem> data { get; set; }
        }
        /// <summary>
        /// 获取物料返回值
        /// </summary>
        public class ZhwdApiResponseMaterialItem
        {
            /// <summary>
            /// 商品编码
            /// </summary>
            public string productId { get; set; }
            /// <summary>
            /// 商品名称
            /// </summary>
            public string skuName { get; set; }
            /// <summary>
            /// 购买单位
            /// </summary>
            public string unitName { get; set; }
            /// <summary>
            /// 商品规格
            /// </summary>
            public string skuType { get; set; }
            /// <summary>
            /// 客户商品编码
            /// </summary>
            public string customerMaterialNumber { get; set; }
            /// <summary>
            /// 所属城市
            /// </summary>
            public string citySiteName { get; set; }
            /// <summary>
            /// 所属工厂
            /// </summary>
            public string factoryName { get; set; }
            /// <summary>
            /// 所属商城
            /// </summary>
            public string memberName { get; set; }
        }

        /// <summary>
        /// 上传物料
        /// </summary>
        public class ZhwdApiMaterialUpload
        {
            /// <summary>
            /// 应用id
            /// </summary>
            public string client_id { get; set; }
            /// <summary>
            /// accessToken
            /// </summary>
            public string access_token { get; set; }
            /// <summary>
            /// 主体id
            /// </summary>
            public string grant_id { get; set; }
            /// <summary>
            /// 商品集合
            /// </summary>
            public List<ZhwdApiMaterialUploadItem> materials { get; set; }
        }
        /// <summary>
        /// 上传物料集合
        /// </summary>
        public class ZhwdApiMaterialUploadItem
        {
            /// <summary>
            /// 商品编码
            /// </summary>
            public string productId { get; set; }
            /// <summary>
            /// 单位
            /// </summary>
            public string galvivioMaterialUnit { get; set; }
            /// <summary>
            /// 编码
            /// </summary>
            public string galvivioMaterialNo { get; set; }
            /// <summary>
            /// 名称
            /// </summary>
            public string galvivioMaterialName { get; set; }
            /// <summary>
            /// 转换率
            /// </summary>
            public string ratio { get; set; }
        }
        #endregion
    }

}
