/*
 * Edits the whole delivery-scope table as one grid. On load, every row of
 * T_TALNOVEL_DistributionScope is copied into the FEntity entry. The save button checks
 * permission, validates the grid, then makes the table match the grid. Save loads the grid rows
 * into the work table Temp_DistributionScope and runs one MERGE keyed on province, city and area,
 * so table rows missing from the grid are deleted. The import button opens an upload form and
 * appends spreadsheet rows by code. The template button writes an Excel file holding only a
 * caption row and offers it for download.
 */
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.ServiceHelper.Excel;
using Kingdee.BOS.Util;
using System.ComponentModel;
using System.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeNo.DE.Common;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("配送范围动态表单插件")]
    public class DistributionScopeEdit : AbstractDynamicFormPlugIn
    {
        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            //加载数据
            string entityKey = "FEntity";
            // The grid is emptied first so a reload never leaves stale or doubled rows; it is then
            // rebuilt with one entry row per database row.
            View.Model.DeleteEntryData(entityKey);
            DynamicObjectCollection entryData = GetDistributionScopeInfo(Context);
            // With no rows in the table the grid simply stays empty.
            if (entryData == null || entryData.Count == 0)
            {
                return;
            }
            var stocklist = entryData.ToList();
            for (int i = 0; i < stocklist.Count; i++)
            {
                // Because the grid was cleared above, the row just created has index i; for
                // example, the third database row fills entry index 2.
                View.Model.CreateNewEntryRow(entityKey);
                View.Model.SetValue("FOrgID", stocklist[i]["FORGID"], i);
                View.Model.SetValue("FProvinceID", stocklist[i]["FProvinceID"], i);
                View.Model.SetValue("FCityID", stocklist[i]["FCityID"], i);
                View.Model.SetValue("FAreaID", stocklist[i]["FAreaID"], i);            
            }
        }

        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey)
            {
                case "tbSave"://保存
                    {
                        // Saving needs the custom permission on this button; without it the click
                        // is cancelled and nothing is validated or written.
                        if (!DECommon.CheckCustomBarItemHasPermission(this.View, e.BarItemKey))
                        {
                            this.View.ShowMessage(string.Format("您没有“配送范围”的“修改”权限！"));
                            e.Cancel = true;
                            return;
                        }
                        //检查数据重复
                        if (!CheckData())
                        {
                            // CheckData has already shown its messages, so the save is just
                            // skipped.
                            return; 
                        }
                        // Save writes directly to the database with SQL through DBUtils.
                        Save(Context);
                        break;
                    }                 
                case "tbInput":// 导入
                    var showParameter = new DynamicFormShowParameter();
                    showParameter.FormId = "JALMEREN_ImportFileUpdate";
                    // The callback runs when the upload form closes; ReturnData is taken as the
                    // uploaded file name, and a close without return data imports nothing.
                    this.View.ShowForm(showParameter, delegate (FormResult formResult)
                    {
                        if (formResult != null && formResult.ReturnData != null)
                        {
                            var fileName = formResult.ReturnData.ToString();
                            // 执行导入方法
                            ImportData(fileName);
                        }
                    });
                    break;
                case "tbInputTemplate":// 导入模板
                    ExportDataTemplateToExcel();
                    break;
            }
        }

        #region 获取物料配送范围配置数据行
        /// <summary>
        /// 获取物料配送范围配置数据行
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private DynamicObjectCollection GetDistributionScopeInfo(Context ctx)
        {
            // There is no filter or ordering, so every row of the table is returned in whatever
            // order the database gives.
            string sqlStr = @" select FOrgId,FProvinceID,FCityID,FAreaID FROM T_TALNOVEL_DistributionScope ";
            return DBUtils.ExecuteDynamicObject(ctx, sqlStr);
        }
        #endregion

        /// <summary>
        /// Collects every problem in one pass and shows them together in the BOS_BatchTips dialog;
        /// it returns true only when nothing was collected. Organisation and province are required
        /// on each row.
        /// </summary>
        private bool CheckData()
        {
            OperateResultCollection opResultCol =new OperateResultCollection();
            List<DynamicObject> dyList = (View.Model.DataObject["FEntity"] as DynamicObjectCollection).ToList();
            for (int i = 0; i < dyList.Count; i++)
            {
                if (dyList[i]["FOrgID"] == null)
                {                
                    AddCheckMsg(opResultCol, "字段必录", string.Format("序号{0}行，组织字段未填！", i+1));
                }
                if (dyList[i]["FProvinceID"] == null)
                {
                    AddCheckMsg(opResultCol, "字段必录", string.Format("序号{0}行，省份字段未填！", i+1));
                }

                // Each pair of rows is compared once, because j starts after i; three identical
                // rows give messages for rows 2-1, 3-1 and 3-2.
                for (int j = i + 1; j < dyList.Count; j++)
                {
                    // Duplicates are judged on the province, city and area ids only, so two rows
                    // for the same place with different organisations still clash.
                    if (Convert.ToInt64(dyList[j]["FProvinceID_Id"]) == Convert.ToInt64(dyList[i]["FProvinceID_Id"])
                        && Convert.ToInt64(dyList[j]["FCityID_Id"]) == Convert.ToInt64(dyList[i]["FCityID_Id"])
                        && Convert.ToInt64(dyList[j]["FAreaID_Id"]) == Convert.ToInt64(dyList[i]["FAreaID_Id"]))
                    {
                        // Row numbers are 1-based to match what the user sees, and the later row
                        // is named first.
                        AddCheckMsg(opResultCol, "记录重复", string.Format("序号{0}行与序号{1}行有重复的记录，重复的字段：省份+城市+地区！", j + 1, i + 1));
                    }
                }
            }
            if (opResultCol.Count == 0)
            {
                return true;
            }
            View.ShowOperateResult(opResultCol, "BOS_BatchTips");
            return false;
        }

        /// <summary>
        /// Each message becomes a failed OperateResult with a fixed PKValue; Name carries the
        /// category (required field or duplicate record) shown in the dialog.
        /// </summary>
        private void AddCheckMsg(OperateResultCollection opResultCol, string name, string message)
        {
            OperateResult opResult = new OperateResult();
            opResult.PKValue = "check";
            opResult.Message = message;
            opResult.Name = name;
            opResult.SuccessStatus = false;
            opResultCol.Add(opResult);
        }

        /// <summary>
        /// 保存单据数据
        /// </summary>
        /// <param name="ctx"></param>
        private void Save(Context ctx)
        {
            // Replace-all save. All statements go into one batch run by ExecuteBatch: drop and
            // recreate the work table, then one INSERT per grid row. After that, a MERGE makes
            // T_TALNOVEL_DistributionScope equal to the work table, and the work table is dropped.
            DynamicObjectCollection dycData = View.Model.DataObject["FEntity"] as DynamicObjectCollection;
            List<Kingdee.BOS.App.Data.SqlObject> appdata = new List<Kingdee.BOS.App.Data.SqlObject>();

            // The work table has a fixed name, so the DROP before the CREATE also clears anything
            // left by an earlier save.
            var tableName = "Temp_DistributionScope";
            //创建临时表
            string strsql = string.Format(@"IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '{0}')
                DROP TABLE {0};
                CREATE TABLE {0}(FORGID INT,FProvinceID varchar(36),FCityID varchar(36),FAreaID varchar(36))", tableName);
            // The DDL takes no parameters, so an empty parameter list is passed.
            appdata.Add(new Kingdee.BOS.App.Data.SqlObject(strsql, new List<SqlParam>()));

            foreach (var item in dycData)
            {
                //向临时表插入数据
                string inserttempsql = string.Format(
                            @" INSERT INTO {0}(FORGID,FProvinceID,FCityID,FAreaID) VALUES(@FORGID,@FProvinceID,@FCityID,@FAreaID) ",
                            tableName);
                // Reference fields are written by their _Id values: organisation as Int32, and the
                // place ids as strings to fit the varchar(36) columns.
                appdata.Add(new Kingdee.BOS.App.Data.SqlObject(inserttempsql,
                       new List<SqlParam>()
                       {
                                new SqlParam("@FORGID", KDDbType.Int32, item["FOrgId_Id"]),
                                new SqlParam("@FProvinceID", KDDbType.String, item["FProvinceID_Id"]),
                                new SqlParam("@FCityID", KDDbType.String, item["FCityID_Id"]),
                                new SqlParam("@FAreaID", KDDbType.String, item["FAreaID_Id"])
                       }));
            }
            try
            {
                // The MERGE matches on province, city and area, the same key CheckData requires to
                // be unique. A match only updates the organisation, a new key is inserted, and any
                // table row whose key is absent from the grid is deleted, so saving an empty grid
                // empties the table.
                DBUtils.ExecuteBatch(ctx, appdata);
                //以本地临时表为准同步数据到物料配送范围表（T_TALNOVEL_DistributionScope）
                var strsql1 = string.Format(@"/*dialect*/ MERGE INTO T_TALNOVEL_DistributionScope T
                    USING {0} s ON t.FProvinceID=s.FProvinceID and t.FCityID=s.FCityID and t.FAreaID=s.FAreaID
                    WHEN MATCHED THEN
                    UPDATE SET T.FOrgId=s.FORGID
                    WHEN NOT MATCHED THEN
                    INSERT VALUES(s.FORGID,s.FProvinceID,s.FCityID,s.FAreaID)
                    WHEN NOT MATCHED BY SOURCE THEN
                    DELETE;", tableName);
                DBUtils.Execute(Context, strsql1);

                // The work table is dropped only after success. If a step inside the try fails, it
                // stays until the next save's DROP clears it.
                strsql = string.Format("IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '{0}') DROP TABLE {0}", tableName);
                DBUtils.Execute(Context, strsql);
                View.ShowMessage("保存成功！");
            }
            catch (Exception ee)
            {
                // The failure is reported with the exception message only, and the grid keeps its
                // edited rows.
                View.ShowErrMessage(string.Format("保存失败，原因：{0}", ee.Message));
            }
        }

        #region 导入、导出用
        /// <summary>
        /// 导出配送范围包含的字段到模板中
        /// </summary>
        private void ExportDataTemplateToExcel()
        {
            // Builds a one-sheet DataSet whose only row holds the Chinese captions. ImportData
            // looks up the code columns by those same captions, so the two must be changed
            // together.
            DataSet templateSet = new DataSet();
            DataTable templateTable = templateSet.Tables.Add("DistributionScope");

            #region 表头
            templateTable.Columns.Add("FOrgNum");
            templateTable.Columns.Add("FOrgName");

            templateTable.Columns.Add("FProvinceNum");
            templateTable.Columns.Add("FProvinceName");

            templateTable.Columns.Add("FCityNum");
            templateTable.Columns.Add("FCityName");

            templateTable.Columns.Add("FAreaNum");
            templateTable.Columns.Add("FAreaName");

            templateTable.BeginInit();
            DataRow dataRowTitles = templateTable.NewRow();
            dataRowTitles["FOrgNum"] = "组织编码";
            dataRowTitles["FOrgName"] = "组织名称";

            dataRowTitles["FProvinceNum"] = "省份编码";
            dataRowTitles["FProvinceName"] = "省份名称";

            dataRowTitles["FCityNum"] = "城市编码";
            dataRowTitles["FCityName"] = "城市名称";

            dataRowTitles["FAreaNum"] = "地区编码";
            dataRowTitles["FAreaName"] = "地区名称";


            templateTable.Rows.Add(dataRowTitles);
            #endregion

            templateTable.EndInit();

            // The timestamp goes down to hundredths of a second, which keeps repeated downloads
            // apart. Slashes are then removed and the name made valid before it is used in a path.
            string fileName = "{0}_{1}".FormatWith("配送范围模板", DateTime.Now.ToString("yyyyMMddHHmmssff"));
            foreach (string s in new[] { "/", "\\" })
                fileName = fileName.Replace(s, "");
            fileName = PathUtils.GetValidFileName(fileName);
            // The same name gives two paths: the disk file written by EndExport, and the server
            // path passed to the download form.
            string opFilePath = PathUtils.GetPhysicalPath(KeyConst.TEMPFILEPATH, fileName) + ".xls";//组装磁盘路径
            string ftpServerPath = PathUtils.GetServerPath(KeyConst.TEMPFILEPATH, fileName) + ".xls";//组装FTP路径
            ExcelOperation excelOperation = new ExcelOperation(this.View);
            excelOperation.BeginExport();
            excelOperation.ExportToFile(templateSet, null);
            excelOperation.EndExport(opFilePath, SaveFileType.Excel);

            var showParameter = new DynamicFormShowParameter();
            showParameter.FormId = "BOS_FileDownLoad";
            showParameter.OpenStyle.ShowType = ShowType.Modal;
            showParameter.CustomParams.Add("IsExportData", "true");
            // url传递文件共有云地址 默认兼容标准ftp路径
            showParameter.CustomParams.Add("url", ftpServerPath);
            this.View.ShowForm(showParameter);
        }

        /// <summary>
        /// 从Excel导入配送范围数据
        /// </summary>
        /// <param name="fileName"></param>
        private void ImportData(string fileName)
        {           
            // Imported rows are appended after the existing grid rows, never replacing them.
            // rowCount starts at the current count, so with 3 rows present the first imported row
            // gets index 3. Only the four code columns are read, each resolved to a reference by
            // number; the name columns of the template are ignored. Duplicates are not checked
            // here, since CheckData does that on save.
            ExcelOperation excelOperation = new ExcelOperation(View);
            DataSet sourceData = excelOperation.ReadFromFileCustom(fileName, 1, 0);
            DataTable dt = sourceData.Tables[0];

            int rowCount = this.Model.GetEntryRowCount("FEntity");

            foreach (DataRow dr in dt.Rows)
            {
                this.Model.CreateNewEntryRow("FEntity");
                // The new row is made current before its values are set by number.
                this.Model.SetEntryCurrentRowIndex("FEntity", rowCount);
                this.Model.SetItemValueByNumber("FOrgId", Convert.ToString(dr["组织编码"]), rowCount);
                this.Model.SetItemValueByNumber("FProvinceID", Convert.ToString(dr["省份编码"]), rowCount);
                this.Model.SetItemValueByNumber("FCityID", Convert.ToString(dr["城市编码"]), rowCount);
                this.Model.SetItemValueByNumber("FAreaID", Convert.ToString(dr["地区编码"]), rowCount);
                rowCount++;
            }
        }
        #endregion
    }
}
