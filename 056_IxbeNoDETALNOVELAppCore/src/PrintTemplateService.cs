/*
 * Stores print templates uploaded with form fields and files, and serves a station's template
 * attachments. SavePrintTemplate looks templates up by their decoded name. It updates the
 * description of every match and replaces their attachments, or creates a new template when
 * nothing matches. Process routes the "getrtfiles" action to GetShopRTFiles. GetShopRTFiles lists
 * attachment file ids for enabled templates that are linked to an organization's stations and
 * whose link timestamp is newer than the caller's.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.App.Core;
using IxbeNo.DE.Common.BusinessEntity.TALNOVEL;
using IxbeNo.DE.Contracts;
using IxbeNo.DE.Core;
using IxbeNo.DE.TALNOVEL.Contracts;
using System.Text;
using Kingdee.BOS.Contracts;
using Newtonsoft.Json.Linq;

namespace IxbeNo.DE.TALNOVEL.App.Core
{
    public class PrintTemplateService : IPrintTemplateService
    {
        private const string JALMEREN_PRINTTEMPLATE = "JALMEREN_PrintTemplate";
        public ResponseInfoV2 SavePrintTemplate(Context ctx, Dictionary<string, byte[]> files, NameValueCollection form)
        {
            //保存文件附件
            ResponseInfoV2 resp = new ResponseInfoV2 { Result = false, ReturnValue = string.Empty };
            // The metadata is loaded once, and its dynamic object type is used both for the new
            // template object and for loading existing templates.
            var metadata = MetaDataServiceHelper.Load(ctx,JALMEREN_PRINTTEMPLATE,true) as FormMetadata;
            //打印模板dynamicObject
            var ptobj = new DynamicObject(metadata.BusinessInfo.GetDynamicObjectType());
            try
            {
                // The sequence "=\r\n" is stripped before URL-decoding as UTF-8. A missing "name"
                // field throws here, and the catch turns that into a failure response.
                string name = HttpUtility.UrlDecode(form["name"].Replace("=\r\n", ""), Encoding.UTF8);
                List<int> ptIds = GetPTFromName(ctx, name);
                if (!ptIds.Any())
                {
                    // The placeholder id 0 makes the loop run exactly once through the create
                    // branch when no template has this name.
                    ptIds.Add(0);
                }
                foreach (var ptId in ptIds)
                {
                    if (ptId > 0)
                    {
                        var dynObject = BusinessDataServiceHelper.Load(ctx, new object[] { ptId.ToString() }, metadata.BusinessInfo.GetDynamicObjectType());
                        List<DynamicObject> _lstUpdateDynObj = new List<DynamicObject>();
                        // Only the description and modify date are changed on existing templates;
                        // name and template type stay as stored.
                        foreach (DynamicObject item in dynObject)
                        {
                            item["Description"] = HttpUtility.UrlDecode(form["description"].Replace("=\r\n", ""), Encoding.UTF8);
                            item["FModifyDate"] = DateTime.Now;
                            _lstUpdateDynObj.Add(item);
                        }
                        // The Id and Number of the saved template are copied onto ptobj because
                        // the attachment key below reads them from ptobj for both branches.
                        var savedObj = BusinessDataServiceHelper.Save(ctx, _lstUpdateDynObj.ToArray())[0];
                        ptobj["Id"] = savedObj["Id"];
                        ptobj["Number"] = savedObj["Number"];
                    }
                    else
                    {
                        ptobj["Name"] = name;
                        ptobj["TemplateType"] = form["templateType"];
                        ptobj["Description"] = HttpUtility.UrlDecode(form["description"].Replace("=\r\n", ""), Encoding.UTF8);
                        ptobj["ForbidStatus"] = "A";
                        var saveResult = BusinessDataServiceHelper.Save(ctx, metadata.BusinessInfo, ptobj, null, "");
                        // A failed save with no result object throws with an empty message.
                        // Otherwise all validation messages are joined with a full-width
                        // semicolon.
                        if (saveResult == null || !saveResult.IsSuccess)
                        {
                            throw new Exception(saveResult == null ? string.Empty : string.Join("；", saveResult.ValidationErrors.Select(e => e.Message)));
                        }
                    }
                    // Attachments are touched only when files were sent, so a description-only
                    // save keeps the existing files.
                    if (files.Count > 0)
                    {
                        if (ptId > 0)
                        {
                            // Existing attachments of the template are deleted before the upload,
                            // so the uploaded files replace the old set rather than add to it.
                            ExtendFieldUtil.DeleteAttachFile(ctx, ExtendFieldUtil.GetBillAttachFile(ctx, ptId.ToString(), JALMEREN_PRINTTEMPLATE, " ", "-1"));
                            UpdateStationRelation(ctx, ptId);
                        }
                        ExtendFieldUtil.UploadAttachFile(ctx,
                                       files,
                                       new Kingdee.BOS.Core.Attachment.AttachmentKey
                                       {
                                           BillInterID = ptobj["Id"].ToString(),
                                           BillNo = ptobj["Number"].ToString(),
                                           BillType = JALMEREN_PRINTTEMPLATE,
                                           EntryKey = " ",
                                           EntryInterID = "-1"
                                       },
                                       null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including validation and upload errors, is reported as code 404
                // with the exception text appended, not thrown.
                resp.Code = 404;
                resp.Result = false;
                resp.Message = "保存失败！" + ex.Message;
                return resp;
            }

            resp.Result = true;
            resp.Message = "保存成功！";
            return resp;
        }

        /// <summary>
        /// 通过模板名称获取所有打印模板id 
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private List<int> GetPTFromName(Context ctx, string name)
        {
            var sql = @"SELECT T.FID FROM T_JALMEREN_PrintTemplate t
INNER JOIN T_JALMEREN_PrintTemplate_l l ON t.FID = l.FID
WHERE l.FNAME = @name";
            var sqlParams = new List<SqlParam>() { new SqlParam("@name", KDDbType.String, name) };
            var reader = DBUtils.ExecuteEnumerable(ctx, sql, CommandType.Text, sqlParams.ToArray());
            // Every template whose localized name matches is returned, in any locale, so one name
            // can map to several ids.
            return reader.Select(x => x.GetInt32(0)).ToList();
        }
        /// <summary>
        /// 更新站点与打印模板的关联
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="ptId"></param>
        private void UpdateStationRelation(Context ctx, long ptId)
        {
            // The statement writes each matching row's own FPRINTTMPLID back, so it changes no
            // column values through the SET itself while still updating every station row linked
            // to the template.
            var sql = "UPDATE T_JALMEREN_StationPT SET FPRINTTMPLID = FPRINTTMPLID WHERE FPRINTTMPLID=@ptid";
            DBUtils.Execute(ctx, sql, new SqlParam("@ptid", KDDbType.Int64, ptId));
        }

        public ResponseInfo Process(Context ctx, ContactInfo contact)
        {
            // The action is the second '/'-separated segment, for example
            // "printtemplate/getRTFiles" gives "getRTFiles". An action name with no '/' throws
            // here.
            string apiAction = contact.ActionName.Split('/').ElementAt(1);
            ResponseInfoV2 resp = new ResponseInfoV2 { Result = false };
            switch (apiAction.ToLower())
            {
                case "getrtfiles":
                    resp = this.GetShopRTFiles(ctx, contact);
                    break;
                default:
                    // Any unrecognized action returns code 303 with its text from MessageHelper
                    // and Result false.
                    resp.Code = 303;
                    resp.Message = MessageHelper.GetCodeMessage(303);
                    break;
            }
            return resp;
        }

        private ResponseInfoV2 GetShopRTFiles(Context ctx, ContactInfo contact)
        {
            ResponseInfoV2 resp = new ResponseInfoV2 { Result = true, ReturnValue = string.Empty };

            int orgId = 0;
            string stationNo = null;
            long timestamp = 0;
            contact.PostData.HandleToken(filter =>
            {
                orgId = filter.GetValue<int>("OrgId");
                // A missing station number becomes empty, which leaves out the station filter
                // below. A missing timestamp stays 0.
                stationNo = filter.Value<string>("stationNo") ?? string.Empty;
                timestamp = filter.Value<long>("timestamp");
            });
            // Only enabled templates (FFORBIDSTATUS 'A') that have attachments of this bill type
            // are returned, one row per attachment per linked station.
            var ptSql = @"/*dialect*/ SELECT at.FFILEID, s.FNUMBER, CONVERT(BIGINT, spt.FTIMESTAMP) AS TIMESTAMP FROM POS_STATIONMACIP s
INNER join T_JALMEREN_StationPT spt ON s.fid = spt.FID
INNER JOIN T_JALMEREN_PrintTemplate pt ON spt.FPRINTTMPLID = pt.FID AND pt.FFORBIDSTATUS = 'A'
INNER JOIN T_BAS_ATTACHMENT at ON at.FBILLTYPE='JALMEREN_PrintTemplate' AND at.FINTERID=pt.FID
WHERE s.FUSEORGID = @useOrgId AND spt.FTIMESTAMP > @t";
            List<SqlParam> pars = new List<SqlParam>();
            if (!string.IsNullOrEmpty(stationNo))
            {
                ptSql += " AND s.FNUMBER = @fnumber";
                pars.Add(new SqlParam("@fnumber", KDDbType.String, stationNo));
            }
            pars.Add(new SqlParam("@useOrgId", KDDbType.Int32, orgId));
            pars.Add(new SqlParam("@t", KDDbType.Int64, timestamp));
            // Each row becomes FFileId, FNumber and Timestamp. A caller passing the largest
            // Timestamp it has received gets only links with a greater value next time, and
            // passing 0 returns every row with a positive timestamp.
            resp.ReturnValue = DBUtils.ExecuteEnumerable(ctx, ptSql, CommandType.Text, pars.ToArray()).Select(x => new { FFileId = x[0], FNumber = x[1], Timestamp = x[2] }).ToList();

            return resp;
        }
    }
}
