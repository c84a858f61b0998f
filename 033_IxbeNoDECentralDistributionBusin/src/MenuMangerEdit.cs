/*
 * Shows four linked grids of console menu metadata (top classes, subsystems, sub-functions and
 * detail objects), each filled by a parameterized SQL query filtered by the ID chosen in the grid
 * above. The three private ID fields hold the current selection and are shared by every bind
 * method: each Bind method reads its parent's ID, and all but the last set their own ID to the
 * first loaded row when it is empty. The bind calls must therefore run top-down, and a row click
 * resets the IDs below the clicked grid before rebinding. Names come from the LCID 2052
 * (Simplified Chinese) translation tables.
 */
using System;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Business.PlugIn;
using Kingdee.BOS.Business.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.ServiceHelper;
using IxbeNo.DE.CentralDistribution.ServiceHelper;


namespace IxbeNo.DE.CentralDistribution.Business.PlugIn
{
    /// <summary>
    /// 菜单管理编辑界面插件
    /// </summary>
    public class MenuMangerEdit : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// On a new form every ID is still empty, so this chain selects the first top class, its
        /// first subsystem and that subsystem's first sub-function, then loads the objects for it;
        /// reordering the calls would query with empty IDs.
        /// </summary>
        public override void AfterCreateNewData(EventArgs e)
        {
            
            base.AfterCreateNewData(e);
            BindTopClassEntity();
            BindSubSystemEntity();
            BindSubFuncEntity();
            BindEntity();
        }

        /// <summary>
        /// 行点击事件
        /// </summary>
        /// <param name="e"></param>
        public override void EntityRowClick(EntityRowClickEventArgs e)
        {
            base.EntityRowClick(e);
            switch (e.Key.ToUpperInvariant())
            { 
                case "FTOPCLASSENTITY":
                    Entity entityTopClass = this.View.Model.BillBusinessInfo.GetEntity("FTopClassEntity");

                    // Selecting a top class clears SubSystemID and SubFuncID and reloads all three
                    // lower grids; a lower level falls back to its first row while its ID is empty.
                    TopClassID = (this.View.Model.GetEntityDataObject(entityTopClass, e.Row)["FTopClassID"]).ToString();
                    SubSystemID = "";
                    SubFuncID = "";
                    BindSubSystemEntity();
                    BindSubFuncEntity();
                    BindEntity();
                    break;

                case "FSUBSYSTEMENTITY":
                    // Selecting a subsystem keeps TopClassID and clears SubFuncID so
                    // BindSubFuncEntity picks the first sub-function of the new subsystem, then
                    // reloads the object grid.
                    Entity entitysubSystem = this.View.Model.BillBusinessInfo.GetEntity("FSubSystemEntity");
                    SubSystemID = this.View.Model.GetEntityDataObject(entitysubSystem, e.Row)["FSubSystemID"].ToString();
                    SubFuncID = "";
                    BindSubFuncEntity();
                    BindEntity();
                    break;

                case "FSUBFUNCENTITY":
                    // A sub-function click only changes the object grid; the grids above stay as
                    // they are.
                    Entity entitySubFunc = this.View.Model.BillBusinessInfo.GetEntity("FSubFuncEntity");
                    SubFuncID = this.View.Model.GetEntityDataObject(entitySubFunc, e.Row)["FSubFuncID"].ToString();
                    BindEntity();
                    break;
                default:
                    break;
            }           
        }

        #region 绑定分录

        /// <summary>
        /// 绑定顶层类型分录
        /// </summary>
        protected void BindTopClassEntity()
        {
            // The grid is emptied before refilling, so rebinding never duplicates rows.
            this.DelRowFromEntity("FTopClassEntity");
            DynamicObjectCollection topClassCol = getTopClassCol();
            foreach (DynamicObject obj in topClassCol)
            {
                int row = AddNewRowToEntity("FTopClassEntity");
                this.View.Model.SetValue("FTopClassID", obj["FTOPCLASSID"], row);
                this.View.Model.SetValue("FTopClassName", obj["FNAME"], row);
                // Visibility is set to true for every row; the FVISIBLE column from the query is
                // not read.
                this.View.Model.SetValue("FIsVisibleTopClass", true, row);
            }

            // TopClassID is only defaulted when empty; this method runs only from
            // AfterCreateNewData, so it takes the first row, the one with the lowest FSEQ.
            if (topClassCol.Count() > 0 && TopClassID == "")
            {
                TopClassID = topClassCol[0]["FTOPCLASSID"].ToString();
            }
        }

        /// <summary>
        /// 绑定子系统
        /// </summary>
        protected void BindSubSystemEntity()
        {
            this.DelRowFromEntity("FSubSystemEntity");
            // Rows are limited to the current TopClassID; if no top class was loaded, the query
            // runs with an empty ID.
            DynamicObjectCollection subSystemCol = getSubSystemCol(TopClassID);
            foreach (DynamicObject obj in subSystemCol)
            {
                int row = AddNewRowToEntity("FSubSystemEntity");
                this.View.Model.SetValue("FSubSystemID", obj["FID"], row);
                // FTopClass shows the parent top class name, taken from FNAMEUPER.
                this.View.Model.SetValue("FTopClass", obj["FNAMEUPER"], row);
                this.View.Model.SetValue("FSubSystemName", obj["FNAME"], row);
                this.View.Model.SetValue("FIsVisibleSubSystem", true, row);
            }

            // The first subsystem is taken as the default only while SubSystemID is empty.
            if (subSystemCol.Count() > 0 && SubSystemID == "")
            {
                SubSystemID = subSystemCol[0]["FID"].ToString();
            }
        }

        /// <summary>
        /// 绑定子功能分录
        /// </summary>
        protected void BindSubFuncEntity()
        {
            this.DelRowFromEntity("FSubFuncEntity");
            // Filtered by SubSystemID, which the subsystem bind or a row click has set just
            // before.
            DynamicObjectCollection subFuncCol = getSubFuncCol(SubSystemID);
            foreach (DynamicObject obj in subFuncCol)
            {
                int row = AddNewRowToEntity("FSubFuncEntity");
                this.View.Model.SetValue("FSubFuncID", obj["FSUBFUNCID"], row);
                this.View.Model.SetValue("FSubSystem", obj["FNAMEUPER"], row);
                this.View.Model.SetValue("FSubFuncName", obj["FNAME"], row);
                this.View.Model.SetValue("FIsVisibleSubFunc",true, row);
            }

            // Same first-row default as the grids above, here for SubFuncID.
            if (subFuncCol.Count() > 0 && SubFuncID == "")
            {
                SubFuncID = subFuncCol[0]["FSUBFUNCID"].ToString();
            }
        }

        /// <summary>
        /// 绑定对象/分组分录
        /// </summary>
        protected void BindEntity()
        {
            // The object grid is the last level, so no ID is taken from it; its rows depend only
            // on SubFuncID.
            this.DelRowFromEntity("FEntity");
            DynamicObjectCollection objectCol = getObjectCol(SubFuncID);
            foreach (DynamicObject obj in objectCol)
            {
                int row = AddNewRowToEntity("FEntity");
                this.View.Model.SetValue("FObjectID", obj["FDETAILFUNCID"], row);
                this.View.Model.SetValue("FSubFunc", obj["FNAMEUPER"], row);
                this.View.Model.SetValue("FObjectName", obj["FNAME"], row);
                this.View.Model.SetValue("FIsVisible", true, row);
            }

        }
        #endregion


        #region 查询SQL


        /// <summary>
        /// 查询顶层类型分录SQL
        /// </summary>
        /// <returns></returns>
        private DynamicObjectCollection getTopClassCol()
        {
            // Lists every top class in FSEQ order; the left join keeps a class without a 2052
            // name, whose FNAME is then null.
            string strSql = @"SELECT A.FTOPCLASSID,B.FNAME,a.FVISIBLE FROM T_META_TOPCLASS A
                                        LEFT JOIN (SELECT FTOPCLASSID,FNAME FROM  T_META_TOPCLASS_L WHERE FLOCALEID=2052) B 
                                        ON A.FTOPCLASSID = B.FTOPCLASSID ORDER BY a.FSEQ ASC ";
            return DBUtils.ExecuteDynamicObject(Context, strSql);
        }

        /// <summary>
        /// 查询子系统分录SQL
        /// </summary>
        /// <returns></returns>
        private DynamicObjectCollection getSubSystemCol(string TopClassID)
        {
            string strSql = @"SELECT A.FID,c.FNAME AS FNAMEUPER,b.FNAME,A.FVISIBLE FROM T_META_SUBSYSTEM A
                                        LEFT JOIN (SELECT FID,FNAME FROM T_META_SUBSYSTEM_L WHERE FLOCALEID=2052)B
                                        ON A.FID = B.FID
                                        LEFT JOIN (SELECT FTOPCLASSID,FNAME FROM  T_META_TOPCLASS_L WHERE FLOCALEID=2052)C
                                        ON a.FTOPCLASSID=c.FTOPCLASSID
                                        WHERE a.FTOPCLASSID=@TopClassID ORDER BY a.FSEQ ASC ";
            // IDs are passed as string SQL parameters rather than concatenated into the text.
            return DBUtils.ExecuteDynamicObject(Context, strSql, null, null, CommandType.Text, new SqlParam("@TopClassID", KDDbType.String, TopClassID));
        }

        /// <summary>
        /// 查询子功能分录SQL
        /// </summary>
        /// <returns></returns>
        private DynamicObjectCollection getSubFuncCol(string SubSystemID)
        {
            // The constant 1 sits in the position where the other queries return FVISIBLE;
            // BindSubFuncEntity does not read it.
            string strSql = @"SELECT a.FSUBFUNCID,c.FNAME AS FNAMEUPER,b.FNAME,1 FROM T_META_CONSOLESUBFUNC A
                                        LEFT JOIN (SELECT FSUBFUNCID,FNAME FROM T_META_CONSOLESUBFUNC_L WHERE FLOCALEID=2052)B
                                        ON A.FSUBFUNCID = B.FSUBFUNCID
                                        LEFT JOIN (SELECT FID,FNAME FROM T_META_SUBSYSTEM_L WHERE FLOCALEID=2052)C
                                        ON a.FSUBSYSTEMID=C.FID
                                        WHERE a.FSUBSYSTEMID=@SubSystemID ORDER BY a.FSEQ ASC ";
            return DBUtils.ExecuteDynamicObject(Context, strSql, null, null, CommandType.Text, new SqlParam("@SubSystemID", KDDbType.String, SubSystemID));
        }

        /// <summary>
        /// 查询对象/分组分录SQL
        /// </summary>
        /// <returns></returns>
        private DynamicObjectCollection getObjectCol(string SubFuncID)
        {
            // FNAMEUPER is the owning sub-function's name, shown in FSubFunc of each object row.
            string strSql = @"SELECT a.FDETAILFUNCID,c.FNAME AS FNAMEUPER,b.FNAME,a.FVISIBLE FROM  T_META_CONSOLEDETAIL A
                                        LEFT JOIN (SELECT FDETAILFUNCID,FNAME FROM T_META_CONSOLEDETAIL_L WHERE FLOCALEID=2052)B
                                        ON A.FDETAILFUNCID = B.FDETAILFUNCID
                                        LEFT JOIN (SELECT FSUBFUNCID,FNAME FROM T_META_CONSOLESUBFUNC_L WHERE FLOCALEID=2052)C
                                        ON a.FSUBFUNCID=c.FSUBFUNCID
                                        WHERE a.FSUBFUNCID=@SubFuncID ORDER BY a.FSEQ ASC ";
            return DBUtils.ExecuteDynamicObject(Context, strSql, null, null, CommandType.Text, new SqlParam("@SubFuncID", KDDbType.String, SubFuncID));
        }
        #endregion

        #region 分录行的增删操作
        /// <summary>
        /// 添加新的分录行
        /// </summary>
        /// <param name="entryKey">分录标识</param>
        /// <returns>新行序号</returns>
        private int AddNewRowToEntity(string entryKey)
        {
            // 增加一个新行                   
            this.View.Model.CreateNewEntryRow(entryKey);

            // The new row is taken to be the last one: with three rows present before
            // CreateNewEntryRow, the method returns index 3, which callers pass to SetValue.
            Entity taskEntity = this.View.Model.BillBusinessInfo.GetEntity(entryKey);
            DynamicObjectCollection rowData = this.View.Model.GetEntityDataObject(taskEntity);

            // 当前新行数-1即为新行行号
            return this.View.Model.GetEntryRowCount(entryKey) - 1;
        }

        /// <summary>
        /// 从指定表格中删除全部行
        /// </summary>
        /// <param name="entryKey"></param>
        private void DelRowFromEntity(string entryKey)
        {
            // 从分录中移除行
            int rowCount = this.View.Model.GetEntryRowCount(entryKey);
            // Deleting from the last index down keeps each remaining index valid; going upward,
            // deleting row 0 would shift the rest and skip every other row.
            for (int i = rowCount - 1; i >= 0; i--)
            {
                this.View.Model.DeleteEntryRow(entryKey, i);
            }
        }
        #endregion

        /// <summary>
        /// Current selections shared by every bind method and the row-click handler; an empty
        /// string means none is chosen yet, which lets the bind methods default to their first row.
        /// </summary>
        private string TopClassID = "";
        private string SubSystemID = "";
        private string SubFuncID = "";
    }
    
}
