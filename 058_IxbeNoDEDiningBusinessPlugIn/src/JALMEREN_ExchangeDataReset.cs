/*
 * Keeps one row per store organization in T_DE_ExchangeDataReset and lets the user edit each
 * store's time window or flag stores for a bill re-upload. OnInitialize first syncs the table with
 * the qualifying organizations (FOrgFormID 109, document status C, forbid status A). OnLoad then
 * copies the table's rows into the FEntity grid. The save and re-upload buttons read the grid back
 * through GetEntityCollection and write only after CheckDatetime accepts every row, while refresh
 * reloads the grid without re-syncing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    [Description("数据交换账单重传插件")]
    public class JALMEREN_ExchangeDataReset : AbstractDynamicFormPlugIn
    {

        #region 生命周期
        /// <summary>
        /// Save and re-upload short-circuit on CheckDatetime, so no SQL runs while any row has a
        /// missing or inverted time. Only a successful re-upload reloads the grid, which makes the
        /// new FLastExecResult text appear.
        /// </summary>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);
            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBSAVE":
                    if (CheckDatetime() && Save())
                    {
                        this.View.ShowMessage("保存成功！");
                    }
                    break;
                case "TBREUPLOADBILL":
                    if (CheckDatetime() && ReUpload())
                    {
                        this.RefreshForm();
                        this.View.ShowMessage("账单重传设置成功！");
                    }
                    break;
                case "TBREFRESH":
                    this.RefreshForm();
                    break;
            }
        }

        /// <summary>
        /// Runs before OnLoad, so BindData reads a table already matched to the current stores.
        /// </summary>
        public override void OnInitialize(InitializeEventArgs e)
        {
            base.OnInitialize(e);
            this.InitialData();
        }

        public override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.BindData();
        }


        #endregion



        #region 自定义方法

        /// <summary>
        /// Checks all rows instead of stopping at the first error, so one warning lists every
        /// problem. A row missing either time skips the order check. Otherwise start minus end must
        /// be negative, so equal times fail too: 08:00 to 08:00 gives 0 hours and is rejected.
        /// </summary>
        private bool CheckDatetime()
        {
            bool isOK = true;
            StringBuilder sb = new StringBuilder();

            DynamicObjectCollection entityCollection = this.GetEntityCollection();

            string orgName;
            foreach (DynamicObject dobj in entityCollection)
            {
                orgName = ((DynamicObject)dobj["FOrgId"])["Name"].ToString();
                if (dobj["FStartDatetime"] == null || dobj["FEndDatetime"] == null)
                {
                    if (dobj["FStartDatetime"] == null)
                    {
                        sb.AppendFormat("请输入组织【{0}】的起始时间{1}", orgName, System.Environment.NewLine);
                    }
                    if (dobj["FEndDatetime"] == null)
                    {
                        sb.AppendFormat("请输入组织【{0}】的截止时间{1}", orgName, System.Environment.NewLine);
                    }
                    isOK = false;
                    continue;
                }
                else
                {
                    // Both values go through ToString and DateTime.Parse before subtracting.
                    TimeSpan timeSpan = DateTime.Parse(dobj["FStartDatetime"].ToString()) - DateTime.Parse(dobj["FEndDatetime"].ToString());
                    if (timeSpan.TotalHours >= 0)
                    {
                        sb.AppendFormat("组织【{0}】的起始时间大于截止时间{1}", orgName, System.Environment.NewLine);
                        isOK = false;
                        continue;
                    }
                }


            }
            if (!isOK)
            {
                this.View.ShowWarnningMessage(sb.ToString());
            }
            return isOK;


        }

        /// <summary>
        /// Writes the window of every grid row, checked or not, with one parameterized UPDATE per
        /// org ID. Zero affected rows means the store's row left the table after the grid loaded,
        /// so it throws and the catch shows the message. Updates already made for earlier rows are
        /// not undone here.
        /// </summary>
        private bool Save()
        {
            DynamicObjectCollection entityCollection = this.GetEntityCollection();

            try
            {
                string sqlStr;
                int result;

                foreach (DynamicObject dobj in entityCollection)
                {

                    sqlStr = "UPDATE T_DE_ExchangeDataReset SET FSTARTDATETIME = @startDatetime, FENDDATETIME = @endDatetime WHERE FORGID = @orgId";

                    List<SqlParam> sqlParams = new List<SqlParam>
                    {
                        new SqlParam("@startDatetime", KDDbType.DateTime, Convert.ToDateTime(dobj["FStartDatetime"])),
                        new SqlParam("@endDatetime", KDDbType.DateTime, Convert.ToDateTime(dobj["FEndDatetime"])),
                        new SqlParam("@orgId", KDDbType.Int32, Convert.ToInt32(dobj["FOrgId_Id"]))
                    };

                    result = DBUtils.Execute(this.Context, sqlStr, sqlParams);

                    if (result <= 0)
                    {
                        throw new Exception(string.Format("组织【{0}】已不存在列表中，请刷新后重试！", ((DynamicObject)dobj["FOrgId"])["Name"]));
                    }
                }



                return true;
            }
            catch (Exception e)
            {
                this.View.ShowErrMessage(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Joins the org IDs of checked rows into a list, so 101 and 205 give "101,205" once the
        /// trailing comma is trimmed. It then marks them with FSTATUS 1 and the waiting text in one
        /// UPDATE. With nothing checked it warns without touching the database, and zero affected
        /// rows throw, so the caller skips its refresh and success message.
        /// </summary>
        private bool ReUpload()
        {
            DynamicObjectCollection entityCollection = this.GetEntityCollection();

            string orgIds = "";

            foreach (DynamicObject dobj in entityCollection)
            {

                if (Convert.ToBoolean(dobj["FSelected"]))
                {
                    orgIds += dobj["FOrgId_Id"] + ",";
                }

            }

            if (orgIds == "")
            {
                this.View.ShowWarnningMessage("请勾选需要账单重传的组织！");
                return false;
            }
            orgIds = orgIds.TrimEnd(',');

            try
            {
                string sqlStr;
                int result;
                sqlStr = string.Format("UPDATE T_DE_ExchangeDataReset SET FSTATUS = 1, FLASTEXECRESULT = '等待重传' WHERE FORGID IN ({0})", orgIds);

                result = DBUtils.Execute(this.Context, sqlStr);

                if (result <= 0)
                {
                    throw new Exception("账单重传设置失败，请刷新后重试！");
                }

                return true;
            }
            catch (Exception e)
            {
                this.View.ShowErrMessage(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Inserts today's 00:00:00 to 23:59:59 window for each qualifying org that has no row,
        /// then deletes rows whose org no longer qualifies. Saved windows of remaining stores are
        /// kept. Style 120 cut to varchar(10) yields the yyyy-mm-dd date that the fixed times are
        /// appended to.
        /// </summary>
        private void InitialData()
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine("/*dialect*/");
            sbSql.AppendLine(@"INSERT INTO T_DE_ExchangeDataReset(FORGID, FSTARTDATETIME, FENDDATETIME)
SELECT FORGID, cast(convert(varchar(10),getdate(),120)+' 00:00:00' as datetime), 
cast(convert(varchar(10),getdate(),120)+' 23:59:59' as datetime) FROM T_ORG_ORGANIZATIONS ORG WHERE ORG.FOrgFormID = 109
AND ORG.FDOCUMENTSTATUS = 'C'
AND ORG.FFORBIDSTATUS = 'A'
AND NOT EXISTS(SELECT 1 FROM T_DE_ExchangeDataReset R WHERE R.FORGID = ORG.FORGID)");
            //门店可能会反启用，对多余组织门店记录进行删除处理。
            sbSql.AppendLine(@"DELETE FROM T_DE_ExchangeDataReset WHERE FORGID NOT IN (
SELECT FORGID FROM T_ORG_ORGANIZATIONS ORG WHERE ORG.FOrgFormID = 109
AND ORG.FDOCUMENTSTATUS = 'C'
AND ORG.FFORBIDSTATUS = 'A')");
            DBUtils.Execute(this.Context, sbSql.ToString());
        }

        /// <summary>
        /// Rebuilds the grid from every table row. i is the index of the row just created, so each
        /// SetValue targets it, and FOrgId receives the raw org ID.
        /// </summary>
        private void BindData()
        {
            string sql = @"SELECT FORGID, FSTARTDATETIME, FENDDATETIME, FLASTEXECRESULT FROM T_DE_ExchangeDataReset R";



            DynamicObjectCollection storeCollection = DBUtils.ExecuteDynamicObject(this.Context, sql);
            string key = "FEntity";
            View.Model.DeleteEntryData(key);

            int i = 0;
            foreach (DynamicObject dobj in storeCollection)
            {
                this.View.Model.CreateNewEntryRow(key);
                this.View.Model.SetValue("FOrgId", dobj["FORGID"], i);
                this.View.Model.SetValue("FStartDatetime", dobj["FSTARTDATETIME"], i);
                this.View.Model.SetValue("FEndDatetime", dobj["FENDDATETIME"], i);
                this.View.Model.SetValue("FLastExecResult", dobj["FLASTEXECRESULT"], i);
                i++;

            }
        }

        /// <summary>
        /// BindData only changes the model; UpdateView pushes the rebuilt rows to the client.
        /// </summary>
        private void RefreshForm()
        {
            this.BindData();
            this.View.UpdateView("FEntity");
        }


        private DynamicObjectCollection GetEntityCollection()
        {
            //获取单据体属性
            EntryEntity entryEntity = this.View.BillBusinessInfo.GetEntryEntity("FEntity");
            //从Model获取多据体所有行
            return this.View.Model.GetEntityDataObject(entryEntity);

        }
        #endregion
    }
}
