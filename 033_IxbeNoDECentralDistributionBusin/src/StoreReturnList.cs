/*
 * Adds two attachment features to the store return bill list. The "tbExcel" toolbar button looks
 * up the attachments of each selected bill, passes each one to ExportAttachments.GetFile with a
 * working folder, packs that folder into a tar archive and opens a modal download form for it.
 * List export works in two steps. BeforeExportData first adds one extra column for each attachment
 * slot, up to the highest attachment count of any bill. FormatCellValue then fills each such cell
 * with a relative file path, using Enclosure to fetch the attachment at that position.
 */
using System;
using System.ComponentModel;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Contracts.Report;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.ExcelToolHelper;


namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("门店退货单列表插件")]
    public class StoreReturnList : AbstractListPlugIn
    {
        

        /// <summary>
        /// Only the "tbExcel" button is handled here; any other key goes straight to the base
        /// handler below.
        /// </summary>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            string barItemKey = e.BarItemKey;
            if (barItemKey != null && barItemKey == "tbExcel")
            {
                ListSelectedRowCollection listSelectedRowCollection = this.ListView.SelectedRowsInfo;
                // The working folder is the application base directory with "tempfilePath"
                // appended to it.
                string startupPath = AppDomain.CurrentDomain.BaseDirectory;
                string target = startupPath + "tempfilePath";
                ExportAttachments export = new ExportAttachments();
                // With no selected rows the method returns early, so nothing is exported and the
                // base handler is not called.
                if (listSelectedRowCollection != null && listSelectedRowCollection.Count > 0)
                {
                    foreach (ListSelectedRow masterId in listSelectedRowCollection)
                    {
                        // The subquery turns the bill number into the bill's FID. Ordering by FID
                        // gives the same attachment order that Enclosure uses, so the
                        // position-based cell values line up with this loop.
                        string sql = @"select FID,FBILLNO,FFILESTORAGE,FFILEID,FATTACHMENT,FATTACHMENTNAME,FEXTNAME from T_BAS_ATTACHMENT 
                                where FBILLTYPE = 'DE_SCMS_DRB' and FINTERID  in (select FID from T_SCMS_DRB where FBILLNO = @FBillNo) order by FID ";
                        DynamicObjectCollection attachments = DBServiceHelper.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, new SqlParam[] { new SqlParam("@FBillNo", KDDbType.String, masterId.BillNo) });
                        if (attachments != null && attachments.Count > 0)
                        {
                            // The counter j starts at 1 and restarts for each bill, so it numbers
                            // the attachments within a single bill.
                            var j = 1;
                            foreach (DynamicObject attachment in attachments)
                            {
                                // target is replaced by whatever GetFile returns, so later calls,
                                // the archive step and the delete step all use that returned path.
                                target = export.GetFile(this.Context, attachment, target, j);
                                j++;
                            }
                        }
                    }
                    // The archive name is fixed, so every export writes to the same file name
                    // inside target.
                    export.CompressTarFile(target, target + "\\附件_门店退货单.tar");
                    export.DeleteDir1(target);
                    // The download URL is built from the temp file path constant and the same
                    // fixed archive name written above.
                    string url = PathUtils.GetServerPath(KeyConst.TEMPFILEPATH, "\\附件_门店退货单.tar");
                    DynamicFormShowParameter parameter = new DynamicFormShowParameter();
                    // The built-in file download form receives the archive location through its
                    // "url" custom parameter.
                    parameter.FormId = "BOS_FileDownload";
                    parameter.OpenStyle.ShowType = ShowType.Modal;
                    parameter.CustomParams.Add("url", url);
                    base.View.ShowForm(parameter);
                }
                else
                {
                    return;
                }
            }
            // This is reached by all other buttons and by "tbExcel" after a download with a
            // selection.
            base.BarItemClick(e);
        }

        public override void BeforeExportData(BeforeExportDataArgs e)
        {
            base.BeforeExportData(e);
            // Attachments are grouped by bill number and sorted by count in descending order, so
            // the first row holds the largest count of any bill.
            string sql = string.Format(@"select count(FBILLNO) as coun,FBILLNO from T_BAS_ATTACHMENT 
                        where FBILLTYPE = 'DE_SCMS_DRB' 
                        GROUP BY FBILLNO
                        order by coun desc");
            // An empty parameter array is passed because this query takes no parameters.
            DynamicObjectCollection attachmentCounts = DBServiceHelper.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, new SqlParam[0]);
            // One extra header is added for each attachment of the bill with the most
            // attachments. Numbering starts at 1, so the keys are FENCLOSURE1, FENCLOSURE2 and
            // so on. The ForeColor property carries the key.
            int maxCount = (attachmentCounts != null && attachmentCounts.Count > 0) ? Convert.ToInt32(attachmentCounts[0]["coun"]) : 0;
            int j = 1;
            while (j <= maxCount)
            {
                var header = new ExcelField();
                header.FieldName = "附件" + j.ToString();
                header.ForeColor = "FENCLOSURE" + j.ToString();
                e.Headers.Add(header);
                j++;
            }
        }

        public override void FormatCellValue(FormatCellValueArgs args)
        {
            IDataRow dataRow = args.DataRow;
            DynamicObject objs;
            // The header key is upper-cased so that case differences still match. Only FENCLOSURE1
            // to FENCLOSURE9 produce values, so any extra columns added by BeforeExportData stay
            // empty.
            switch (args.Header.Key.ToUpperInvariant())
            {
                case "FENCLOSURE1":
                    // Column FENCLOSUREn asks for the attachment at zero-based position n-1. For
                    // example, bill R001 with FEXTNAME ".jpg" in column FENCLOSURE3 becomes
                    // 附件_门店退货单\R001_03.jpg.
                    objs = Enclosure(Convert.ToString(dataRow["FBIllNO"]), 0);
                    // A null result means the bill has fewer attachments than this column number,
                    // and the cell keeps its default value.
                    if (objs != null)
                    {
                        args.FormateValue = "附件_门店退货单\\" + Convert.ToString(dataRow["FBIllNO"]) + "_01" + Convert.ToString(objs["FEXTNAME"]);
                    }
                    break;
                case "FENCLOSURE2":
                    objs = Enclosure(Convert.ToString(dataRow["FBIllNO"]), 1);
                    if (objs != null)
                    {
                        args.FormateValue = "附件_门店退货单\\" + Convert.ToString(dataRow["FBIllNO"]) + "_02" + Convert.ToString(objs["FEXTNAME"]);
                    }
                    break;
                case "FENCLOSURE3":
                    objs = Enclosure(Convert.ToString(dataRow["FBIllNO"]), 2);
                    if (objs != null)
                    {
                        args.FormateValue = "附件_门店退货单\\" + Convert.ToString(dataRow["FBIllNO"]) + "_03" + Convert.ToString(objs["FEXTNAME"]);
                    }
                    break;
                case "FENCLOSURE4":
                    objs = Enclosure(Convert.ToString(dataRow["FBIllNO"]), 3);
                    if (objs != null)
                    {
                        args.FormateValue = "附件_门店退货单\\" + Convert.ToString(dataRow["FBIllNO"]) + "_04" + Convert.ToString(objs["FEXTNAME"]);
                    }
                    break;
                case "FENCLOSURE5":
                    objs = Enclosure(Convert.ToString(dataRow["FBIllNO"]), 4);
                    if (objs != null)
                    {
                        args.FormateValue = "附件_门店退货单\\" + Convert.ToString(dataRow["FBIllNO"]) + "_05" + Convert.ToString(objs["FEXTNAME"]);
                    }
                    break;
                case "FENCLOSURE6":
                    objs = Enclosure(Convert.ToString(dataRow["FBIllNO"]), 5);
                    if (objs != null)
                    {
                        args.FormateValue = "附件_门店退货单\\" + Convert.ToString(dataRow["FBIllNO"]) + "_06" + Convert.ToString(objs["FEXTNAME"]);
                    }
                    break;
                case "FENCLOSURE7":
                    objs = Enclosure(Convert.ToString(dataRow["FBIllNO"]), 6);
                    if (objs != null)
                    {
                        args.FormateValue = "附件_门店退货单\\" + Convert.ToString(dataRow["FBIllNO"]) + "_07" + Convert.ToString(objs["FEXTNAME"]);
                    }
                    break;
                case "FENCLOSURE8":
                    objs = Enclosure(Convert.ToString(dataRow["FBIllNO"]), 7);
                    if (objs != null)
                    {
                        args.FormateValue = "附件_门店退货单\\" + Convert.ToString(dataRow["FBIllNO"]) + "_08" + Convert.ToString(objs["FEXTNAME"]);
                    }
                    break;
                case "FENCLOSURE9":
                    objs = Enclosure(Convert.ToString(dataRow["FBIllNO"]), 8);
                    if (objs != null)
                    {
                        args.FormateValue = "附件_门店退货单\\" + Convert.ToString(dataRow["FBIllNO"]) + "_09" + Convert.ToString(objs["FEXTNAME"]);
                    }
                    break;
                // Ordinary list columns are left to the default formatting.
                default:
                    break;

            }
        }

        /// <summary>
        /// Runs one query per call, which means one query per attachment cell in the export. It
        /// returns the attachment row at the given zero-based position in FID order. It returns
        /// null when the bill has no attachments or fewer than index+1 of them.
        /// </summary>
        public DynamicObject Enclosure(string FBIllNO, int index)
        {
            Kingdee.BOS.Orm.DataEntity.DynamicObject attachment;
            string sql = @"select FID,FBILLNO,FFILESTORAGE,FFILEID,FATTACHMENT,FATTACHMENTNAME,FEXTNAME from T_BAS_ATTACHMENT 
                                where FBILLTYPE = 'DE_SCMS_DRB' and FINTERID  in (select FID from T_SCMS_DRB where FBILLNO = @FBillNo) order by FID";
            DynamicObjectCollection attachments = DBServiceHelper.ExecuteDynamicObject(this.Context, sql, null, null, CommandType.Text, new SqlParam[] { new SqlParam("@FBillNo", KDDbType.String, FBIllNO) }); ;
            if (attachments != null && attachments.Count > 0)
            {
                // This check keeps the indexer in range. For example, with two attachments, index
                // 2 returns null rather than reading past the end.
                if (attachments.Count > index)
                {
                    attachment = attachments[index];
                }
                else
                {
                    attachment = null;
                }
            }
            else
            {
                attachment = null;
            }
            return attachment;
        }
    }
}
