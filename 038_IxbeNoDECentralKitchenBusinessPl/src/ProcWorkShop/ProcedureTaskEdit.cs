/*
 * Drives the procedure task bill form by keeping its header, its process rows and the throw,
 * work-clothes, container and output sub-entries under each row in step with the database. Picking
 * a product binds the newest BOM and then the newest usable process route, and binding a route
 * rebuilds every process row and sub-entry from that route. Changing a row's main product or
 * resource BOM reloads that row's sub-entries, and changing the planned quantity recalculates
 * throw and resource quantities. The processType field, set when the header BOM changes, decides
 * how the main output's unit is looked up. The isLoading field mutes per-row handlers while a
 * route is being copied in.
 */
using Kingdee.BOS.App.Data;
using Kingdee.BOS;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using System.Text;
using Kingdee.BOS.Orm;
using IxbeNo.DE.CentralKitchen.Common.Core;
using IxbeNo.BD.ServiceHelper;
using Kingdee.BOS.Contracts;

namespace IxbeNo.DE.CentralKitchen.Business.PlugIn.ProcWorkShop
{
    /// <summary>
    /// 工序任务单
    /// </summary>
    [Description("工序任务单据插件"), HotUpdate]
    public class ProcedureTaskEdit : AbstractCKBillPlugin
    {
        /// <summary>
        /// The first key is passed as the form id of the selected rows handed to the conversion
        /// form. The others name the process-row entry and its four sub-entries, which UpdQty reads
        /// as sub-entities hanging under each process row.
        /// </summary>
        private const string ENTITY = "JALMEREN_ProcedureTask";
        private const string ENTITY_INFO = "FEntity";
        private const string ENTITY_THROW = "F_Throw_SubEntity";
        private const string ENTITY_WORKCLOTHES = "F_WorkClothes_SubEntity";
        private const string ENTITY_CONTAINER = "F_Container_SubEntity";
        private const string ENTITY_OUTPUT = "F_Output_SubEntity";
        /// <summary>
        /// Holds 0 for an ordinary BOM and 1 for a co-product BOM. Only the fprodbom branch of
        /// DataChanged sets it, and UpdOutputMain reads it to choose between the BOM child table
        /// and the co-product table when it fills the main output row's unit.
        /// </summary>
        private int processType = 0;
        /// <summary>
        /// DataChanged sets this to true around BindProceRouteInfo. While it is true, values
        /// written into FMainProduct and FProcResoBom from the route do not start the per-row BOM
        /// and resource reloads, which would otherwise replace the sub-entries just copied from the
        /// route.
        /// </summary>
        private Boolean isLoading = false;
        private TreeTaskThrow treeThrow;
        private TreeTaskOutput treeOutput;
        /// <summary>
        /// Holds the material ids on the current UpdOutput recursion path. A material is added on
        /// entry and removed on exit, so a BOM cycle such as A to B to A stops at its second visit
        /// while the same material can still appear in separate branches.
        /// </summary>
        private HashSet<long> outputPath = new HashSet<long>();
        /// <summary>
        /// Is true when FProceRoute holds a referenced route object and false when the field is
        /// empty. BindProceRouteInfo uses it to stop after clearing the entries.
        /// </summary>
        private Boolean EXIST_ROUTE
        {
            get
            {
                DynamicObject proceRoute = this.Model.GetValue("FProceRoute") as DynamicObject;
                if (proceRoute != null)
                {
                    return true;
                }
                return false;
            }
        }

        public override void BeforeF7Select(BeforeF7SelectEventArgs e)
        {
            base.BeforeF7Select(e);
            // The field key is upper-cased, so the case label must be written in upper case to
            // match.
            switch (e.FieldKey.ToUpperInvariant())
            {
                case "FPROCEROUTE":
                    DynamicObject product = this.Model.GetValue("FProdNumber") as DynamicObject;
                    if (product != null)
                    {
                        // Appends a clause that limits the route lookup list to routes whose
                        // FProcessProduct is the id of the product now on the header. With no
                        // product chosen, the filter is left as it is.
                        e.ListFilterParameter.Filter += string.Format(" FProcessProduct IN ({0})", product["id"]);
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Lets the conversion form open only for an audited bill, one whose DocumentStatus is "C".
        /// It then hands the conversion form the process rows the user has selected in the grid,
        /// not the whole bill.
        /// </summary>
        public override void OnShowConvertOpForm(ShowConvertOpFormEventArgs e)
        {
            base.OnShowConvertOpForm(e);
            if (this.Model.DataObject["DocumentStatus"].ToString() != "C")
            {
                this.View.ShowErrMessage(string.Format("未审核，不允许行执行！"));
                e.Cancel = true;
                return;
            }
            else
            {
                EntryEntity entity = this.View.BusinessInfo.GetEntryEntity(ENTITY_INFO);
                DynamicObjectCollection goodslines = this.View.Model.GetEntityDataObject(entity);
                // Returns grid row indexes, and these index straight into goodslines, the entry's
                // data collection, in the same order.
                int[] rowindexs = this.View.GetControl<EntryGrid>(ENTITY_INFO).GetSelectedRows();
                ListSelectedRow[] rows = new ListSelectedRow[rowindexs.Length];
                int i = 0;
                foreach (int rowindex in rowindexs)
                {
                    DynamicObject row = goodslines[rowindex];
                    // Each selected row carries the bill id, the entry row's id, its grid index
                    // and the form id, and is tagged with the process-row entry key. An empty
                    // selection yields an empty array.
                    ListSelectedRow lst = new ListSelectedRow(this.Model.DataObject["Id"].ToString(), row["Id"].ToString(), rowindex, ENTITY);
                    lst.EntryEntityKey = ENTITY_INFO;
                    rows[i] = lst;
                    i += 1;
                }
                e.SelectedRows = rows;
            }
        }

        public override void AfterBindData(EventArgs e)
        {
            base.AfterBindData(e);
            DynamicObject org = this.Model.GetValue("FProcOrg") as DynamicObject;
            // Fills the processing organization with the user's current organization only when the
            // bound bill has none, so an organization already saved on the bill is kept.
            if (org == null)
            {
                this.Model.SetValue("FProcOrg", this.Context.CurrentOrganizationInfo.ID);
            }
        }

        /// <summary>
        /// Field keys are lower-cased before matching. Several branches call SetValue on other
        /// fields, which can fire this handler again, so the order of steps inside a branch
        /// matters.
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            switch (e.Field.Key.ToLower())
            {
                // BindProductBom writes FProdBom, which comes back through the fprodbom branch to
                // set processType. BindProceRoute then writes FProceRoute, which comes back
                // through the fproceroute branch to rebuild the entries.
                case "fprodnumber":
                    BindProductBom();
                    // For a base-data field, NewValue holds the chosen product's id, which is used
                    // as the material id in the route query.
                    BindProceRoute(Convert.ToInt32(e.NewValue));
                    break;
                case "fprocqty":
                    UpdQty();
                    break;
                case "fproceroute":
                    // The flag is set before the rebuild and cleared after it. If
                    // BindProceRouteInfo throws, the flag stays true, and later main-product and
                    // resource-BOM changes are ignored until the next route change resets it.
                    isLoading = true;
                    BindProceRouteInfo();
                    isLoading = false;
                    break;
                case "fmainproduct":
                    // e.Row is the process row whose main product changed, and only that row's
                    // sub-BOM and outputs are reloaded.
                    if (!isLoading)
                    {
                        UpdSourceAndOutput(Convert.ToInt64(e.NewValue), e.Row);
                    }
                    break;
                case "fprocresobom":
                    if (!isLoading)
                    {
                        UpdResource(Convert.ToInt32(e.NewValue));
                    }
                    break;
                case "fprodbom":
                    DynamicObject bom = this.Model.GetValue("FProdBom") as DynamicObject;
                    // Only a BOM with use "2" and decompose flag "1" switches outputs to the
                    // co-product query. Any other BOM sets processType back to 0.
                    Boolean isCoProductBom = bom != null && bom["BOMUSE"].ToString().Equals("2") && bom["IsDecompose"].ToString().Equals("1");
                    if (isCoProductBom)
                    {
                        processType = 1;
                    }
                    else
                    {
                        processType = 0;
                    }
                    break;
                // A change to any row's planned start or end time recomputes the header span
                // across all rows.
                case "fplanbegindatetime":
                    SetBeginDate();
                    break;
                case "fplanenddatetime":
                    SetEndDate();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Scans all process rows and writes the earliest planned start time to the header. A row
        /// with no start time counts as 1799-01-01, so it wins the minimum. With no rows, the
        /// header gets 1900-01-01.
        /// </summary>
        private void SetBeginDate()
        {
            DateTime begintime = new DateTime(1900, 1, 1);
            Entity entity = this.View.Model.BillBusinessInfo.GetEntity(ENTITY_INFO);
            DynamicObjectCollection dyn = this.View.Model.GetEntityDataObject(entity);
            foreach (var d in dyn)
            {
                var obj = d["PlanBeginDatetime"];
                DateTime objd = obj == null ? new DateTime(1799, 1, 1) : (DateTime)obj;
                // A year of 1900 marks the value as not yet seeded, so the first row always seeds
                // it. If that seed itself has a 1900 date, the next row replaces it as well.
                if (begintime.Year == 1900)
                {
                    begintime = objd;
                }
                else
                {
                    if (DateTime.Compare(objd, begintime) < 0)
                    {
                        begintime = objd;
                    }
                }
            }
            this.Model.SetValue("FProcBeginDatetime", begintime);
        }
        /// <summary>
        /// Mirrors SetBeginDate but keeps the latest planned end time. A row with no end time
        /// counts as 1799-01-01, so it only wins when every row lacks an end time, or when it seeds
        /// the value and no later row is later. With no rows, the header gets 1900-01-01.
        /// </summary>
        private void SetEndDate()
        {
            DateTime endTime = new DateTime(1900, 1, 1);
            Entity entity = this.View.Model.BillBusinessInfo.GetEntity(ENTITY_INFO);
            DynamicObjectCollection dyn = this.View.Model.GetEntityDataObject(entity);
            foreach (var d in dyn)
            {
                var obj = d["PlanEndDatetime"];
                DateTime objd = obj == null ? new DateTime(1799, 1, 1) : (DateTime)obj;
                if (endTime.Year == 1900)
                {
                    endTime = objd;
                }
                else
                {
                    // Compare returns a positive number when objd is later, so only a later time
                    // replaces the running maximum.
                    if (DateTime.Compare(objd, endTime) > 0)
                    {
                        endTime = objd;
                    }
                }
            }
            this.Model.SetValue("FProcEndDatetime", endTime);
        }
        /// <summary>
        /// Writing FProceRoute here fires DataChanged, and its fproceroute branch rebuilds every
        /// process row. Clearing the route also empties all the entries, because BindProceRouteInfo
        /// deletes them before it checks that a route exists.
        /// </summary>
        public void BindProceRoute(int metarialId)
        {
            StringBuilder sql = new StringBuilder();
            // Picks the most recently approved route that is audited and not forbidden. When none
            // exists, the current route is cleared.
            sql.AppendLine(string.Format(@"
SELECT TOP 1 PR.FID
FROM T_CK_ProceRoute PR 
LEFT JOIN T_CK_ProceRoute_L PRL ON PR.FID=PRL.FID 
WHERE PR.FProcessProduct={0} AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' 
ORDER BY FAPPROVEDATE DESC", metarialId));
            DynamicObjectCollection data = DBUtils.ExecuteDynamicObject(this.Context, sql.ToString());
            // A product with no usable route leaves the bill with no route rather than keeping one
            // that belongs to the previous product.
            if (data == null || data.Count <= 0)
            {
                this.Model.SetValue("FProceRoute", null);
                return;
            }
            DynamicObject p = data[0];
            this.Model.SetValue("FProceRoute", p["FID"]);
        }

        /// <summary>
        /// 获取BOM物料清单
        /// </summary>
        public DynamicObjectCollection GetBom(long materialId)
        {
            // Returns at most one row, the audited, non-forbidden BOM of the material with the
            // latest approval date. The result is empty when there is none, and the full BOM row
            // is returned so that callers can read FID and FWorkproduce.
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format("SELECT TOP 1 * FROM T_ENG_BOM WHERE FMATERIALID={0} AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' ORDER BY FAPPROVEDATE DESC ", materialId));
            DynamicObjectCollection res = DBUtils.ExecuteDynamicObject(this.Context, sql.ToString());
            return res;
        }

        /// <summary>
        /// 更新来源和产出
        /// </summary>
        /// <param name="materialId"></param>
        /// <param name="row"></param>
        public void UpdSourceAndOutput(long materialId, int row)
        {
            // The latest approved BOM of the main product supplies the sub-BOM and the procedure.
            // When there is no BOM, the sub-BOM is cleared and the procedure keeps its value.
            DynamicObjectCollection res = GetBom(materialId);
            if (res == null || res.Count == 0)
            {
                this.Model.SetValue("FSubProductBom", null, row);
            }
            foreach (DynamicObject p in res)
            {
                this.Model.SetValue("FSubProductBom", p["FID"], row);
                this.Model.SetValue("FProcedureNumber", p["FWorkproduce"], row);
            }
            // Clears the existing throw and output rows before refilling them, so a second change
            // of main product does not pile new rows on top of the old ones.
            this.View.Model.DeleteEntryData(ENTITY_THROW);
            this.View.Model.DeleteEntryData(ENTITY_OUTPUT);
            // The throw and output sub-entries are separate collections, so both are filled from
            // index 0 using the same starting value.
            Int32 rowIndex = 0;
            UpdSource(materialId, rowIndex);
            // Passes the index by reference so that the main product takes output index 0 and
            // returns the index set to 1. UpdOutput then appends the co-products after it.
            UpdOutputMain(materialId, ref rowIndex, row);
            // Example: a main product with co-products B and C gives outputs at index 0 (main), 1
            // (B) and 2 (C), plus any deeper co-products, which are inserted right after their
            // parent.
            UpdOutput(materialId, rowIndex);
            this.View.UpdateView(ENTITY_INFO);
            this.View.UpdateView(ENTITY_THROW);
            this.View.UpdateView(ENTITY_OUTPUT);
        }
        /// <summary>
        /// 更新投入-默认加载
        /// </summary>
        /// <param name="materialId"></param>
        public void UpdSource(long materialId, int rowIndex)
        {
            // Only children with material type '1' from the material's newest approved BOM come
            // back here, so a BOM with no such child, or no BOM at all, leaves the throw sub-entry
            // empty.
            DynamicObjectCollection res = GetBomChild(materialId);
            if (res == null || res.Count == 0)
            {
                return;
            }
            foreach (DynamicObject p in res)
            {
                // The new row is created first and then filled through SetValue at the same index,
                // so rowIndex must advance in step with each created row.
                this.View.Model.CreateNewEntryRow(ENTITY_THROW);
                this.View.Model.SetValue("FBomChildEntryID", p["FENTRYID"], rowIndex);
                this.View.Model.SetValue("FRawMaterialNumber", p["MATERIALID"], rowIndex);
                this.View.Model.SetValue("FThrowUnit", p["UNITID"], rowIndex);
                rowIndex += 1;
            }
        }
        /// <summary>
        /// 更新产出主成品-默认加载
        /// </summary>
        /// <param name="materialId"></param>
        public void UpdOutputMain(long materialId, ref int rowIndex, int row)
        {
            // Reads the header BOM and the sub-BOM of the changed process row. UpdSourceAndOutput
            // has just set the sub-BOM from the main product's newest BOM.
            DynamicObject ProdBom = (DynamicObject)this.Model.GetValue("FProdBom");
            DynamicObject SubProdBom = (DynamicObject)this.Model.GetValue("FSubProductBom", row);
            this.View.Model.CreateNewEntryRow(ENTITY_OUTPUT);
            this.View.Model.SetValue("FBomNumber", materialId, rowIndex);
            this.View.Model.SetValue("FBomType", "1", rowIndex);
            // Ordinary BOM: when the row's sub-BOM is the same BOM as the header BOM, the unit
            // comes from that BOM object's FUnitId. Otherwise it comes from the newest approved
            // BOM that lists this material as a child line, and the sub-sequence number is copied
            // from the process row.
            if (processType == 0)
            {
                // Both sides are compared as long ids. A missing BOM on either side falls through
                // to the child-table lookup.
                if (SubProdBom != null && ProdBom != null && Convert.ToInt64(SubProdBom["Id"]) == (long)ProdBom["Id"])
                {
                    this.View.Model.SetValue("FBomUnit", SubProdBom["FUnitId"], rowIndex);
                }
                else
                {
                    // A null result leaves the output unit empty. The sub-sequence number is still
                    // copied, because that step sits outside the null check.
                    DynamicObject res = GetOutputMain(materialId);
                    if (res != null)
                    {
                        this.View.Model.SetValue("FBomUnit", res["UNITID"], rowIndex);
                    }
                    int subseqNo = Convert.ToInt32(this.View.Model.GetValue("FSubProcedureSeqNum", row));
                    this.View.Model.SetValue("SubSeqNo", subseqNo, rowIndex);
                }
            }
            // Co-product BOM: the unit comes from the newest approved BOM that lists the material
            // as a co-product line, and the sub-sequence number is always copied.
            if (processType == 1)
            {
                DynamicObject res = GetOutputMainByCopy(materialId);
                if (res != null)
                {
                    this.View.Model.SetValue("FBomUnit", res["UNITID"], rowIndex);
                }
                int subseqNo = Convert.ToInt32(this.View.Model.GetValue("FSubProcedureSeqNum", row));
                this.View.Model.SetValue("SubSeqNo", subseqNo, rowIndex);
            }
            // Advances the caller's index past the main output row, so the recursive co-product
            // fill starts at index 1.
            rowIndex += 1;
        }
        /// <summary>
        /// 递归产出成品
        /// </summary>
        /// <param name="materialId"></param>
        public void UpdOutput(long materialId, int rowIndex)
        {
            // The helper's result rows must supply MATERIALID, UNITID and TYPE, because those are
            // the only columns used below.
            DynamicObjectCollection res = ProcedureTask.GetBomCopyByDetail(this.Context, materialId);
            if (res == null || res.Count == 0)
            {
                return;
            }
            // Add returns false when the material is already on the current recursion path, which
            // ends that branch before any row is written. The early return on an empty result
            // happens before Add, so there is nothing to remove in that case.
            if (!outputPath.Add(materialId))
            {
                return;
            }
            foreach (DynamicObject p in res)
            {
                string type = string.Empty;
                var coProductType = Convert.ToInt32(p["TYPE"]);
                // Maps TYPE to the output type stored on the row: 1 becomes "2", 2 becomes "3",
                // and any other value becomes "1", the same type code UpdOutputMain uses for the
                // main product.
                if (coProductType.Equals(1))
                {
                    type = "2";
                }
                else if (coProductType.Equals(2))
                {
                    type = "3";
                }
                else
                {
                    type = "1";
                }
                this.View.Model.CreateNewEntryRow(ENTITY_OUTPUT);
                this.View.Model.SetValue("FBomNumber", p["MATERIALID"], rowIndex);
                this.View.Model.SetValue("FBomType", type, rowIndex);
                this.View.Model.SetValue("FBomUnit", p["UNITID"], rowIndex);
                rowIndex += 1;
                // Recurses into each co-product that differs from the current material, so
                // co-products of co-products are listed depth-first right after their parent.
                if ((Convert.ToInt64(p["MATERIALID"])) != materialId && p["MATERIALID"] != null)
                {
                    UpdOutput(Convert.ToInt64(p["MATERIALID"]), rowIndex);
                    // The recursive call gets rowIndex by value, so its advances are lost.
                    // Resyncing from the entry's row count puts the next sibling after every row
                    // the call added. Example: B at 1 adds its child D at 2, the count becomes 3,
                    // and sibling C goes to 3.
                    rowIndex = this.View.Model.GetEntryRowCount(ENTITY_OUTPUT);
                }
            }
            // Removing the material on the way out lets a sibling branch list it again. Only
            // materials on the current path are blocked.
            outputPath.Remove(materialId);
        }
        /// <summary>
        /// 获取子BOM清单
        /// </summary>
        public DynamicObjectCollection GetBomChild(long materialId)
        {
            StringBuilder sql = new StringBuilder();
            // Returns the child lines of the material's newest approved BOM with localized
            // material and unit names. QTY is the child's numerator, and BOMID is that child's own
            // newest approved BOM id, or 0 when it has none.
            sql.AppendLine("SELECT isnull(CDB.FID,0) BOMID,BC.FENTRYID,BC.FMATERIALID MATERIALID,BC.FUNITID UNITID,BC.FNUMERATOR QTY,M.FNUMBER MATERIALNUMBER,ML.FNAME MATERIALNAME,U.FNUMBER UNITNUMBER,UL.FNAME UNITNAME");
            // The derived table B holds at most one BOM, the newest audited and non-forbidden one
            // for the material.
            sql.AppendLine(string.Format("FROM (select top 1 * from T_ENG_BOM where FMATERIALID={0} AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' order by FAPPROVEDATE DESC) B", materialId));
            sql.AppendLine("LEFT JOIN T_ENG_BOMCHILD BC ON B.FID=BC.FID ");
            sql.AppendLine("LEFT JOIN T_BD_MATERIAL M ON M.FMATERIALID=BC.FMATERIALID");
            sql.AppendLine(string.Format("LEFT JOIN T_BD_MATERIAL_L ML ON ML.FMATERIALID=M.FMATERIALID AND ML.FLOCALEID={0}", this.Context.UserLocale.LCID));
            sql.AppendLine("LEFT JOIN T_BD_UNIT U ON U.FUNITID =BC.FUNITID ");
            sql.AppendLine(string.Format("LEFT JOIN T_BD_UNIT_L UL ON UL.FUNITID =U.FUNITID AND UL.FLOCALEID={0} ", this.Context.UserLocale.LCID));
            // ROW_NUMBER over each material's audited, non-forbidden BOMs, ordered by newest
            // approval, and the join on row=1 keep only each child's latest BOM, so a child never
            // joins more than one BOM row.
            sql.AppendLine("LEFT JOIN (select ROW_NUMBER() over (PARTITION by FMATERIALID order by FAPPROVEDATE DESC) row,* ");
            sql.AppendLine("    from T_ENG_BOM where FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' ");
            sql.AppendLine("    ) CDB ON CDB.FMATERIALID=BC.FMATERIALID AND row=1 ");
            // Filtering on the child's material id drops the all-null row the left join yields for
            // a BOM without children. FMATERIALTYPE='1' keeps only child lines of that type.
            sql.AppendLine("WHERE BC.FMATERIALID is not null AND BC.FMATERIALTYPE='1' ");
            DynamicObjectCollection res = DBUtils.ExecuteDynamicObject(this.Context, sql.ToString());
            return res;
        }

        /// <summary>
        /// 获取子BOM清单-替代
        /// </summary>
        public DynamicObjectCollection GetBomCopy(long materialId)
        {
            StringBuilder sql = new StringBuilder();
            // Has the same shape as GetBomChild but reads the co-product table T_ENG_BOMCOBY. QTY
            // comes from FQTY, TYPE carries FCOBYTYPE, and there is no material-type filter.
            sql.AppendLine("SELECT isnull(CDB.FID,0) BOMID,BC.FENTRYID,BC.FMATERIALID MATERIALID,BC.FUNITID UNITID,BC.FQTY QTY,M.FNUMBER MATERIALNUMBER,ML.FNAME MATERIALNAME,U.FNUMBER UNITNUMBER,UL.FNAME UNITNAME,BC.FCOBYTYPE TYPE");
            sql.AppendLine(string.Format("FROM (select top 1 * from T_ENG_BOM where FMATERIALID={0} AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' order by FAPPROVEDATE DESC) B", materialId));
            sql.AppendLine("LEFT JOIN T_ENG_BOMCOBY BC ON B.FID=BC.FID");
            sql.AppendLine("LEFT JOIN T_BD_MATERIAL M ON M.FMATERIALID=BC.FMATERIALID");
            sql.AppendLine(string.Format("LEFT JOIN T_BD_MATERIAL_L ML ON ML.FMATERIALID=M.FMATERIALID AND ML.FLOCALEID={0}", this.Context.UserLocale.LCID));
            sql.AppendLine("LEFT JOIN T_BD_UNIT U ON U.FUNITID =BC.FUNITID ");
            sql.AppendLine(string.Format("LEFT JOIN T_BD_UNIT_L UL ON UL.FUNITID =U.FUNITID AND UL.FLOCALEID={0} ", this.Context.UserLocale.LCID));
            sql.AppendLine("LEFT JOIN (select ROW_NUMBER() over (PARTITION by FMATERIALID order by FAPPROVEDATE DESC) row,* ");
            sql.AppendLine("    from T_ENG_BOM where FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' ");
            sql.AppendLine("    ) CDB ON CDB.FMATERIALID=BC.FMATERIALID AND row=1 ");
            // Drops the all-null row the left join yields for a BOM with no co-product lines.
            sql.AppendLine("WHERE BC.FMATERIALID is not null");
            DynamicObjectCollection res = DBUtils.ExecuteDynamicObject(this.Context, sql.ToString());
            return res;
        }

        /// <summary>
        /// 获取产出-主产品
        /// </summary>
        public DynamicObject GetOutputMain(long materialId)
        {
            StringBuilder sql = new StringBuilder();
            // Finds the newest audited, non-forbidden BOM that uses this material as a child line
            // and returns that line's unit and numerator. It returns null when no such BOM exists.
            sql.AppendLine(string.Format(@"
select top 1 BC.FMATERIALID MATERIALID,BC.FUNITID UNITID,U.FNUMBER UNITNUMBER,UL.FNAME UNITNAME,BC.FNUMERATOR QTY 
from T_ENG_BOMCHILD BC 
left join T_ENG_BOM B on B.FID=BC.FID 
left join T_BD_UNIT U on U.FUNITID =BC.FUNITID 
left join T_BD_UNIT_L UL on UL.FUNITID =U.FUNITID and UL.FLOCALEID={0}
where BC.FMATERIALID={1} and B.FDOCUMENTSTATUS='C' and B.FFORBIDSTATUS='A' 
order by B.FAPPROVEDATE DESC", this.Context.UserLocale.LCID, materialId));
            DynamicObjectCollection res = DBUtils.ExecuteDynamicObject(this.Context, sql.ToString());
            if (res != null && res.Count > 0)
            {
                return res[0];
            }
            return null;
        }
        /// <summary>
        /// 获取产出-主产品-替代
        /// </summary>
        public DynamicObject GetOutputMainByCopy(long materialId)
        {
            StringBuilder sql = new StringBuilder();
            // Does the same lookup as GetOutputMain but against the co-product lines, returning
            // FQTY as QTY. UpdOutputMain uses it when processType is 1.
            sql.AppendLine(string.Format(@"
select top 1 BC.FMATERIALID MATERIALID,BC.FUNITID UNITID,U.FNUMBER UNITNUMBER,UL.FNAME UNITNAME,BC.FQTY QTY 
from T_ENG_BOMCOBY BC 
left join T_ENG_BOM B on B.FID=BC.FID 
left join T_BD_UNIT U on U.FUNITID =BC.FUNITID 
left join T_BD_UNIT_L UL on UL.FUNITID =U.FUNITID and UL.FLOCALEID={0}
where BC.FMATERIALID={1} and B.FDOCUMENTSTATUS='C' and B.FFORBIDSTATUS='A' 
order by B.FAPPROVEDATE DESC", this.Context.UserLocale.LCID, materialId));
            DynamicObjectCollection res = DBUtils.ExecuteDynamicObject(this.Context, sql.ToString());
            if (res != null && res.Count > 0)
            {
                return res[0];
            }
            return null;
        }
        /// <summary>
        /// 根据资源编号更新投入
        /// </summary>
        /// <param name="recourseId"></param>
        public void UpdResource(int recourseId)
        {
            // Replaces the work-clothes and container sub-entries with the lines of the chosen
            // resource bill, so a second change does not keep the previous resource's rows.
            this.View.Model.DeleteEntryData(ENTITY_WORKCLOTHES);
            this.View.Model.DeleteEntryData(ENTITY_CONTAINER);
            DynamicObjectCollection workClothesResources = GetWorkClothesRecource(recourseId);
            DynamicObjectCollection containerResources = GetContainerRecource(recourseId);
            // Each sub-entry is filled from index 0, and the counter is reset between the two
            // loops because they write to different collections.
            var rowIndex = 0;
            foreach (DynamicObject p in workClothesResources)
            {
                this.View.Model.CreateNewEntryRow(ENTITY_WORKCLOTHES);
                this.View.Model.SetValue("FProcBomWorkEntryID", p["FENTRYID"], rowIndex);
                this.View.Model.SetValue("FWorkClothesNumber", p["RESOURCE"], rowIndex);
                this.View.Model.SetValue("FWorkClothesRequireQty", p["QTY"], rowIndex);
                rowIndex += 1;
            }
            rowIndex = 0;
            foreach (DynamicObject p in containerResources)
            {
                this.View.Model.CreateNewEntryRow(ENTITY_CONTAINER);
                this.View.Model.SetValue("FProcBomContEntryID", p["FENTRYID"], rowIndex);
                this.View.Model.SetValue("FContainerNumber", p["RESOURCE"], rowIndex);
                this.View.Model.SetValue("FContainerRequireQty", p["QTY"], rowIndex);
                rowIndex += 1;
            }
            this.View.UpdateView(ENTITY_WORKCLOTHES);
            this.View.UpdateView(ENTITY_CONTAINER);
        }

        /// <summary>
        /// 更新数量
        /// </summary>
        public void UpdQty()
        {
            // procQty starts as the header planned quantity, but is reassigned below whenever a
            // row's main product was already produced as an input earlier in this pass. It is
            // set again for each row, and that row's resource rules use the same value.
            decimal planQty = (decimal)this.Model.GetValue("FProcQty");
            decimal procQty = planQty;
            Entity entity = this.View.Model.BillBusinessInfo.GetEntity(ENTITY_INFO);
            DynamicObjectCollection dyn = this.View.Model.GetEntityDataObject(entity);
            SubEntryEntity throwEntity = this.View.BusinessInfo.GetEntryEntity(ENTITY_THROW) as SubEntryEntity;
            SubEntryEntity workClothesEntity = this.View.BusinessInfo.GetEntryEntity(ENTITY_WORKCLOTHES) as SubEntryEntity;
            SubEntryEntity containerEntity = this.View.BusinessInfo.GetEntryEntity(ENTITY_CONTAINER) as SubEntryEntity;
            //更新投入-投入数量计算
            Dictionary<long, decimal> dict = new Dictionary<long, decimal>();
            // Process rows are handled in grid order, and dict maps a raw material id to the throw
            // quantity computed for it so far. A row whose main product was consumed by an earlier
            // row is sized by that throw quantity instead of the header plan. Example: row 1
            // throws 213 of material X, so row 2, whose main product is X, uses procQty 213.
            foreach (var q in dyn)
            {
                // Uses the row's main product id as the lookup key. A row whose main product is
                // not yet in dict falls back to the header planned quantity.
                procQty = dict.ContainsKey(Convert.ToInt64((long)q["MainProduct_Id"])) ? dict[Convert.ToInt64((long)q["MainProduct_Id"])] : planQty;
                DynamicObjectCollection throws = throwEntity.DynamicProperty.GetValue(q) as DynamicObjectCollection;
                foreach (var t in throws)
                {
                    var bomChildEntryId = Convert.ToInt32(t["BomChildEntryID"]);
                    // Reloads the BOM child line from the database by the entry id saved on the
                    // throw row. A throw row whose BOM line no longer exists keeps its old
                    // quantity.
                    DynamicObject bomChildDic = GetBomChildEntry(bomChildEntryId);
                    //有多条记录时，只取第一条
                    if (bomChildDic != null)
                    {
                        var pronum = Convert.ToDecimal(bomChildDic["FNUMERATOR"]);
                        var proden = Convert.ToDecimal(bomChildDic["FDENOMINATOR"]);
                        var fixedscrapqty = Convert.ToDecimal(bomChildDic["FFIXSCRAPQTY"]);
                        var scraprate = Convert.ToDecimal(bomChildDic["FSCRAPRATE"]);
                        // Re-reads the main product from dict on each throw line, so a throw
                        // earlier in the same row that consumes the row's own main product changes
                        // the quantity used for the later lines.
                        if (dict.ContainsKey(Convert.ToInt64((long)q["MainProduct_Id"])))
                        {
                            procQty = dict[Convert.ToInt64((long)q["MainProduct_Id"])];
                        }
                        // The throw quantity is numerator divided by denominator, times procQty,
                        // times one plus the scrap rate, plus the fixed scrap quantity, and a zero
                        // denominator gives 0. Example: 2/1 × 100 × (1 + 0.05) + 3 = 213.
                        t["ThrowQty"] = proden == 0 ? 0 : ((pronum / proden) * procQty) * (1 + scraprate) + fixedscrapqty;
                        // A later write for the same raw material overwrites the earlier one, so
                        // dict keeps the last throw quantity computed for each material.
                        dict[Convert.ToInt64((long)t["RawMaterialNumber_Id"])] = Convert.ToDecimal(t["ThrowQty"]);
                    }
                }
                //更新工艺资源单据体
                DynamicObjectCollection workClothess = workClothesEntity.DynamicProperty.GetValue(q) as DynamicObjectCollection;
                foreach (var w in workClothess)
                {
                    var procBomWorkEntryId = Convert.ToInt32(w["ProcBomWorkEntryID"]);
                    DynamicObject workClothesDic = GetWorkClothes(procBomWorkEntryId);
                    //有多条记录时，只取第一条
                    if (workClothesDic != null)
                    {
                        // Reads the resource's apply mode from the craftwork resource line, looked
                        // up by the entry id saved on the sub-row, and skipped when the line is
                        // missing or forbidden. Mode "1" is a fixed quantity, "2" clamps procQty,
                        // "3" is a percentage and "4" is a multiple. Any other mode writes 0.
                        var reqmode = workClothesDic["FRESOURCEAPPLYMODE"].ToString();
                        var workrequireqty = new decimal(0);
                        if (reqmode.Equals("1"))
                        {
                            workrequireqty = Convert.ToDecimal(workClothesDic["FREQUIREQTY"]);
                        }
                        else if (reqmode.Equals("2"))
                        {
                            var highestprocapacity = Convert.ToDecimal(workClothesDic["FHIGHESTPRODUCTIONCAPACITY"]);
                            var lowestprocapacity = Convert.ToDecimal(workClothesDic["FLOWESTPRODUCTIONCAPACITY"]);
                            // Clamps procQty between the lowest and highest capacity. Example with
                            // lowest 10 and highest 50: 60 gives 50, 30 gives 30, and 5 gives 10.
                            // A procQty equal to the lowest capacity also gives the lowest.
                            if (procQty >= highestprocapacity)
                            {
                                workrequireqty = highestprocapacity;
                            }
                            else if (procQty > lowestprocapacity)
                            {
                                workrequireqty = procQty;
                            }
                            else
                            {
                                workrequireqty = lowestprocapacity;
                            }
                        }
                        else if (reqmode.Equals("3"))
                        {
                            // The ratio is a percentage of procQty. Example: 200 × 25 / 100 = 50.
                            var ratio = Convert.ToDecimal(workClothesDic["FREQUIRERATIO"]);
                            workrequireqty = procQty * ratio / 100;
                        }
                        else if (reqmode.Equals("4"))
                        {
                            // Multiplies procQty by the suite quantity. Example: 200 × 3 = 600.
                            var ratio = Convert.ToDecimal(workClothesDic["FSUITEQTY"]);
                            workrequireqty = procQty * ratio;
                        }
                        // Assigns directly on the sub-row data object rather than through
                        // Model.SetValue, so the grids only show the new value after the
                        // UpdateView calls at the end.
                        w["WorkClothesRequireQty"] = workrequireqty;
                    }
                }
                //更新容器单据体
                DynamicObjectCollection containers = containerEntity.DynamicProperty.GetValue(q) as DynamicObjectCollection;
                foreach (var c in containers)
                {
                    var procBomContEntryId = Convert.ToInt32(c["ProcBomContEntryID"]);
                    DynamicObject containerDic = GetContainer(procBomContEntryId);
                    //有多条记录时，只取第一条
                    if (containerDic != null)
                    {
                        // Uses the same four apply modes and the same clamp and ratio rules as the
                        // work-clothes loop, but reads the container resource table and writes
                        // ContainerRequireQty.
                        var reqmode = containerDic["FRESOURCEAPPLYMODE"].ToString();
                        var workrequireqty = new decimal(0);
                        if (reqmode.Equals("1"))
                        {
                            workrequireqty = Convert.ToDecimal(containerDic["FREQUIREQTY"]);
                        }
                        else if (reqmode.Equals("2"))
                        {
                            var highestprocapacity = Convert.ToDecimal(containerDic["FHIGHESTPRODUCTIONCAPACITY"]);
                            var lowestprocapacity = Convert.ToDecimal(containerDic["FLOWESTPRODUCTIONCAPACITY"]);
                            if (procQty >= highestprocapacity)
                            {
                                workrequireqty = highestprocapacity;
                            }
                            else if (procQty > lowestprocapacity)
                            {
                                workrequireqty = procQty;
                            }
                            else
                            {
                                workrequireqty = lowestprocapacity;
                            }
                        }
                        else if (reqmode.Equals("3"))
                        {
                            var ratio = Convert.ToDecimal(containerDic["FREQUIRERATIO"]);
                            workrequireqty = procQty * ratio / 100;
                        }
                        else if (reqmode.Equals("4"))
                        {
                            var ratio = Convert.ToDecimal(containerDic["FSUITEQTY"]);
                            workrequireqty = procQty * ratio;
                        }
                        c["ContainerRequireQty"] = workrequireqty;
                    }
                }
            }
            // Refreshes the three sub-entries whose quantities were written directly on the data
            // objects in the loops above.
            this.View.UpdateView(ENTITY_THROW);
            this.View.UpdateView(ENTITY_WORKCLOTHES);
            this.View.UpdateView(ENTITY_CONTAINER);
        }

        /// <summary>
        /// 获取工艺资源单据体
        /// </summary>
        public DynamicObject GetWorkClothes(int entryId)
        {
            // Returns the first non-forbidden work-clothes resource line with this entry id, or
            // null. UpdQty then leaves the row's required quantity as it was.
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format("SELECT * FROM T_CK_CraftworkSRCDetail WHERE FENTRYID={0} AND FISFORBID=0 ", entryId));
            DynamicObjectCollection dyn = DBUtils.ExecuteDynamicObject(this.Context, sql.ToString());
            if (dyn != null && dyn.Count > 0)
            {
                return dyn[0];
            }
            return null;
        }
        /// <summary>
        /// 获取容器单据体
        /// </summary>
        public DynamicObject GetContainer(int entryId)
        {
            // Returns the first non-forbidden container resource line with this entry id, or null,
            // so the container quantity is left unchanged.
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format("SELECT * FROM T_CK_CraftworkSRCVessel WHERE FENTRYID={0} AND FISFORBID=0 ", entryId));
            DynamicObjectCollection dyn = DBUtils.ExecuteDynamicObject(this.Context, sql.ToString());
            if (dyn != null && dyn.Count > 0)
            {
                return dyn[0];
            }
            return null;
        }
        /// <summary>
        /// 获取来源工艺资源
        /// </summary>
        public DynamicObjectCollection GetWorkClothesRecource(int resourceId)
        {
            // Lists the work-clothes lines of the given resource bill, but only when that bill is
            // audited and not forbidden. FENTRYID is kept so that UpdQty can find the line again
            // later.
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format(@"SELECT CD.FENTRYID,CD.FRESOURCEID RESOURCE,CD.FREQUIREQTY QTY FROM T_CK_CraftworkSRCDetail CD LEFT JOIN T_CK_CraftworkResource CR ON CR.FID=CD.FID 
                            WHERE CD.FID={0} AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' ", resourceId));
            DynamicObjectCollection res = DBUtils.ExecuteDynamicObject(this.Context, sql.ToString());
            return res;
        }

        /// <summary>
        /// 获取来源容器
        /// </summary>
        public DynamicObjectCollection GetContainerRecource(int resourceId)
        {
            // Lists the container lines of the given resource bill under the same audit and forbid
            // conditions. The vessel id is returned as RESOURCE, so UpdResource can treat both
            // lists the same way.
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format(@"SELECT CD.FENTRYID,CD.FVESSELID RESOURCE,CD.FREQUIREQTY QTY FROM T_CK_CraftworkSRCVessel CD LEFT JOIN T_CK_CraftworkResource CR ON CR.FID=CD.FID 
                            WHERE CD.FID={0} AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' ", resourceId));
            DynamicObjectCollection res = DBUtils.ExecuteDynamicObject(this.Context, sql.ToString());
            return res;
        }


        /// <summary>
        /// 获取BOM物料子项
        /// </summary>
        private DynamicObject GetBomChildEntry(int entryId)
        {
            // Returns the BOM child line with this entry id, including its numerator, denominator
            // and scrap columns, or null when the line is gone. It applies no audit or forbid
            // filter.
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format("SELECT * FROM T_ENG_BOMCHILD WHERE FENTRYID={0}", entryId));
            DynamicObjectCollection res = DBUtils.ExecuteDynamicObject(this.Context, sql.ToString());
            if (res != null && res.Count > 0)
            {
                return res[0];
            }
            return null;
        }

        /// <summary>
        /// Sets the header BOM to the newest BOM of the chosen product, or clears it. Each SetValue
        /// fires the fprodbom branch of DataChanged, which recomputes processType.
        /// </summary>
        public void BindProductBom()
        {
            DynamicObject product = this.Model.GetValue("FProdNumber") as DynamicObject;
            if (product == null)
            {
                this.Model.SetValue("FProdBom", null);
                return;
            }
            // GetBomByMaterial orders by approval date but does not filter on audit or forbid
            // status, so an unaudited BOM can be bound here.
            DynamicObjectCollection col = GetBomByMaterial(Convert.ToInt64(product["Id"]));
            if (col == null || col.Count == 0)
            {
                this.Model.SetValue("FProdBom", null);
            }
            // The query returns at most one row, so this loop sets the BOM at most once.
            foreach (DynamicObject c in col)
            {
                this.Model.SetValue("FProdBom", c["FID"]);
            }
        }

        /// <summary>
        /// 绑定工艺路线分录
        /// </summary>
        public void BindProceRouteInfo()
        {
            // All five entries are cleared before the route check, so an emptied route field also
            // leaves the bill with no rows.
            this.View.Model.DeleteEntryData(ENTITY_INFO);
            this.View.Model.DeleteEntryData(ENTITY_THROW);
            this.View.Model.DeleteEntryData(ENTITY_WORKCLOTHES);
            this.View.Model.DeleteEntryData(ENTITY_CONTAINER);
            this.View.Model.DeleteEntryData(ENTITY_OUTPUT);
            if (!EXIST_ROUTE)
            {
                return;
            }
            DynamicObject proceRoute = this.Model.GetValue("FProceRoute") as DynamicObject;
            int proceRouteId = Convert.ToInt32(proceRoute["Id"]);
            int rowIndex = 0;
            // The local names do not follow their keys: entryInfo holds the throw sub-entity,
            // entryThrow holds the work-clothes sub-entity, and entryWorkClothes holds the
            // container sub-entity.
            EntryEntity entryInfo = this.View.BusinessInfo.GetEntryEntity(ENTITY_THROW);
            EntryEntity entryThrow = this.View.BusinessInfo.GetEntryEntity(ENTITY_WORKCLOTHES);
            EntryEntity entryWorkClothes = this.View.BusinessInfo.GetEntryEntity(ENTITY_CONTAINER);
            EntryEntity entryOutput = this.View.BusinessInfo.GetEntryEntity(ENTITY_OUTPUT);
            FormMetadata unit = (FormMetadata)Kingdee.BOS.ServiceHelper.MetaDataServiceHelper.Load(this.Context, "BD_MATERIAL");
            FormMetadata resource = (FormMetadata)Kingdee.BOS.ServiceHelper.MetaDataServiceHelper.Load(this.Context, "BD_UNIT");
            DynamicObject resourceObj = new DynamicObject(resource.BusinessInfo.GetDynamicObjectType());

            // Loads all five route collections up front. Every sub-entry row carries FEntryID, the
            // route line it belongs to, which the loops below use to match rows to process rows.
            DynamicObjectCollection routeInfos = GetProceRouteInfo(proceRouteId);
            DynamicObjectCollection routeThrows = GetProceRouteThrow(proceRouteId);
            DynamicObjectCollection routeWorkClothes = GetProceRouteWorkClothes(proceRouteId);
            DynamicObjectCollection routeContainers = GetProceRouteContainer(proceRouteId);
            DynamicObjectCollection routeOutputs = GetProceRouteOutput(proceRouteId);

            foreach (DynamicObject p in routeInfos)
            {
                // The process rows are written with SetValue while isLoading is true, so the
                // FMainProduct and FProcResoBom values copied from the route do not start their
                // reload handlers.
                this.View.Model.CreateNewEntryRow(ENTITY_INFO);
                this.View.Model.SetValue("FRouteInfoEntryID", p["FEntryID"], rowIndex);
                this.View.Model.SetValue("FProcedureNumber", p["FProcedureNumber"], rowIndex);
                this.View.Model.SetValue("FProcessWorkShop", p["FProcessWorkShop"], rowIndex);
                this.View.Model.SetValue("FProcessOrg", p["FProcessOrgId"], rowIndex);
                this.View.Model.SetValue("FProcedureSeqNum", p["FProcedureSeqNum"], rowIndex);
                this.View.Model.SetValue("FSubProcedureSeqNum", p["FSubProcedureSeqNum"], rowIndex);
                this.View.Model.SetValue("FMainProduct", p["FMainProduct"], rowIndex);
                this.View.Model.SetValue("FSubProductBom", p["FSubProductBom"], rowIndex);
                this.View.Model.SetValue("FProcResoBom", p["FProcResoBom"], rowIndex);
                this.View.Model.SetValue("FWorkGuide", p["FWorkGuide"], rowIndex);
                rowIndex += 1;
            }
            this.View.UpdateView(ENTITY_INFO);
            // Re-reads the process rows after creating them. Each row's RouteInfoEntryID, set
            // above, is the key that links it back to its route line.
            Entity entity = this.View.Model.BillBusinessInfo.GetEntity(ENTITY_INFO);
            DynamicObjectCollection dyn = this.View.Model.GetEntityDataObject(entity);
            foreach (var d in dyn)
            {
                int subIndex = 0;
                // Gets the throw collection belonging to this process row. Creating a sub-row
                // under d at subIndex is what makes throws[subIndex] valid for the assignments
                // that follow.
                DynamicObjectCollection throws = entryInfo.DynamicProperty.GetValue(d) as DynamicObjectCollection;
                foreach (var t in routeThrows)
                {
                    // Scans every route throw line for each process row and keeps only the lines
                    // of the matching route entry. The sub-index restarts at 0 for each process
                    // row and each sub-entry.
                    if (Convert.ToInt32(t["FEntryID"]) == Convert.ToInt32(d["RouteInfoEntryID"]))
                    {
                        this.View.Model.CreateNewEntryRow(d, (SubEntryEntity)entryInfo, subIndex);
                        throws[subIndex]["BomChildEntryID"] = t["FBomChildEntryID"];
                        throws[subIndex]["RawMaterialNumber_Id"] = t["FRawMaterialNumber"];
                        // Sets both the id and a reference object built from the localized number
                        // and name in the query. Because the data object is written directly, the
                        // grid can show the material and unit text without a SetValue round trip.
                        throws[subIndex]["RawMaterialNumber"] = GetDynamicObjectByNumberAndName("BD_MATERIAL", t["MATERIALNUMBER"], t["MATERIALNAME"]);
                        throws[subIndex]["ThrowUnit_Id"] = t["FTHROWUNIT"];
                        throws[subIndex]["ThrowUnit"] = GetDynamicObjectByNumberAndName("BD_UNIT", t["UNITNUMBER"], t["UNITNAME"]);
                        subIndex += 1;
                    }
                }
                subIndex = 0;
                DynamicObjectCollection workClothess = entryThrow.DynamicProperty.GetValue(d) as DynamicObjectCollection;
                foreach (var t in routeWorkClothes)
                {
                    if (Convert.ToInt32(t["FEntryID"]) == Convert.ToInt32(d["RouteInfoEntryID"]))
                    {
                        this.View.Model.CreateNewEntryRow(d, (SubEntryEntity)entryThrow, subIndex);
                        workClothess[subIndex]["ProcBomWorkEntryID"] = t["FProcBomWorkEntryID"];
                        workClothess[subIndex]["WorkClothesNumber_Id"] = t["FWorkClothesNumber"];
                        // Work-clothes resources carry a nested unit object as well, built by
                        // GetDynamicObject from the resource's own unit columns.
                        workClothess[subIndex]["WorkClothesNumber"] = GetDynamicObject("ENG_Resource", t["RESOURCENUMBER"], t["RESOURCENAME"], t["UNITID"], t["UNITNUMBER"], t["UNITNAME"]);
                        subIndex += 1;
                    }
                }
                subIndex = 0;
                DynamicObjectCollection containers = entryWorkClothes.DynamicProperty.GetValue(d) as DynamicObjectCollection;
                foreach (var t in routeContainers)
                {
                    if (Convert.ToInt32(t["FEntryID"]) == Convert.ToInt32(d["RouteInfoEntryID"]))
                    {
                        this.View.Model.CreateNewEntryRow(d, (SubEntryEntity)entryWorkClothes, subIndex);
                        containers[subIndex]["ProcBomContEntryID"] = t["FProcBomContEntryID"];
                        containers[subIndex]["ContainerNumber_Id"] = t["FContainerNumber"];
                        containers[subIndex]["ContainerNumber"] = GetDynamicObject("JALMEREN_Vessel", t["VESSELNUMBER"], t["VESSELNAME"], t["UNITID"], t["UNITNUMBER"], t["UNITNAME"]);
                        subIndex += 1;
                    }
                }
                subIndex = 0;
                // Output lines are copied as stored on the route, including the type and
                // sub-sequence number, rather than derived again from the BOM as
                // UpdSourceAndOutput does.
                DynamicObjectCollection outputs = entryOutput.DynamicProperty.GetValue(d) as DynamicObjectCollection;
                foreach (var t in routeOutputs)
                {
                    if (Convert.ToInt32(t["FEntryID"]) == Convert.ToInt32(d["RouteInfoEntryID"]))
                    {
                        this.View.Model.CreateNewEntryRow(d, (SubEntryEntity)entryOutput, subIndex);
                        outputs[subIndex]["BomNumber_Id"] = t["FBomNumber"];
                        outputs[subIndex]["BomNumber"] = GetDynamicObjectByNumberAndName("BD_MATERIAL", t["MATERIALNUMBER"], t["MATERIALNAME"]);
                        outputs[subIndex]["BomType"] = t["FBomType"];
                        outputs[subIndex]["BomUnit_Id"] = t["FBomUnit"];
                        outputs[subIndex]["BomUnit"] = GetDynamicObjectByNumberAndName("BD_UNIT", t["UNITNUMBER"], t["UNITNAME"]);
                        outputs[subIndex]["SubSeqNo"] = t["FSubSeqNo"];
                        subIndex += 1;
                    }
                }
            }
            // The sub-entries were filled by direct assignment on the data objects, so each grid
            // needs an explicit refresh.
            this.View.UpdateView(ENTITY_THROW);
            this.View.UpdateView(ENTITY_WORKCLOTHES);
            this.View.UpdateView(ENTITY_CONTAINER);
            this.View.UpdateView(ENTITY_OUTPUT);
        }
        /// <summary>
        /// Loads the metadata of the given form and builds an empty data object of its type holding
        /// only Number, Name, the unit id and a unit object. The metadata is loaded again on every
        /// call.
        /// </summary>
        private DynamicObject GetDynamicObject(string id, object number, object name, object unitId, object unitNumber, object unitName)
        {
            FormMetadata resource = (FormMetadata)Kingdee.BOS.ServiceHelper.MetaDataServiceHelper.Load(this.Context, id);
            DynamicObject resourceObj = new DynamicObject(resource.BusinessInfo.GetDynamicObjectType());
            resourceObj["Number"] = number;
            resourceObj["Name"] = name;
            resourceObj["UnitID_Id"] = unitId;
            resourceObj["UnitID"] = GetDynamicObjectByNumberAndName("BD_UNIT", unitNumber, unitName);
            return resourceObj;
        }
        /// <summary>
        /// Builds an empty data object of the given form's type holding only Number and Name, which
        /// is enough for a grid cell to display the reference.
        /// </summary>
        private DynamicObject GetDynamicObjectByNumberAndName(string id, object number, object name)
        {
            FormMetadata resource = (FormMetadata)Kingdee.BOS.ServiceHelper.MetaDataServiceHelper.Load(this.Context, id);
            DynamicObject resourceObj = new DynamicObject(resource.BusinessInfo.GetDynamicObjectType());
            resourceObj["Number"] = number;
            resourceObj["Name"] = name;
            return resourceObj;
        }

        /// <summary>
        /// 按物料查询BOM信息
        /// </summary>
        public DynamicObjectCollection GetBomByMaterial(long materialId)
        {
            StringBuilder sql = new StringBuilder();
            // Picks the newest BOM by approval date with no document or forbid status condition,
            // unlike GetBom and GetBomChild.
            sql.AppendLine(string.Format("SELECT TOP 1 FID FROM T_ENG_BOM WHERE FMATERIALID={0} ORDER BY FAPPROVEDATE DESC", materialId));
            DynamicObjectCollection res = DBUtils.ExecuteDynamicObject(this.Context, sql.ToString());
            return res;
        }

        /// <summary>
        /// 获取工艺路线分录
        /// </summary>
        public DynamicObjectCollection GetProceRouteInfo(int proceRouteId)
        {
            // Returns every process line of the route. The WHERE condition on T.FID drops lines
            // without a matching route, so the left join acts as an inner join.
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(string.Format("SELECT E.* FROM T_CK_ProceRouteInfo E LEFT JOIN T_CK_ProceRoute T ON T.FID=E.FID WHERE T.FID={0}", proceRouteId));
            DynamicObjectCollection res = DBUtils.ExecuteDynamicObject(this.Context, sql.ToString());
            return res;
        }
        /// <summary>
        /// 获取工艺路线投入分录
        /// </summary>
        public DynamicObjectCollection GetProceRouteThrow(int proceRouteId)
        {
            StringBuilder sql = new StringBuilder();
            // Returns the route's throw lines with the process-line entry id and localized
            // material and unit names. The same user locale id is used for both name joins.
            sql.AppendLine(string.Format(@"
SELECT E.FEntryId,C.*,M.FNUMBER MATERIALNUMBER,ML.FNAME MATERIALNAME,U.FNUMBER UNITNUMBER,UL.FNAME UNITNAME
FROM T_CK_ProceRouteThrow C 
LEFT JOIN T_CK_ProceRouteInfo E ON E.FENTRYID=C.FENTRYID 
LEFT JOIN T_CK_ProceRoute T ON T.FID=E.FID 
LEFT JOIN T_BD_MATERIAL M ON M.FMATERIALID=C.FRAWMATERIALNUMBER 
LEFT JOIN T_BD_MATERIAL_L ML ON ML.FMATERIALID=M.FMATERIALID AND ML.FLOCALEID={0} 
LEFT JOIN T_BD_UNIT U ON U.FUNITID=C.FTHROWUNIT 
LEFT JOIN T_BD_UNIT_L UL ON UL.FUNITID =U.FUNITID AND UL.FLOCALEID={0} 
WHERE T.FID={1}", this.Context.UserLocale.LCID, proceRouteId));
            DynamicObjectCollection res = DBUtils.ExecuteDynamicObject(this.Context, sql.ToString());
            return res;
        }
        /// <summary>
        /// 获取工艺路线工艺资源分录
        /// </summary>
        public DynamicObjectCollection GetProceRouteWorkClothes(int proceRouteId)
        {
            StringBuilder sql = new StringBuilder();
            // Returns the route's work-clothes lines with the resource's localized number and name
            // and the unit taken from the resource itself.
            sql.AppendLine(string.Format(@"
SELECT E.FEntryId,C.*,R.FNUMBER RESOURCENUMBER,RL.FNAME RESOURCENAME,U.FUNITID UNITID,U.FNUMBER UNITNUMBER,UL.FNAME UNITNAME 
FROM T_CK_ProceRouteWorkClothes C 
LEFT JOIN T_CK_ProceRouteInfo E ON E.FENTRYID=C.FENTRYID 
LEFT JOIN T_CK_ProceRoute T ON T.FID=E.FID 
LEFT JOIN T_ENG_RESOURCE R ON R.FID=C.FWORKCLOTHESNUMBER
LEFT JOIN T_ENG_RESOURCE_L RL ON RL.FID=R.FID AND RL.FLOCALEID={0} 
LEFT JOIN T_BD_UNIT U ON U.FUNITID=R.FUNITID 
LEFT JOIN T_BD_UNIT_L UL ON UL.FUNITID =U.FUNITID AND UL.FLOCALEID={0} 
WHERE T.FID={1}", this.Context.UserLocale.LCID, proceRouteId));
            DynamicObjectCollection res = DBUtils.ExecuteDynamicObject(this.Context, sql.ToString());
            return res;
        }
        /// <summary>
        /// 获取工艺路线容器分录-投入
        /// </summary>
        public DynamicObjectCollection GetProceRouteContainer(int proceRouteId)
        {
            StringBuilder sql = new StringBuilder();
            // Returns the route's container lines with the vessel's localized number and name and
            // the unit taken from the vessel.
            sql.AppendLine(string.Format(@"
SELECT E.FEntryId,C.*,V.FNUMBER VESSELNUMBER,VL.FNAME VESSELNAME,U.FUNITID UNITID,U.FNUMBER UNITNUMBER,UL.FNAME UNITNAME 
FROM T_CK_ProceRouteContainer C 
LEFT JOIN T_CK_ProceRouteInfo E ON E.FENTRYID=C.FENTRYID 
LEFT JOIN T_CK_ProceRoute T ON T.FID=E.FID 
LEFT JOIN T_CK_VESSEL V ON V.FID=C.FCONTAINERNUMBER
LEFT JOIN T_CK_VESSEL_L VL ON VL.FID=V.FID AND VL.FLOCALEID={0} 
LEFT JOIN T_BD_UNIT U ON U.FUNITID=V.FUNITID 
LEFT JOIN T_BD_UNIT_L UL ON UL.FUNITID =U.FUNITID AND UL.FLOCALEID={0} 
WHERE T.FID={1}", this.Context.UserLocale.LCID, proceRouteId));
            DynamicObjectCollection res = DBUtils.ExecuteDynamicObject(this.Context, sql.ToString());
            return res;
        }
        /// <summary>
        /// 获取工艺路线产出分录
        /// </summary>
        public DynamicObjectCollection GetProceRouteOutput(int proceRouteId)
        {
            StringBuilder sql = new StringBuilder();
            // Returns the route's output lines with localized material and unit names. FBomType
            // and FSubSeqNo come through C.*, and BindProceRouteInfo copies them as they are.
            sql.AppendLine(string.Format(@"
SELECT E.FEntryId,C.*,M.FNUMBER MATERIALNUMBER,ML.FNAME MATERIALNAME,U.FNUMBER UNITNUMBER,UL.FNAME UNITNAME 
FROM T_CK_ProceRouteOutput C 
LEFT JOIN T_CK_ProceRouteInfo E ON E.FENTRYID=C.FENTRYID 
LEFT JOIN T_CK_ProceRoute T ON T.FID=E.FID 
LEFT JOIN T_BD_MATERIAL M ON M.FMATERIALID=C.FBOMNUMBER 
LEFT JOIN T_BD_MATERIAL_L ML ON ML.FMATERIALID=M.FMATERIALID AND ML.FLOCALEID={0} 
LEFT JOIN T_BD_UNIT U ON U.FUNITID=C.FBOMUNIT 
LEFT JOIN T_BD_UNIT_L UL ON UL.FUNITID =U.FUNITID AND UL.FLOCALEID={0} 
WHERE T.FID={1}", this.Context.UserLocale.LCID, proceRouteId));
            DynamicObjectCollection res = DBUtils.ExecuteDynamicObject(this.Context, sql.ToString());
            return res;
        }
    }
}
