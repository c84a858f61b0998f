/*
 * Edits one grid of stock-up duration and arrival time per organisation, stored in table
 * T_TALNOVEL_StockUpTime. OnLoad empties grid FEntity and refills it from that table, and the
 * toolbar handler routes save, import, template download and export. Saving needs the permission
 * check and CheckData to pass; then Save stages every grid row in a temporary table and merges it
 * into the stored table. Import opens an upload form whose returned file name goes to ImportData,
 * which adds rows after the existing ones. Both export paths build a DataSet, write an .xls file
 * to the temp folder and open the download form on its URL.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Interaction;
using Kingdee.BOS.Log;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using IxbeNo.Core.SCM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Data;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper.Excel;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    [Description("门店备货时长动态表单插件")]
    public class StockUpTimeEdit : AbstractDynamicFormPlugIn
    {
        #region 表单事件

        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            String mEntryKey = "FEntity";
            // Rows are cleared first because CreateNewEntryRow appends. Without this, rows already
            // in the model would stay in front, and index i below would point at an old row
            // instead of the one just created.
            this.View.Model.DeleteEntryData(mEntryKey);
            DynamicObjectCollection dataList = GetStockUpTimeInfo(this.Context);
            // On a null or empty result the grid simply stays empty.
            if (dataList == null || dataList.Count == 0)
            {
                return;
            }
            List<DynamicObject> list = dataList.ToList();
            for (int i = 0; i < list.Count; i++)
            {
                this.View.Model.CreateNewEntryRow(mEntryKey);//创建新的分录行

                // Row i was created by the call just above, so index i addresses it. For example,
                // the third database row fills grid row 2.
                this.View.Model.SetValue("FOrgID", list[i]["FORGID"], i);
                this.View.Model.SetValue("FStockUpTime", list[i]["FStockUpTime"], i);
                this.View.Model.SetValue("FArrivalTime", list[i]["FArrivalTime"], i);
            }
        }


        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            switch (e.BarItemKey)
            {
                // A failed permission check cancels the click. A failed CheckData just returns,
                // because CheckData has already shown its messages.
                case "tbSave":
                    if (!IxbeNo.DE.Common.DECommon.CheckCustomBarItemHasPermission(this.View, e.BarItemKey))
                    {
                        View.ShowMessage("您没有“门店备货时长”的“修改”权限！");
                        e.Cancel = true;
                        return;
                    }
                    if (!CheckData())
                    {
                        return;
                    }
                    Save(this.Context);
                    break;
                case "tbInput":
                    DynamicFormShowParameter parameter = new DynamicFormShowParameter();
                    parameter.FormId = "JALMEREN_ImportFileUpdate";
                    // The callback runs when the upload form closes. If it returns no data,
                    // nothing is imported.
                    this.View.ShowForm(parameter, delegate (FormResult formResult)
                    {
                        if (formResult != null && formResult.ReturnData != null)
                        {
                            string fileName = formResult.ReturnData.ToString();
                            ImportData(fileName);
                        }
                    });
                    break;
                case "tbInputTemplate":
                    ExportDataTemplateToExcel();
                    break;
                case "tbExport":
                    ExportDataToExcel();
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region 获取门店备货时长

        private DynamicObjectCollection GetStockUpTimeInfo(Context ctx)
        {
            // No filter: every stored organisation row is loaded.
            String strSql = $@" select FOrgId,FStockUpTime,FArrivalTime FROM T_TALNOVEL_StockUpTime ";
            return DBUtils.ExecuteDynamicObject(ctx, strSql);
        }

        #endregion

        #region 保存

        /// <summary>
        /// 界面校验 
        /// </summary>
        /// <returns></returns>
        private Boolean CheckData()
        {
            // Failures from all rows are collected here, so every problem is shown in one dialog
            // instead of stopping at the first.
            OperateResultCollection opResultCol = new OperateResultCollection();

            DynamicObjectCollection dataList = View.Model.DataObject["FEntity"] as DynamicObjectCollection;
            var rows = dataList.ToList();
            for (int i = 0; i < rows.Count; i++)
            {
                if (rows[i]["FOrgID"] == null)
                {
                    AddCheckMsg(opResultCol, "字段必录", String.Format("序号{0}行，组织字段未填！", (i + 1)));
                }
                if (rows[i]["FStockUpTime"] == null)
                {
                    AddCheckMsg(opResultCol, "字段必录", String.Format("序号{0}行，备货时长字段未填！", (i + 1)));
                }
                // Only positive values pass. For example, 0 or -2 gives a "must be greater than 0"
                // message.
                if (rows[i]["FStockUpTime"] != null && Convert.ToInt32(rows[i]["FStockUpTime"]) <= 0)
                {
                    AddCheckMsg(opResultCol, "字段必须大于0", String.Format("序号{0}行，备货时长字段必须大于0！", (i + 1)));
                }
                if (rows[i]["FArrivalTime"] == null)
                {
                    AddCheckMsg(opResultCol, "字段必录", String.Format("序号{0}行，到货时间字段未填！", (i + 1)));
                }

                // Each row is compared with every later row, so every pair is reported once. Three
                // rows with the same organisation give three messages: (1,2), (1,3) and (2,3).
                for (int k = i + 1; k < rows.Count; k++)
                {
                    // Convert.ToInt64 turns a null id into 0, so rows with no organisation can
                    // also be reported as duplicates of each other, besides their "not filled"
                    // message.
                    if (Convert.ToInt64(rows[k]["FOrgID_Id"]) == Convert.ToInt64(rows[i]["FOrgID_Id"]))
                    {
                        // The later row number comes first in the message. For example, rows 1 and
                        // 3 read as "row 3 and row 1".
                        AddCheckMsg(opResultCol, "记录重复", String.Format("序号{0}行与序号{1}行有重复的记录，重复的字段：组织编码！", (k + 1), (i + 1)));
                    }
                }
            }

            // An empty grid produces no messages and passes validation.
            if (opResultCol.Count == 0)
            {
                return true;
            }
            else
            {
                this.View.ShowOperateResult(opResultCol, "BOS_BatchTips");
                return false;
            }
        }

        /// <summary>
        /// 添加校验信息
        /// </summary>
        private void AddCheckMsg(OperateResultCollection opResultCol, string name, string message)
        {
            OperateResult result = new OperateResult();
            // Every entry uses the same PKValue "check" and is marked failed. Name carries the
            // category shown in the batch tips form.
            result.PKValue = "check";
            result.Message = message;
            result.Name = name;
            result.SuccessStatus = false;

            opResultCol.Add(result);
        }

        /// <summary>
        /// 保存
        /// </summary>
        private void Save(Context ctx)
        {
            // Save writes the whole grid as the full contents of T_TALNOVEL_StockUpTime. Any
            // organisation missing from the grid loses its row.
            DynamicObjectCollection dataList = this.View.Model.DataObject["FEntity"] as DynamicObjectCollection;

            #region 插入临时表

            // The batch runs in order: first the create-table statement, then one insert per grid
            // row.
            List<SqlObject> ls = new List<SqlObject>();
            // The staging table name comes from IDBService's temporary-table naming.
            string tempTable = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>().CreateTemporaryTableName(ctx);//表名

            //创建临时表
            String strSql = $@"IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '{tempTable}')
                DROP TABLE {tempTable};
                CREATE TABLE {tempTable}(FORGID INT,FStockUpTime int,FArrivalTime datetime)";//创建临时表

            ls.Add(new SqlObject(strSql, new List<SqlParam>()));

            foreach (DynamicObject item in dataList)
            {
                // Values are passed as parameters. The organisation goes in as its id from
                // FOrgId_Id.
                strSql = $@" INSERT INTO {tempTable}(FORGID,FStockUpTime,FArrivalTime) VALUES(@FORGID,@FStockUpTime,@FArrivalTime) ";
                ls.Add(new SqlObject(strSql, new List<SqlParam>() {
                        new SqlParam(@"@FORGID", KDDbType.Int32, item["FOrgId_Id"]),
                        new SqlParam(@"@FStockUpTime", KDDbType.String, item["FStockUpTime"]),
                        new SqlParam(@"@FArrivalTime", KDDbType.DateTime, item["FArrivalTime"]),
                }));
            }

            try
            {
                // Runs the create and all the inserts in one batch, before the merge reads the
                // staging table.
                DBUtils.ExecuteBatch(ctx, ls);

                // The MERGE is keyed on FORGID. For example, with stored orgs {A,B} and grid orgs
                // {B,C}, B is updated, C is inserted and A is deleted. The INSERT has no column
                // list, so it relies on the table's column order matching FORGID, FStockUpTime,
                // FArrivalTime. CheckData's duplicate check keeps each stored row matched by at
                // most one staged row.
                strSql = $@"/*dialect*/ MERGE INTO T_TALNOVEL_StockUpTime t
                    USING {tempTable} s ON t.FORGID=s.FORGID
                    WHEN MATCHED THEN
                    UPDATE SET t.FStockUpTime=s.FStockUpTime, t.FArrivalTime=s.FArrivalTime
                    WHEN NOT MATCHED BY TARGET THEN
                    INSERT VALUES(s.FORGID,s.FStockUpTime,s.FArrivalTime)
                    WHEN NOT MATCHED BY SOURCE THEN
                    DELETE;";

                DBUtils.Execute(ctx, strSql);

                // Runs only when the merge succeeded. On failure the staging table is left in
                // place.
                strSql = $@"IF EXISTS (SELECT 1 FROM KSQL_USERTABLES WHERE KSQL_TABNAME = '{tempTable}') DROP TABLE {tempTable}";
                DBUtils.Execute(ctx, strSql);

                View.ShowMessage("保存成功！");
            }
            catch (Exception ex)
            {
                // An exception from the batch, the merge or the drop is shown with its message and
                // not rethrown.
                View.ShowErrMessage(String.Format("保存失败，原因：{0}", ex.Message));
            }

            #endregion
        }

        #endregion

        #region 导入

        /// <summary>
        /// The template holds only the caption row. Its captions are the column names ImportData
        /// reads back.
        /// </summary>
        private void ExportDataTemplateToExcel()
        {
            DataSet dsou = new DataSet();
            DataTable dt = dsou.Tables.Add("门店备货时长");
            dt.Columns.Add("FOrgNum");
            dt.Columns.Add("FOrgName");
            dt.Columns.Add("FStockUpTime");
            dt.Columns.Add("FArrivalTime");

            dt.BeginInit();

            // Captions are written as the first data row, not as column headers.
            DataRow dr = dt.NewRow();
            dr["FOrgNum"] = "组织编码";
            dr["FOrgName"] = "组织名称";
            dr["FStockUpTime"] = "备货时长";
            dr["FArrivalTime"] = "到货时间";
            dt.Rows.Add(dr);

            dt.EndInit();

            #region 导出Excel
            // The timestamp runs to hundredths of a second, so two downloads rarely collide on a
            // name.
            string fileName = string.Format("{0}_{1}", "门店备货时长模板", DateTime.Now.ToString("yyyyMMddHHmmssff"));
            string[] badStrings = { "/", "\\" };
            foreach (var badStr in badStrings)
            {
                // Slashes are stripped before GetValidFileName so the name cannot form a sub-path.
                fileName = fileName.Replace(badStr, "");
            }
            fileName = PathUtils.GetValidFileName(fileName);

            // The physical path and the server URL use the same name and ".xls", so the download
            // form serves exactly the file written below.
            string savePath = PathUtils.GetPhysicalPath(KeyConst.TEMPFILEPATH, fileName) + ".xls";
            string url = PathUtils.GetServerPath(KeyConst.TEMPFILEPATH, fileName) + ".xls";

            //导出
            ExcelOperation eBook = new ExcelOperation(this.View);
            // BeginExport, ExportToFile and EndExport must run in this order. EndExport writes the
            // file to savePath.
            eBook.BeginExport();
            eBook.ExportToFile(dsou);
            eBook.EndExport(savePath, SaveFileType.XLS);

            // The download form opens non-modal and receives the file URL through its custom
            // parameters.
            DynamicFormShowParameter parameter = new DynamicFormShowParameter();
            parameter.FormId = "BOS_FileDownLoad";
            parameter.OpenStyle.ShowType = ShowType.NonModal;
            parameter.CustomParams.Add("IsExportData", "true");
            parameter.CustomParams.Add("url", url);
            this.View.ShowForm(parameter);
            #endregion
        }

        /// <summary>
        /// 处理导入数据
        /// </summary>
        /// <param name="fileName">导入文件位置</param>
        private void ImportData(string fileName)
        {
            ExcelOperation eBook = new ExcelOperation(View);
            // Only the first table of the workbook is used.
            DataSet localFile = eBook.ReadFromFileCustom(fileName, 1, 0);

            DataTable listTemp = localFile.Tables[0];

            // Rows start at the current row count, so imported rows go after existing ones. For
            // example, with 4 rows present, the first imported row lands at index 4.
            int index = Model.GetEntryRowCount("FEntity");

            foreach (DataRow item in listTemp.Rows)
            {
                Model.CreateNewEntryRow("FEntity");
                Model.SetEntryCurrentRowIndex("FEntity", index);
                // The organisation is set by its number from the "组织编码" column. That column name
                // matches the template caption.
                Model.SetItemValueByNumber("FOrgId", Convert.ToString(item["组织编码"]), index);

                Model.SetValue("FStockUpTime", item["备货时长"].ToString(), index);
                // Arrival time becomes today's short date plus the time text from the file. For
                // example, "08:30:00" becomes today at 08:30:00. This matches export, which writes
                // only HH:mm:ss. Imported rows are not validated here; CheckData checks them on
                // save.
                Model.SetValue("FArrivalTime", String.Format("{0} {1}", DateTime.Now.ToShortDateString(), item["到货时间"].ToString()), index);

                index += 1;
            }
        }

        #endregion

        #region 导出
        /// <summary>
        /// Uses the template's layout and caption row, with "(小时)" (hours) added to the duration
        /// caption, then one row per grid row.
        /// </summary>
        private void ExportDataToExcel()
        {
            DataSet dsou = new DataSet();
            DataTable dt = dsou.Tables.Add("门店备货时长");
            dt.Columns.Add("FOrgNum");
            dt.Columns.Add("FOrgName");
            dt.Columns.Add("FStockUpTime");
            dt.Columns.Add("FArrivalTime");

            dt.BeginInit();

            DataRow dr = dt.NewRow();
            dr["FOrgNum"] = "组织编码";
            dr["FOrgName"] = "组织名称";
            dr["FStockUpTime"] = "备货时长（小时）";
            dr["FArrivalTime"] = "到货时间";
            dt.Rows.Add(dr);

            DynamicObjectCollection dataList = View.Model.DataObject["FEntity"] as DynamicObjectCollection;
            foreach (DynamicObject item in dataList)
            {
                DataRow row = dt.NewRow();

                if (item["FOrgID"] != null)
                {
                    // FOrgID holds the referenced organisation object, which supplies Number and
                    // Name.
                    row["FOrgNum"] = ((item["FOrgID"] as DynamicObject)["Number"]).ToString();
                    row["FOrgName"] = ((item["FOrgID"] as DynamicObject)["Name"]).ToString();
                }

                if (item["FStockUpTime"] != null)
                {
                    row["FStockUpTime"] = (item["FStockUpTime"]).ToString();
                }

                if (item["FArrivalTime"] != null)
                {
                    // Only the time of day is written and the date is dropped. A missing time is
                    // written as "00:00:00".
                    row["FArrivalTime"] = Convert.ToDateTime(item["FArrivalTime"]).ToString("HH:mm:ss");
                }
                else
                {
                    row["FArrivalTime"] = "00:00:00";
                }


                dt.Rows.Add(row);
            }

            dt.EndInit();

            #region 导出Excel
            // File naming, writing and download follow the same steps as the template export.
            string fileName = string.Format("{0}_{1}", "门店备货时长", DateTime.Now.ToString("yyyyMMddHHmmssff"));
            string[] badStrings = { "/", "\\" };
            foreach (var badStr in badStrings)
            {
                fileName = fileName.Replace(badStr, "");
            }
            fileName = PathUtils.GetValidFileName(fileName);

            string savePath = PathUtils.GetPhysicalPath(KeyConst.TEMPFILEPATH, fileName) + ".xls";
            string url = PathUtils.GetServerPath(KeyConst.TEMPFILEPATH, fileName) + ".xls";

            //导出
            ExcelOperation eBook = new ExcelOperation(this.View);
            eBook.BeginExport();
            eBook.ExportToFile(dsou);
            eBook.EndExport(savePath, SaveFileType.XLS);

            DynamicFormShowParameter parameter = new DynamicFormShowParameter();
            parameter.FormId = "BOS_FileDownLoad";
            parameter.OpenStyle.ShowType = ShowType.NonModal;
            parameter.CustomParams.Add("IsExportData", "true");
            parameter.CustomParams.Add("url", url);
            this.View.ShowForm(parameter);
            #endregion
        }
        #endregion
    }
}
