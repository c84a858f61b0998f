/*
 * Manages one patch download task per store in sys_patchstatus and lets the user re-run tasks.
 * OnInitialize runs InitialData, which adds tasks for qualifying stores that lack one using the
 * current patch from sys_currentpatch, and prunes tasks of stores that no longer qualify. OnLoad
 * then shows all tasks in the FEntity grid. The execute button resets each checked task and
 * records the store's patch in sys_shopPatchVer inside a transaction, then reports the outcomes.
 * Refresh repeats the sync before reloading.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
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
    [Description("门店补丁下载任务列表插件")]
    public class JALMEREN_PatchDownload : AbstractDynamicFormPlugIn
    {

        #region 生命周期
        /// <summary>
        /// ExecuteTask shows its own messages and reloads the grid itself when something succeeded.
        /// </summary>
        public override void BarItemClick(BarItemClickEventArgs e)
        {
            base.BarItemClick(e);

            switch (e.BarItemKey.ToUpperInvariant())
            {
                case "TBEXECUTE":
                    this.ExecuteTask();
                    break;
                case "TBREFRESH":
                    this.RefreshForm();
                    break;
            }
        }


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
        /// Handles only checked rows, adding one OperateResult per outcome. A refused or vanished
        /// task is recorded and the loop moves on. An exception inside a row's transaction records
        /// the failure and stops the loop, so later checked rows are not tried while earlier
        /// completed ones stay committed. hasSelected separates "nothing checked" from "all
        /// failed", and hasSelectedAndSuccess decides the reload.
        /// </summary>
        private void ExecuteTask()
        {
            bool hasSelected = false;
            bool hasSelectedAndSuccess = false;
            DynamicObjectCollection entityCollection = this.GetEntityCollection();
            try
            {

                OperateResultCollection result = new OperateResultCollection();

                OperateResult operateResult = null;

                string orgName;
                foreach (DynamicObject dobj in entityCollection)
                {

                    if (Convert.ToBoolean(dobj["FSelected"]))
                    {
                        hasSelected = true;
                        orgName = ((DynamicObject)dobj["FShopNo"])["Name"].ToString();
                        // Execute status 1 with any current status other than 100 counts as
                        // unfinished. For example, 1 and 40 is refused, while 1 and 100, or any
                        // execute status other than 1, may run again.
                        if (Convert.ToInt32(dobj["FExecuteStatus"]) == 1 && Convert.ToInt32(dobj["FCurStatus"]) != 100)
                        {
                            operateResult = new OperateResult
                            {
                                MessageType = MessageType.Normal,
                                Name = "失败",
                                Message = string.Format("门店【{0}】未升级完成，无法重复执行！", orgName),
                                SuccessStatus = false
                            };
                            result.Add(operateResult);
                            continue;
                        }
                        // Required joins an ambient transaction or starts one. Unless Complete is
                        // reached, the status reset and the version write roll back together.
                        using (KDTransactionScope tran = new KDTransactionScope(System.Transactions.TransactionScopeOption.Required))
                        {
                            try
                            {

                                // Setting execute status 1 with current status 0 makes the check
                                // above refuse this task on later clicks until its current status
                                // becomes 100.
                                string sqlStr = string.Format("UPDATE sys_patchstatus SET executestatus = 1, curstatus = 0, curstatuInfo = '未开始' where ps_id = {0}", dobj["FPSId"]);


                                int qry = DBUtils.Execute(this.Context, sqlStr);
                                // Zero affected rows means the task row was deleted after the grid
                                // loaded.
                                if (qry <= 0)
                                {
                                    operateResult = new OperateResult
                                    {
                                        MessageType = MessageType.Normal,
                                        Name = "失败",
                                        Message = string.Format("门店【{0}】已不存在列表中，请刷新后重试！", orgName),
                                        SuccessStatus = false
                                    };
                                    result.Add(operateResult);
                                    continue;
                                }

                                //执行所选任务后，修改SYS_ShopPatchVer表
                                if (!UpdateShopPatchVer(Convert.ToInt32(dobj["FShopNo_Id"]), orgName, dobj["FPatchNo"].ToString(), Convert.ToDateTime(dobj["FImplementTime"].ToString())))
                                {
                                    // The throw lands in the catch below, so a failed version
                                    // write also stops the loop.
                                    throw new Exception(string.Format("门店【{0}】更新sys_shopPatchVer失败！", orgName));
                                }
                                tran.Complete();
                            }
                            catch (Exception e)
                            {
                                operateResult = new OperateResult
                                {
                                    MessageType = MessageType.Normal,
                                    Name = "失败",
                                    Message = e.Message,
                                    SuccessStatus = false
                                };
                                result.Add(operateResult);
                                tran.Dispose();
                                break;
                            }
                        }


                        // Reached only after Complete; refused, missing and failed rows leave the
                        // iteration before this point.
                        operateResult = new OperateResult
                        {
                            MessageType = MessageType.Normal,
                            Name = "成功",
                            Message = string.Format("门店【{0}】执行成功！", orgName),
                            SuccessStatus = true
                        };
                        result.Add(operateResult);
                        hasSelectedAndSuccess = true;
                    }
                }
                // One result shows as a plain success or error message, and two or more appear in
                // the batch result dialog. A reload also re-runs InitialData.
                if (hasSelected)
                {
                    if (result.Count > 0)
                    {
                        if (result.Count == 1)
                        {
                            if (result[0].SuccessStatus)
                            {
                                this.View.ShowMessage(result[0].Message);
                            }
                            else
                            {
                                this.View.ShowErrMessage(result[0].Message);
                            }

                        }
                        else
                        {
                            this.View.ShowOperateResult(result, "BOS_BatchTips");
                        }
                    }
                    if (hasSelectedAndSuccess)
                    {
                        this.RefreshForm();
                    }

                }
                else
                {
                    this.View.ShowWarnningMessage("未选择执行的任务！");
                }
            }
            catch (Exception ex)
            {
                this.View.ShowErrMessage(ex.Message);
            }
        }

        /// <summary>
        /// Upserts the shop's row in sys_shopPatchVer, all through parameters: it updates name,
        /// patch number and implement time when the shop ID exists and inserts them otherwise.
        /// Returns whether the reported affected count is above zero. The caller turns false into
        /// an exception that rolls back the task reset.
        /// </summary>
        private bool UpdateShopPatchVer(int shopId, string shopName, string patchNo, DateTime implementTime)
        {
            string sqlStr = string.Format(@"if exists(select 1 from sys_shopPatchVer where shopId = @shopId)
    update sys_shopPatchVer set shopName = @shopName, patch_no = @patchNo, implement_time = @implementTime where shopId = @shopId
else
    insert into sys_shopPatchVer(shopId, shopName, patch_no, implement_time)values(@shopId, @shopName, @patchNo, @implementTime)");

            List<SqlParam> sqlParam = new List<SqlParam>
            {
                new SqlParam("@shopId", KDDbType.Int32, shopId),
                new SqlParam("@shopName", KDDbType.String, shopName),
                new SqlParam("@patchNo", KDDbType.String, patchNo),
                new SqlParam("@implementTime", KDDbType.DateTime, implementTime)
            };

            if (DBUtils.Execute(this.Context, sqlStr, sqlParam) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// When sys_patchstatus is empty it selects every qualifying store (FOrgFormID 109,
        /// document status C, forbid status A) with its name in the user's locale. Otherwise it
        /// selects only qualifying stores without a task, then deletes tasks whose shop is no
        /// longer a form-109 org with forbid status A. New tasks all get the single row read from
        /// sys_currentpatch.
        /// </summary>
        private void InitialData()
        {
            StringBuilder sbSql = new StringBuilder();

            #region 检测是否已有关门店补丁下载任务
            sbSql.AppendLine("SELECT COUNT(1) FROM sys_patchstatus");
            int result = DBUtils.ExecuteScalar<int>(this.Context, sbSql.ToString(), 0, new SqlParam[] { });
            sbSql.Clear();
            DynamicObjectCollection shopCollection = null;
            // A count of 0 selects the branch that needs no missing-store filter or pruning.
            if (result <= 0)
            {
                sbSql.AppendLine(string.Format(@"SELECT ORG.FORGID, ORGL.FNAME FROM T_ORG_ORGANIZATIONS ORG
INNER JOIN T_ORG_ORGANIZATIONS_L ORGL ON ORG.FORGID = ORGL.FORGID AND ORGL.FLOCALEID = {0}
WHERE ORG.FDOCUMENTSTATUS = 'C'
AND ORG.FFORBIDSTATUS = 'A'
AND ORG.FOrgFormID = 109", this.Context.UserLocale.LCID));
                shopCollection = DBUtils.ExecuteDynamicObject(this.Context, sbSql.ToString());
            }
            else
            {
                sbSql.AppendLine(string.Format(@"SELECT ORG.FORGID, ORGL.FNAME FROM T_ORG_ORGANIZATIONS ORG
INNER JOIN T_ORG_ORGANIZATIONS_L ORGL ON ORG.FORGID = ORGL.FORGID AND ORGL.FLOCALEID = {0}
WHERE ORG.FDOCUMENTSTATUS = 'C'
AND ORG.FFORBIDSTATUS = 'A'
AND ORG.FOrgFormID = 109
AND NOT EXISTS (
SELECT 1 FROM sys_patchstatus WHERE shopID = ORG.FORGID
)", this.Context.UserLocale.LCID));
                shopCollection = DBUtils.ExecuteDynamicObject(this.Context, sbSql.ToString());


                sbSql.Clear();
                // Runs only when tasks already existed, so the first run never deletes.
                sbSql.AppendLine(@"/*dialect*/DELETE FROM sys_patchstatus WHERE NOT EXISTS( SELECT 1 FROM T_ORG_ORGANIZATIONS ORG WHERE shopID = ORG.FORGID AND ORG.FFORBIDSTATUS = 'A' AND ORG.FOrgFormID = 109)");
                DBUtils.Execute(this.Context, sbSql.ToString());
            }
            #endregion
            // With no store to add, the current patch is not read and nothing is inserted.
            if (shopCollection != null && shopCollection.Count > 0)
            {
                sbSql.Clear();
                sbSql.AppendLine("SELECT TOP 1 patch_no, implement_time FROM sys_currentpatch");
                DynamicObjectCollection patchCollection = DBUtils.ExecuteDynamicObject(this.Context, sbSql.ToString());

                // Without a published patch it warns and adds nothing; OnLoad still shows the
                // existing tasks.
                if (patchCollection.Count <= 0)
                {
                    this.View.ShowWarnningMessage("未发布补丁！");
                    return;
                }


                DynamicObject patchDobj = patchCollection.First();
                string patchNo = patchDobj["patch_no"].ToString();
                // Implement time stays as ToString text and is bound as a string parameter.
                string implementTime = patchDobj["implement_time"].ToString();



                sbSql.Clear();

                List<SqlParam> insertParams = new List<SqlParam>
                {
                    new SqlParam("@patchNo", KDDbType.String, patchNo),
                    new SqlParam("@implementTime", KDDbType.String, implementTime)
                };

                // Builds one batch with an INSERT per store and numbered parameters. For example,
                // two stores give @shopId0, @shopName0, @shopId1 and @shopName1, while @patchNo
                // and @implementTime are shared. Each new task starts at current status 0 with the
                // not-started text and the current time as status time.
                int index = 0;
                string shopNo, shopName;
                foreach (DynamicObject shopDobj in shopCollection)
                {
                    shopNo = shopDobj["FORGID"].ToString();
                    shopName = shopDobj["FNAME"].ToString();
                    sbSql.AppendLine(string.Format(@"insert into sys_patchstatus ( patch_no , shopID , shopName , implement_time , curstatus_time , curstatus , curstatuInfo )
VALUES(@patchNo, @shopId{0}, @shopName{0}, @implementTime, GETDATE(), 0, '未开始')", index));
                    insertParams.Add(new SqlParam("@shopId" + index, KDDbType.Int32, Convert.ToInt32(shopNo)));
                    insertParams.Add(new SqlParam("@shopName" + index, KDDbType.String, shopName));
                    index++;
                }


                DBUtils.Execute(this.Context, sbSql.ToString(), insertParams);
            }

        }

        /// <summary>
        /// The subquery attaches the same current patch name to every task, or null when
        /// sys_currentpatch is empty. FPSId keeps the task key that ExecuteTask's UPDATE uses, and
        /// FExecuteStatus and FCurStatus feed its rerun check.
        /// </summary>
        private void BindData()
        {
            string sql = "SELECT *, (SELECT TOP 1 patch_name FROM sys_currentpatch) patchName FROM sys_patchstatus";


            DynamicObjectCollection dobjColl = DBUtils.ExecuteDynamicObject(this.Context, sql);
            string key = "FEntity";
            View.Model.DeleteEntryData(key);

            int i = 0;
            foreach (DynamicObject dobj in dobjColl)
            {
                this.View.Model.CreateNewEntryRow(key);
                this.View.Model.SetValue("FPSId", dobj["ps_id"], i);
                this.View.Model.SetValue("FShopNo", dobj["shopID"], i);
                this.View.Model.SetValue("FPatchNo", dobj["patch_no"], i);
                this.View.Model.SetValue("FPatchName", dobj["patchName"], i);
                this.View.Model.SetValue("FCurStatus", dobj["curstatus"], i);
                this.View.Model.SetValue("FCurStatusInfo", dobj["curstatuInfo"], i);
                this.View.Model.SetValue("FExecuteStatus", dobj["executestatus"], i);
                this.View.Model.SetValue("FImplementTime", dobj["implement_time"], i);
                i++;

            }
        }

        /// <summary>
        /// Re-syncs tasks with the store list first, so newly qualifying stores appear after a
        /// refresh. UpdateView then pushes the rows to the client.
        /// </summary>
        private void RefreshForm()
        {
            InitialData();
            this.BindData();
            this.View.UpdateView("FEntity");
        }


        /// <summary>
        /// Returns the live FEntity row objects, so ExecuteTask sees the current checkboxes.
        /// </summary>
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
