/*
 * Keeps a process-route bill's grid of sub-procedure rows (F_Info_Entity) and each row's throw,
 * output, work-clothes and container sub-grids in step with BOM data as header and row fields
 * change. DataChanged sends each field change to an update method. For the header,
 * UpdProceRouteInfo clears the grid, writes a level-0 row for the process product and calls
 * BindChildDetail, which walks BOM child or co-product rows recursively, adds a row for each
 * component that has its own BOM and builds the TreeThrow and TreeOutput trees held in fields;
 * each row's output sub-grid is then filled from the TreeOutput tree. isLoading is true during
 * that rebuild, and UpdMainInfo skips writing output rows while it is set. The query helpers read
 * the BOM tables, keep only rows with FDOCUMENTSTATUS 'C' and FFORBIDSTATUS 'A', and take the
 * newest by FAPPROVEDATE.
 */
namespace IxbeNo.DE.CentralKitchen.Business.PlugIn.ProcWorkShop
{
    using Kingdee.BOS;
    using Kingdee.BOS.App.Data;
    using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
    using Kingdee.BOS.Core.Metadata;
    using Kingdee.BOS.Core.Metadata.EntityElement;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS.ServiceHelper;
    using Kingdee.BOS.Util;
    using IxbeNo.BD.ServiceHelper;
    using IxbeNo.DE.CentralKitchen.ServiceHelper;
    using IxbeNo.DE.ServiceHelper;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Runtime.CompilerServices;
    using System.Text;

    /// <summary>
    /// Bill plugin whose event handler and helpers change the view model directly, so most methods
    /// need an open View with the info grid and its sub-grids defined.
    /// </summary>
    [Description("工序路径单据插件"), HotUpdate]
    public class ProcedureRouteEdit : AbstractCKBillPlugin
    {
        /// <summary>
        /// Entity keys of the info grid and the four sub-grids that hang under each info row.
        /// </summary>
        private const string BOM_ENTITY_INFO = "F_Info_Entity";
        private const string BOM_ENTITY_OUTPUT = "F_Output_SubEntity";
        private const string BOM_ENTITY_THROW = "F_Throw_SubEntity";
        private const string BOM_ENTITY_WORKCLOTHES = "F_WorkClothes_SubEntity";
        private const string BOM_ENTITY_CONTAINER = "F_Container_SubEntity";
        /// <summary>
        /// Root of the throw tree built by UpdProceRouteInfo; a new tree is made on each rebuild
        /// and filled by BindChildDetail.
        /// </summary>
        private TreeThrow treeThrow;
        /// <summary>
        /// Root of the output tree; UpdProceRouteInfo sets this node to the process product itself
        /// and later searches it for each info row's main product.
        /// </summary>
        private TreeOutput treeOutput;
        /// <summary>
        /// True while UpdProceRouteInfo rebuilds the grid; UpdMainInfo checks it and writes only
        /// throw rows while it is set.
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// Sends a change to work by field key: process product or process type rebuilds the whole
        /// grid, procedure number updates the description, resource BOM refills resource sub-grids,
        /// and main product refreshes one row.
        /// </summary>
        public override void DataChanged(DataChangedEventArgs e)
        {
            base.DataChanged(e);
            // Upper-casing lets the key comparisons below ignore the case used in the form
            // metadata.
            string upperInvariant = e.Field.Key.ToUpper();
            if (upperInvariant != null)
            {
                // FPROCESSPRODUCT goes to the else branch; FPROCESSTYPE fails both inner tests and
                // falls through to the rebuild after them; every other key is tested inside.
                if (!(upperInvariant == "FPROCESSPRODUCT"))
                {
                    if (!(upperInvariant == "FPROCESSTYPE"))
                    {
                        if (upperInvariant == "FPROCEDURENUMBER")
                        {
                            this.UpdProceRouteInfoDesc(e.Row);
                            return;
                        }
                        if (upperInvariant == "FPROCRESOBOM")
                        {
                            // The new value is converted to int, so a null new value becomes 0 and
                            // the sub-grids are emptied without new rows.
                            this.UpdResource(Convert.ToInt32(e.NewValue));
                            return;
                        }
                        // Any key not listed above returns without work.
                        if (upperInvariant != "FMAINPRODUCT")
                        {
                            return;
                        }
                        // One row's main product drives four lookups, each keyed by the new
                        // material id: throw/output rows, product data, resource BOM and operation
                        // guide.
                        this.UpdMainInfo(Convert.ToInt64(e.NewValue), e.Row);
                        this.UpdProcBom(Convert.ToInt64(e.NewValue), e.Row);
                        this.UpdOpGuide(Convert.ToInt64(e.NewValue), e.Row);
                        return;
                    }
                }
                else
                {
                    // FProductBom is chosen first because UpdProceRouteInfo reads it and stops
                    // with an empty grid if it is null.
                    this.UpdProductBom(Convert.ToInt64(e.NewValue));
                    // Set around the rebuild so UpdMainInfo skips writing output rows while the
                    // grid is being rebuilt.
                    this.isLoading = true;
                    this.UpdProceRouteInfo();
                    this.isLoading = false;
                    return;
                }
                // A process-type change rebuilds with the current FProductBom left as it is.
                this.isLoading = true;
                this.UpdProceRouteInfo();
                this.isLoading = false;
            }
        }

        /// <summary>
        /// Refreshes one info row from its main product: sub-product BOM and procedure from that
        /// material's newest BOM, processing org from the header, throw rows from GetBomChild, and,
        /// outside a rebuild, output rows from the BOM or co-product tables.
        /// </summary>
        public void UpdMainInfo(long materialId, int row)
        {
            // The default BOM is found from the material object stored on the row, while the throw
            // rows below use the materialId argument.
            DynamicObject mainProduct = (DynamicObject) base.View.Model.GetValue("FMainProduct", row);
            if (mainProduct != null)
            {
                // The newest BOM whose own material is this product gives FID, FWorkproduce, unit
                // and FBomGetRate, all used further down.
                DynamicObject bomDefaultValueByMaterial = this.GetBomDefaultValueByMaterial((long) mainProduct["Id"]);
                if (bomDefaultValueByMaterial != null)
                {
                    base.View.Model.SetValue("FSubProductBom", bomDefaultValueByMaterial["FID"], row);
                    base.View.Model.SetValue("FProcedureNumber", bomDefaultValueByMaterial["FWorkproduce"], row);
                }
                else
                {
                    // With no BOM only the sub-product BOM is cleared; the procedure number keeps
                    // its old value.
                    base.View.Model.SetValue("FSubProductBom", null, row);
                }
                DynamicObject useOrg = null;
                if (this.Model.GetValue("FUseOrgId") != null)
                {
                    useOrg = (DynamicObject) this.Model.GetValue("FUseOrgId");
                }
                if (useOrg != null)
                {
                    base.View.Model.SetValue("FProcessOrgId", useOrg, row);
                }
                // The sub-grids belong to this info row's data object, so rows are created under
                // it rather than under the currently focused row.
                Entity entity = base.View.Model.BillBusinessInfo.GetEntity("F_Info_Entity");
                DynamicObject entityDataObject = base.View.Model.GetEntityDataObject(entity, row);
                EntryEntity entryEntity = base.View.BusinessInfo.GetEntryEntity("F_Throw_SubEntity");
                EntryEntity outputEntity = base.View.BusinessInfo.GetEntryEntity("F_Output_SubEntity");
                DynamicObjectCollection bomChild = this.GetBomChild(materialId);
                (entryEntity.DynamicProperty.GetValue(entityDataObject) as DynamicObjectCollection).Clear();
                (outputEntity.DynamicProperty.GetValue(entityDataObject) as DynamicObjectCollection).Clear();
                string processType = this.Model.GetValue("FProcessType").ToString();
                // Both branches fill the throw sub-grid the same way: one row per BOM child from
                // GetBomChild, in query order.
                if (processType.Equals("0"))
                {
                    int cnt = 0;
                    foreach (DynamicObject childRow in bomChild)
                    {
                        DynamicObjectCollection throwRows = entryEntity.DynamicProperty.GetValue(entityDataObject) as DynamicObjectCollection;
                        // The new row is inserted at index cnt and then filled through the
                        // collection at the same index, so cnt must match the number of rows
                        // written so far.
                        base.View.Model.CreateNewEntryRow(entityDataObject, entryEntity, cnt);
                        throwRows[cnt]["BomChildEntryID"] = Convert.ToInt32(childRow["FENTRYID"]);
                        throwRows[cnt]["RawMaterialNumber_Id"] = Convert.ToInt64(childRow["MATERIALID"]);
                        // The reference field gets a display object carrying only number and name;
                        // the id goes in the separate _Id field on the line before.
                        throwRows[cnt]["RawMaterialNumber"] = this.GetMaterialByNode(childRow["MATERIALNUMBER"].ToString(), childRow["MATERIALNAME"].ToString());
                        throwRows[cnt]["ThrowUnit_Id"] = Convert.ToInt32(childRow["UNITID"]);
                        throwRows[cnt]["ThrowUnit"] = this.GetUnitByNode(childRow["UNITNUMBER"].ToString(), childRow["UNITNAME"].ToString());
                        throwRows[cnt]["UnitQty"] = Convert.ToDecimal(childRow["QTY"]);
                        cnt++;
                    }
                }
                else
                {
                    int cnt = 0;
                    foreach (DynamicObject childRow in bomChild)
                    {
                        DynamicObjectCollection throwRows = entryEntity.DynamicProperty.GetValue(entityDataObject) as DynamicObjectCollection;
                        base.View.Model.CreateNewEntryRow(entityDataObject, entryEntity, cnt);
                        throwRows[cnt]["BomChildEntryID"] = Convert.ToInt32(childRow["FENTRYID"]);
                        throwRows[cnt]["RawMaterialNumber_Id"] = Convert.ToInt64(childRow["MATERIALID"]);
                        throwRows[cnt]["RawMaterialNumber"] = this.GetMaterialByNode(childRow["MATERIALNUMBER"].ToString(), childRow["MATERIALNAME"].ToString());
                        throwRows[cnt]["ThrowUnit_Id"] = Convert.ToInt32(childRow["UNITID"]);
                        throwRows[cnt]["ThrowUnit"] = this.GetUnitByNode(childRow["UNITNUMBER"].ToString(), childRow["UNITNAME"].ToString());
                        throwRows[cnt]["UnitQty"] = Convert.ToDecimal(childRow["QTY"]);
                        cnt++;
                    }
                }
                // Skipped while isLoading is set, because UpdProceRouteInfo writes output rows
                // itself after the rebuild.
                if (!this.isLoading)
                {
                    // The first output row is always the main product with BomType "1"; only unit
                    // and quantity depend on which source is found.
                    if (processType.Equals("0"))
                    {
                        int cnt = 0;
                        DynamicObjectCollection outputRows = outputEntity.DynamicProperty.GetValue(entityDataObject) as DynamicObjectCollection;
                        base.View.Model.CreateNewEntryRow(entityDataObject, outputEntity, cnt);
                        outputRows[cnt]["BomNumber_Id"] = (long) mainProduct["Id"];
                        outputRows[cnt]["BomNumber"] = this.GetMaterialByNode(mainProduct["Number"].ToString(), mainProduct["Name"].ToString());
                        outputRows[cnt]["BomType"] = "1";
                        DynamicObject productBom = (DynamicObject) this.Model.GetValue("FProductBom");
                        // If this row's default BOM is the header's product BOM, the quantity is
                        // FBomGetRate / 100, e.g. 95 gives 0.95, and no co-product rows are added.
                        if ((bomDefaultValueByMaterial != null) && ((productBom != null) && (Convert.ToInt64(bomDefaultValueByMaterial["FID"]) == ((long) productBom["Id"]))))
                        {
                            outputRows[cnt]["BomUnit_Id"] = bomDefaultValueByMaterial["UnitId"];
                            outputRows[cnt]["BomUnit"] = this.GetUnitByNode(bomDefaultValueByMaterial["UnitNumber"].ToString(), bomDefaultValueByMaterial["UnitName"].ToString());
                            outputRows[cnt]["BomQty"] = Convert.ToDecimal(bomDefaultValueByMaterial["FBomGetRate"]) / 100M;
                            cnt++;
                        }
                        else
                        {
                            // Otherwise unit and quantity come from the newest BOM that lists the
                            // product as a child, using that child line's FNUMERATOR.
                            DynamicObject outputMain = this.GetOutputMain((long) mainProduct["Id"]);
                            if (outputMain != null)
                            {
                                outputRows[cnt]["BomUnit_Id"] = outputMain["UNITID"];
                                outputRows[cnt]["BomUnit"] = this.GetUnitByNode(outputMain["UNITNUMBER"].ToString(), outputMain["UNITNAME"].ToString());
                                outputRows[cnt]["BomQty"] = outputMain["QTY"];
                            }
                            // SubSeqNo on every output row copies this row's FSubProcedureSeqNum,
                            // linking outputs to the parent step.
                            int seq = Convert.ToInt32(base.View.Model.GetValue("FSubProcedureSeqNum", row));
                            outputRows[cnt]["SubSeqNo"] = seq;
                            cnt++;
                            // Co-product rows follow the main row starting at index 1; isMain
                            // false makes BindChildOutput read co-products of the BOM that lists
                            // this material as a child.
                            this.BindChildOutput(materialId, entityDataObject, outputRows, outputEntity, cnt, seq, false);
                        }
                    }
                    else
                    {
                        // For other process types the main row's unit and quantity come from the
                        // co-product table (FQTY) instead of the BOM child line.
                        int cnt = 0;
                        DynamicObjectCollection subEntryRowsOutput = outputEntity.DynamicProperty.GetValue(entityDataObject) as DynamicObjectCollection;
                        base.View.Model.CreateNewEntryRow(entityDataObject, outputEntity, cnt);
                        subEntryRowsOutput[cnt]["BomNumber_Id"] = (long) mainProduct["Id"];
                        subEntryRowsOutput[cnt]["BomNumber"] = this.GetMaterialByNode(mainProduct["Number"].ToString(), mainProduct["Name"].ToString());
                        subEntryRowsOutput[cnt]["BomType"] = "1";
                        DynamicObject productBom = (DynamicObject) this.Model.GetValue("FProductBom");
                        DynamicObject outputMainByCopy = this.GetOutputMainByCopy((long) mainProduct["Id"]);
                        if (outputMainByCopy != null)
                        {
                            subEntryRowsOutput[cnt]["BomUnit_Id"] = outputMainByCopy["UNITID"];
                            subEntryRowsOutput[cnt]["BomUnit"] = this.GetUnitByNode(outputMainByCopy["UNITNUMBER"].ToString(), outputMainByCopy["UNITNAME"].ToString());
                            subEntryRowsOutput[cnt]["BomQty"] = outputMainByCopy["QTY"];
                        }
                        int seq = Convert.ToInt32(base.View.Model.GetValue("FSubProcedureSeqNum", row));
                        subEntryRowsOutput[cnt]["SubSeqNo"] = seq;
                        cnt++;
                        this.BindChildOutput(materialId, entityDataObject, subEntryRowsOutput, outputEntity, cnt, seq, false);
                    }
                }
                // Rows were written straight into the data objects, so both grids are refreshed to
                // show them.
                base.View.UpdateView("F_Throw_SubEntity");
                base.View.UpdateView("F_Output_SubEntity");
            }
        }

        /// <summary>
        /// Appends one output row per co-product line, starting at index cnt, then recurses for
        /// each co-product whose material differs from materialId.
        /// </summary>
        public void BindChildOutput(long materialId, DynamicObject dyInfo, DynamicObjectCollection subEntryRowsOutput, EntryEntity subEntityThrowOutput, int cnt, int subSeq, bool isMain = false)
        {
            DynamicObjectCollection bomCopy = null;
            // isMain picks the co-products of the material's own newest BOM; otherwise those of
            // the newest BOM that lists the material as a child.
            if (isMain)
            {
                bomCopy = this.GetBomCopy(materialId);
            }
            else
            {
                bomCopy = this.GetBomCopyByDetail(materialId);
            }
            if ((bomCopy != null) && (bomCopy.Count > 0))
            {
                foreach (DynamicObject copyRow in bomCopy)
                {
                    base.View.Model.CreateNewEntryRow(dyInfo, subEntityThrowOutput, cnt);
                    subEntryRowsOutput[cnt]["BomNumber_Id"] = Convert.ToInt64(copyRow["MATERIALID"]);
                    subEntryRowsOutput[cnt]["BomNumber"] = this.GetMaterialByNode(copyRow["MATERIALNUMBER"].ToString(), copyRow["MATERIALNAME"].ToString());
                    // FCOBYTYPE maps to BomType as 1 to "2", 2 to "3", and any other value to "1".
                    int type = Convert.ToInt32(copyRow["TYPE"]);
                    string bomType = string.Empty;
                    if (type.Equals(1))
                    {
                        bomType = "2";
                    }
                    else if (type.Equals(2))
                    {
                        bomType = "3";
                    }
                    else
                    {
                        bomType = "1";
                    }
                    subEntryRowsOutput[cnt]["BomType"] = bomType;
                    subEntryRowsOutput[cnt]["BomUnit_Id"] = Convert.ToInt32(copyRow["UNITID"]);
                    subEntryRowsOutput[cnt]["BomUnit"] = this.GetUnitByNode(copyRow["UNITNUMBER"].ToString(), copyRow["UNITNAME"].ToString());
                    subEntryRowsOutput[cnt]["BomQty"] = Convert.ToDecimal(copyRow["QTY"]);
                    subEntryRowsOutput[cnt]["SubSeqNo"] = subSeq;
                    // cnt is passed by value, so the caller's counter does not include rows added
                    // by the recursive call below.
                    cnt++;
                    // The self-comparison stops a co-product that names its own material from
                    // recursing into itself.
                    if ((materialId != Convert.ToInt64(copyRow["MATERIALID"])) && (copyRow["MATERIALID"] != null))
                    {
                        this.BindChildOutput(Convert.ToInt64(copyRow["MATERIALID"]), dyInfo, subEntryRowsOutput, subEntityThrowOutput, cnt, subSeq, false);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the child line for this material from the newest qualifying BOM that contains
        /// it, with unit number, unit name in the user's locale, and FNUMERATOR as QTY; null when
        /// no BOM lists it.
        /// </summary>
        public DynamicObject GetOutputMain(long materialId)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(string.Format(@"
select top 1 BC.FMATERIALID MATERIALID,BC.FUNITID UNITID,U.FNUMBER UNITNUMBER,UL.FNAME UNITNAME,BC.FNUMERATOR QTY 
from T_ENG_BOMCHILD BC 
left join T_ENG_BOM B on B.FID=BC.FID 
left join T_BD_UNIT U on U.FUNITID =BC.FUNITID 
left join T_BD_UNIT_L UL on UL.FUNITID =U.FUNITID and UL.FLOCALEID={0}
where BC.FMATERIALID={1} and B.FDOCUMENTSTATUS='C' and B.FFORBIDSTATUS='A' 
order by B.FAPPROVEDATE DESC", base.Context.UserLocale.LCID, materialId));
            // Values are formatted into the SQL text, so no parameters are passed.
            DynamicObjectCollection objects = DBUtils.ExecuteDynamicObject(base.Context, builder.ToString(), null, null, CommandType.Text, new SqlParam[0]);
            if ((objects != null) && (objects.Count > 0))
            {
                return objects[0];
            }
            return null;
        }

        /// <summary>
        /// Same lookup as GetOutputMain, but against the co-product table T_ENG_BOMCOBY, with FQTY
        /// as QTY.
        /// </summary>
        public DynamicObject GetOutputMainByCopy(long materialId)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(string.Format(@"
select top 1 BC.FMATERIALID MATERIALID,BC.FUNITID UNITID,U.FNUMBER UNITNUMBER,UL.FNAME UNITNAME,BC.FQTY QTY 
from T_ENG_BOMCOBY BC 
left join T_ENG_BOM B on B.FID=BC.FID 
left join T_BD_UNIT U on U.FUNITID =BC.FUNITID 
left join T_BD_UNIT_L UL on UL.FUNITID =U.FUNITID and UL.FLOCALEID={0}
where BC.FMATERIALID={1} and B.FDOCUMENTSTATUS='C' and B.FFORBIDSTATUS='A' 
order by B.FAPPROVEDATE DESC", base.Context.UserLocale.LCID, materialId));
            DynamicObjectCollection objects = DBUtils.ExecuteDynamicObject(base.Context, builder.ToString(), null, null, CommandType.Text, new SqlParam[0]);
            if ((objects != null) && (objects.Count > 0))
            {
                return objects[0];
            }
            return null;
        }

        /// <summary>
        /// Newest qualifying BOM whose own material is materialId, with its procedure, unit and
        /// FBomGetRate; null when none.
        /// </summary>
        private DynamicObject GetBomDefaultValueByMaterial(long materialId)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(string.Format(@"
SELECT TOP 1 EB.FID,EB.FWorkproduce,EB.FUNITID UnitId,U.FNumber UnitNumber,UL.FName UnitName,EB.FBomGetRate 
FROM T_ENG_BOM EB 
left join T_BD_UNIT U on U.FUNITID =EB.FUNITID 
left join T_BD_UNIT_L UL on UL.FUNITID =U.FUNITID and UL.FLOCALEID={0} 
WHERE EB.FMATERIALID={1} AND EB.FDOCUMENTSTATUS='C' AND EB.FFORBIDSTATUS='A' ORDER BY EB.FApproveDate DESC ", base.Context.UserLocale.LCID, materialId));
            DynamicObjectCollection objects = DBUtils.ExecuteDynamicObject(base.Context, builder.ToString(), null, null, CommandType.Text, new SqlParam[0]);
            if (objects.Count > 0)
            {
                return objects[0];
            }
            return null;
        }

        /// <summary>
        /// Sets the row's FProcResoBom to the newest qualifying resource bill for the material;
        /// when none exists the field keeps its old value.
        /// </summary>
        private void UpdProcBom(long materialId, int row)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(string.Format("SELECT TOP 1 * FROM T_CK_CraftworkResource WHERE FMATERIALID={0} AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' ORDER BY FApproveDate DESC ", materialId));
            DynamicObjectCollection objects = DBUtils.ExecuteDynamicObject(base.Context, builder.ToString(), null, null, CommandType.Text, new SqlParam[0]);
            if (objects.Count > 0)
            {
                DynamicObject resource = objects[0];
                this.Model.SetValue("FProcResoBom", resource["FID"], row);
            }
        }

        /// <summary>
        /// Sets the row's FWorkGuide to the newest qualifying instruction bill for the material;
        /// when none exists the field keeps its old value.
        /// </summary>
        private void UpdOpGuide(long materialId, int row)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(string.Format("SELECT TOP 1 * FROM T_CK_ENGInstruction WHERE FMATERIALID={0} AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' ORDER BY FApproveDate DESC ", materialId));
            DynamicObjectCollection objects = DBUtils.ExecuteDynamicObject(base.Context, builder.ToString(), null, null, CommandType.Text, new SqlParam[0]);
            if (objects.Count > 0)
            {
                DynamicObject guide = objects[0];
                this.Model.SetValue("FWorkGuide", guide["FID"], row);
            }
        }

        /// <summary>
        /// Replaces the work-clothes and container sub-grids with the detail lines of the given
        /// resource bill.
        /// </summary>
        public void UpdResource(int recourseId)
        {
            // Both grids are emptied first, so the row counters below match the index of each
            // appended row.
            base.View.Model.DeleteEntryData("F_WorkClothes_SubEntity");
            base.View.Model.DeleteEntryData("F_Container_SubEntity");
            DynamicObjectCollection workClothesRecource = this.GetWorkClothesRecource(recourseId);
            DynamicObjectCollection containerRecource = this.GetContainerRecource(recourseId);
            int row = 0;
            foreach (DynamicObject clothes in workClothesRecource)
            {
                base.View.Model.CreateNewEntryRow("F_WorkClothes_SubEntity");
                // Each row keeps the source detail's FENTRYID, so a grid line can be traced back
                // to the resource bill line it came from.
                base.View.Model.SetValue("FProcBomWorkEntryID", clothes["FENTRYID"], row);
                base.View.Model.SetValue("FWorkClothesNumber", clothes["RESOURCE"], row);
                base.View.Model.SetValue("FWorkClothesRequireQty", clothes["QTY"], row);
                row++;
            }
            // The counter restarts because the container grid is numbered on its own.
            row = 0;
            foreach (DynamicObject container in containerRecource)
            {
                base.View.Model.CreateNewEntryRow("F_Container_SubEntity");
                base.View.Model.SetValue("FProcBomContEntryID", container["FENTRYID"], row);
                base.View.Model.SetValue("FContainerNumber", container["RESOURCE"], row);
                base.View.Model.SetValue("FContainerRequireQty", container["QTY"], row);
                row++;
            }
            base.View.UpdateView("F_WorkClothes_SubEntity");
            base.View.UpdateView("F_Container_SubEntity");
        }

        /// <summary>
        /// Copies the selected procedure's name into the row's description; clearing the procedure
        /// leaves the old description.
        /// </summary>
        public void UpdProceRouteInfoDesc(int row)
        {
            DynamicObject procedure = (DynamicObject) this.Model.GetValue("FProcedureNumber", row);
            if (procedure != null)
            {
                string name = procedure["Name"].ToString();
                this.Model.SetValue("FProcedureDesc", name, row);
            }
        }

        /// <summary>
        /// GetBom returns at most one row, so this sets FProductBom to the newest approved BOM or
        /// clears it when there is none.
        /// </summary>
        public void UpdProductBom(long processProduct)
        {
            DynamicObjectCollection bom = this.GetBom(processProduct);
            if (bom.Count == 0)
            {
                // SetValue without a row index writes the header field; null clears it when the
                // product has no qualifying BOM.
                this.Model.SetValue("FProductBom", null);
            }
            foreach (DynamicObject bomRow in bom)
            {
                this.Model.SetValue("FProductBom", bomRow["FID"]);
            }
        }

        /// <summary>
        /// Rebuilds the info grid from the header: row 0 for the process product, then one row per
        /// component with its own BOM, then each row's output sub-grid.
        /// </summary>
        public void UpdProceRouteInfo()
        {
            // The grid is cleared before any early exit, so a missing process type, product or
            // product BOM leaves it empty.
            base.View.Model.DeleteEntryData("F_Info_Entity");
            string processType = this.Model.GetValue("FProcessType").ToString();
            if (processType.Equals(""))
            {
                base.View.UpdateView("F_Info_Entity");
            }
            else
            {
                DynamicObject processProduct = (DynamicObject) this.Model.GetValue("FProcessProduct");
                if (processProduct == null)
                {
                    base.View.UpdateView("F_Info_Entity");
                }
                else
                {
                    DynamicObject productBom = (DynamicObject) this.Model.GetValue("FProductBom");
                    if (productBom == null)
                    {
                        base.View.UpdateView("F_Info_Entity");
                    }
                    else
                    {
                        DynamicObject dyUseOrg = null;
                        if (this.Model.GetValue("FUseOrgId") != null)
                        {
                            dyUseOrg = (DynamicObject) this.Model.GetValue("FUseOrgId");
                        }
                        // Shared row counter passed by reference through BindMainDetail and
                        // BindChildDetail; each new info row is written at this index.
                        int cnt = 0;
                        this.treeThrow = new TreeThrow();
                        this.treeThrow.materialId = Convert.ToInt64(processProduct["Id"]);
                        this.treeOutput = new TreeOutput();
                        this.treeOutput.materialId = Convert.ToInt64(processProduct["Id"]);
                        int level = 0;
                        // Writes row 0 and leaves cnt at 1, so the children's procedure sequence
                        // numbers start at 20.
                        this.BindMainDetail(dyUseOrg, ref cnt);
                        // A zero parent id marks the root; CreateOutput writes the root's own row
                        // but does not expand its children.
                        this.treeOutput.parentMaterialId = 0L;
                        this.treeOutput.materialId = Convert.ToInt64(processProduct["Id"]);
                        this.treeOutput.materialNumber = processProduct["Number"].ToString();
                        this.treeOutput.materialName = processProduct["Name"].ToString();
                        this.treeOutput.bomType = "1";
                        DynamicObject baseUnit = (DynamicObject) productBom["BaseUnitId"];
                        if (baseUnit != null)
                        {
                            this.treeOutput.unitId = Convert.ToInt32(baseUnit["Id"]);
                            this.treeOutput.unitNumber = baseUnit["Number"].ToString();
                            this.treeOutput.unitName = baseUnit["Name"].ToString();
                        }
                        // The root quantity is the product BOM's BOMGETRATE / 100, e.g. 80 gives
                        // 0.8.
                        this.treeOutput.unitQty = Convert.ToDecimal(productBom["BOMGETRATE"]) / 100M;
                        // Level 0 is passed in and raised to 1 inside, so the product's direct
                        // components are written with FLevel 1.
                        this.BindChildDetail(this.treeThrow, this.treeOutput, dyUseOrg, processType, Convert.ToInt64(processProduct["Id"]), ref cnt, level);
                        base.View.UpdateView("F_Info_Entity");
                        // Old output rows are removed so the loop below can refill them from index
                        // 0.
                        base.View.Model.DeleteEntryData("F_Output_SubEntity");
                        Entity entity = base.View.Model.BillBusinessInfo.GetEntity("F_Info_Entity");
                        EntryEntity entryEntity = base.View.BusinessInfo.GetEntryEntity("F_Throw_SubEntity");
                        EntryEntity outputEntity = base.View.BusinessInfo.GetEntryEntity("F_Output_SubEntity");
                        // Every info row now in memory is visited, including rows just written by
                        // BindChildDetail.
                        DynamicObjectCollection infoCollectionInMemory = base.View.Model.GetEntityDataObject(entity);
                        foreach (DynamicObject info in infoCollectionInMemory)
                        {
                            long materialId = Convert.ToInt64(info["MainProduct_Id"]);
                            DynamicObject mainProduct = (DynamicObject) info["MainProduct"];
                            int seq = Convert.ToInt32(info["SubProcedureSeqNum"]);
                            DynamicObjectCollection throwRows = entryEntity.DynamicProperty.GetValue(info) as DynamicObjectCollection;
                            DynamicObjectCollection outputRows = outputEntity.DynamicProperty.GetValue(info) as DynamicObjectCollection;
                            // The search always starts at the root, so the whole output tree is
                            // searched for each row.
                            List<TreeOutput> list = new List<TreeOutput> {this.treeOutput};
                            if (list != null)
                            {
                                // Row index restarts at 0 for each info row because each row has
                                // its own output sub-grid.
                                int row = 0;
                                this.CompMaterialByOutput(list, materialId, outputEntity, info, outputRows, seq, ref row);
                            }
                        }
                        base.View.UpdateView("F_Output_SubEntity");
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search of the output tree; every node whose material equals materialId
        /// writes rows through CreateOutput, and the search keeps going below a match, so a
        /// material found at several places writes rows for each place.
        /// </summary>
        public void CompMaterialByOutput(List<TreeOutput> list, long materialId, EntryEntity subEntityThrow, DynamicObject dyInfo, DynamicObjectCollection subEntryRows, int subSeq, ref int row)
        {
            foreach (TreeOutput output in list)
            {
                if (output.materialId == materialId)
                {
                    this.CreateOutput(output, subEntityThrow, dyInfo, subEntryRows, subSeq, ref row);
                }
                if (output.child != null)
                {
                    this.CompMaterialByOutput(output.child, materialId, subEntityThrow, dyInfo, subEntryRows, subSeq, ref row);
                }
            }
        }

        /// <summary>
        /// Writes the node's own row when its BomType is "1", then, for any node but the root,
        /// writes its children with their descendants right after each one.
        /// </summary>
        public void CreateOutput(TreeOutput tree, EntryEntity subEntityThrow, DynamicObject dyInfo, DynamicObjectCollection subEntryRows, int subSeq, ref int row)
        {
            if (tree != null)
            {
                if (tree.bomType.Equals("1"))
                {
                    base.View.Model.CreateNewEntryRow(dyInfo, subEntityThrow, row);
                    subEntryRows[row]["BomNumber_Id"] = tree.materialId;
                    subEntryRows[row]["BomNumber"] = this.GetMaterialByNode(tree);
                    subEntryRows[row]["BomType"] = tree.bomType;
                    subEntryRows[row]["BomUnit_Id"] = tree.unitId;
                    subEntryRows[row]["BomUnit"] = this.GetUnitByNode(tree);
                    subEntryRows[row]["BomQty"] = tree.unitQty;
                    subEntryRows[row]["SubSeqNo"] = subSeq;
                    row++;
                }
                if (tree.parentMaterialId != 0L)
                {
                    if (tree.child != null)
                    {
                        foreach (TreeOutput output in tree.child)
                        {
                            // The two cases exclude each other: a child that has children and
                            // BomType "1" is written by the recursive call; any other child is
                            // written here, and if it has children (so its type is not "1") the
                            // recursive call adds only their rows.
                            if ((output.child != null) && output.bomType.Equals("1"))
                            {
                                this.CreateOutput(output, subEntityThrow, dyInfo, subEntryRows, subSeq, ref row);
                                continue;
                            }
                            base.View.Model.CreateNewEntryRow(dyInfo, subEntityThrow, row);
                            subEntryRows[row]["BomNumber_Id"] = output.materialId;
                            subEntryRows[row]["BomNumber"] = this.GetMaterialByNode(output);
                            subEntryRows[row]["BomType"] = output.bomType;
                            subEntryRows[row]["BomUnit_Id"] = output.unitId;
                            subEntryRows[row]["BomUnit"] = this.GetUnitByNode(output);
                            subEntryRows[row]["BomQty"] = output.unitQty;
                            subEntryRows[row]["SubSeqNo"] = subSeq;
                            row++;
                            if (output.child != null)
                            {
                                this.CreateOutput(output, subEntityThrow, dyInfo, subEntryRows, subSeq, ref row);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search of the throw tree; each node with a matching material writes its
        /// descendants through CreateThrow, and the search keeps going below a match.
        /// </summary>
        public void CompMaterial(List<TreeThrow> list, long materialId, EntryEntity subEntityThrow, DynamicObject dyInfo, DynamicObjectCollection subEntryRows, ref int row)
        {
            foreach (TreeThrow node in list)
            {
                if (node.materialId == materialId)
                {
                    this.CreateThrow(node, subEntityThrow, dyInfo, subEntryRows, ref row);
                }
                if (node.child != null)
                {
                    this.CompMaterial(node.child, materialId, subEntityThrow, dyInfo, subEntryRows, ref row);
                }
            }
        }

        /// <summary>
        /// Writes only the node's descendants, never the node itself, each child followed right
        /// away by its own subtree, with row advanced by reference.
        /// </summary>
        public void CreateThrow(TreeThrow tree, EntryEntity subEntityThrow, DynamicObject dyInfo, DynamicObjectCollection subEntryRows, ref int row)
        {
            if (tree.child != null)
            {
                foreach (TreeThrow child in tree.child)
                {
                    base.View.Model.CreateNewEntryRow(dyInfo, subEntityThrow, row);
                    subEntryRows[row]["BomChildEntryID"] = child.bomChildEntryID;
                    subEntryRows[row]["RawMaterialNumber_Id"] = child.materialId;
                    subEntryRows[row]["RawMaterialNumber"] = this.GetMaterialByNode(child);
                    subEntryRows[row]["ThrowUnit_Id"] = child.unitId;
                    subEntryRows[row]["ThrowUnit"] = this.GetUnitByNode(child);
                    subEntryRows[row]["UnitQty"] = child.unitQty;
                    row++;
                    if (child.child != null)
                    {
                        this.CreateThrow(child, subEntityThrow, dyInfo, subEntryRows, ref row);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the metadata of the form with the given id and returns a new object of its type
        /// carrying only Number and Name; the metadata is loaded again on each call.
        /// </summary>
        private DynamicObject GetDynamicObjectByNumberAndName(string id, object number, object name)
        {
            FormMetadata metadata = MetaDataServiceHelper.Load(base.Context, id, true) as FormMetadata;
            DynamicObject result = new DynamicObject(metadata.BusinessInfo.GetDynamicObjectType());
            result["Number"] = number;
            result["Name"] = name;
            return result;
        }

        /// <summary>
        /// Builds the unit display object from the number and name copied into a tree node.
        /// </summary>
        private DynamicObject GetUnitByNode(ITreeRoute node)
        {
            return this.GetUnitByNode(node.unitNumber, node.unitName);
        }

        /// <summary>
        /// The unit display object has no id set; callers write the id into the matching _Id field.
        /// </summary>
        private DynamicObject GetUnitByNode(string number, string name)
        {
            FormMetadata metadata = MetaDataServiceHelper.Load(base.Context, "BD_UNIT", true) as FormMetadata;
            DynamicObject result = new DynamicObject(metadata.BusinessInfo.GetDynamicObjectType());
            result["Number"] = number;
            result["Name"] = name;
            return result;
        }

        private DynamicObject GetMaterialByNode(ITreeRoute node)
        {
            return this.GetMaterialByNode(node.materialNumber, node.materialName);
        }

        /// <summary>
        /// Same construction as the unit helper, against the material form, giving an object with
        /// only number and name.
        /// </summary>
        private DynamicObject GetMaterialByNode(string number, string name)
        {
            FormMetadata metadata = MetaDataServiceHelper.Load(base.Context, "BD_MATERIAL", true) as FormMetadata;
            DynamicObject result = new DynamicObject(metadata.BusinessInfo.GetDynamicObjectType());
            result["Number"] = number;
            result["Name"] = name;
            return result;
        }

        /// <summary>
        /// Adds each BOM child of materialId under the given node and recurses into it; recursion
        /// stops at materials whose GetBomChild query returns no rows.
        /// </summary>
        public void BindChild(TreeThrow treeThrowParent, long materialId)
        {
            DynamicObjectCollection bomChild = this.GetBomChild(materialId);
            foreach (DynamicObject childRow in bomChild)
            {
                TreeThrow node = new TreeThrow();
                node.parentMaterialId = materialId;
                node.bomChildEntryID = Convert.ToInt32(childRow["FENTRYID"]);
                node.materialId = Convert.ToInt64(childRow["MATERIALID"]);
                node.materialNumber = childRow["MATERIALNUMBER"].ToString();
                node.materialName = childRow["MATERIALNAME"].ToString();
                node.unitId = Convert.ToInt32(childRow["UNITID"]);
                node.unitNumber = childRow["UNITNUMBER"].ToString();
                node.unitName = childRow["UNITNAME"].ToString();
                node.unitQty = Convert.ToDecimal(childRow["QTY"]);
                treeThrowParent.AddChildNode(node);
                if (childRow["MATERIALID"] != null)
                {
                    this.BindChild(node, Convert.ToInt64(childRow["MATERIALID"]));
                }
            }
        }

        /// <summary>
        /// Adds one node per co-product line under the given parent, mapping FCOBYTYPE 1 to "2", 2
        /// to "3" and others to "1", storing nextSeq on each, and recursing for co-products whose
        /// material differs from materialId.
        /// </summary>
        public void BindCopy(TreeOutput treeOutputParent, long materialId, int nextSeq, bool isMain = false)
        {
            DynamicObjectCollection bomCopy = null;
            if (isMain)
            {
                bomCopy = this.GetBomCopy(materialId);
            }
            else
            {
                // Non-main lookups read co-products of the BOM that lists the material as a child,
                // not of the material's own BOM.
                bomCopy = this.GetBomCopyByDetail(materialId);
            }
            foreach (DynamicObject copyRow in bomCopy)
            {
                TreeOutput node = new TreeOutput();
                string bomType = string.Empty;
                int type = Convert.ToInt32(copyRow["TYPE"]);
                if (type.Equals(1))
                {
                    bomType = "2";
                }
                else if (type.Equals(2))
                {
                    bomType = "3";
                }
                else
                {
                    bomType = "1";
                }
                node.parentMaterialId = materialId;
                node.materialId = Convert.ToInt64(copyRow["MATERIALID"]);
                node.materialNumber = copyRow["MATERIALNUMBER"].ToString();
                node.materialName = copyRow["MATERIALNAME"].ToString();
                node.bomType = bomType;
                node.unitId = Convert.ToInt32(copyRow["UNITID"]);
                node.unitNumber = copyRow["UNITNUMBER"].ToString();
                node.unitName = copyRow["UNITNAME"].ToString();
                node.unitQty = Convert.ToDecimal(copyRow["QTY"]);
                node.nextSeq = nextSeq;
                treeOutputParent.AddChildNode(node);
                if ((Convert.ToInt64(copyRow["MATERIALID"]) != materialId) && (copyRow["MATERIALID"] != null))
                {
                    this.BindCopy(node, Convert.ToInt64(copyRow["MATERIALID"]), nextSeq, false);
                }
            }
        }

        /// <summary>
        /// Appends the process-product row at index cnt with the product BOM's procedure and id,
        /// level 0, then advances cnt; it expects both header fields to be set, which
        /// UpdProceRouteInfo checks first.
        /// </summary>
        public void BindMainDetail(DynamicObject dyUseOrg, ref int cnt)
        {
            DynamicObject processProduct = (DynamicObject) base.View.Model.GetValue("FProcessProduct");
            DynamicObject productBom = (DynamicObject) base.View.Model.GetValue("FProductBom");
            base.View.Model.CreateNewEntryRow("F_Info_Entity");
            base.View.Model.SetValue("FProcedureNumber", productBom["Workproduce_Id"], cnt);
            base.View.Model.SetValue("FMainProduct", processProduct["Id"], cnt);
            base.View.Model.SetValue("FSubProductBom", productBom["Id"], cnt);
            if (dyUseOrg != null)
            {
                base.View.Model.SetValue("FProcessOrgId", dyUseOrg, cnt);
            }
            base.View.Model.SetValue("FLevel", 0, cnt);
            cnt++;
        }

        /// <summary>
        /// Walks up from nowRow to the nearest earlier row one level shallower and returns its
        /// FProcedureSeqNum; rows at the same or a deeper level are skipped, and a row two or more
        /// levels shallower, or a negative index, gives 0.
        /// </summary>
        public int FindSeqPreRow(int nowLevel, int nowRow)
        {
            if (nowRow < 0)
            {
                return 0;
            }
            int preRow = nowRow - 1;
            int preLevel = Convert.ToInt32(base.View.Model.GetValue("FLevel", preRow));
            // Example: levels 0,1,2 with row 1's FProcedureSeqNum 20; for row 2 at level 2 the
            // earlier row has level 1, and 1 + 1 = 2, so 20 is returned.
            if ((preLevel + 1) == nowLevel)
            {
                return Convert.ToInt32(base.View.Model.GetValue("FProcedureSeqNum", preRow));
            }
            if (preLevel == nowLevel)
            {
                return this.FindSeqPreRow(nowLevel, preRow);
            }
            // A deeper earlier row belongs to a sibling's subtree, so the walk keeps going up past
            // it.
            if (preLevel > nowLevel)
            {
                return this.FindSeqPreRow(nowLevel, preRow);
            }
            return 0;
        }

        /// <summary>
        /// Recursive walk of one BOM level that appends info rows for components with their own BOM
        /// and builds the throw and output trees; level is raised on entry and cnt is shared by
        /// reference with the caller.
        /// </summary>
        public void BindChildDetail(TreeThrow treeParent, TreeOutput treeOutputParent, DynamicObject dyUseOrg, string processType, long materialId, ref int cnt, int level)
        {
            // Process types other than "0" and "1" add neither rows nor tree nodes.
            if (processType.Equals("0") || processType.Equals("1"))
            {
                level++;
                if (processType.Equals("0"))
                {
                    bool hasSubProcedure = false;
                    int subSeq = 0;
                    DynamicObjectCollection childRows = this.GetBomChild(materialId);
                    foreach (DynamicObject childRow in childRows)
                    {
                        // A BOM child that names the parent material itself is skipped, so the
                        // walk does not recurse into it.
                        if (Convert.ToInt64(childRow["MATERIALID"]) != materialId)
                        {
                            bool hasBom = this.HasBom(Convert.ToInt64(childRow["MATERIALID"]));
                            // The sequence number comes from the shared counter: at cnt 1 the new
                            // row gets 20, at cnt 2 it gets 30.
                            int seq = (cnt + 1) * 10;
                            if (hasBom)
                            {
                                hasSubProcedure = true;
                                base.View.Model.CreateNewEntryRow("F_Info_Entity");
                                base.View.Model.SetValue("FProcedureNumber", childRow["PRODUCE"], cnt);
                                base.View.Model.SetValue("FMainProduct", childRow["MATERIALID"], cnt);
                                base.View.Model.SetValue("FSubProductBom", childRow["BOMID"], cnt);
                                if (dyUseOrg != null)
                                {
                                    base.View.Model.SetValue("FProcessOrgId", dyUseOrg, cnt);
                                }
                                base.View.Model.SetValue("FLevel", level, cnt);
                                base.View.Model.SetValue("FProcedureSeqNum", seq, cnt);
                                // FLevel and FProcedureSeqNum of this row are set first, because
                                // FindSeqPreRow reads rows above it by level to find the parent
                                // step's sequence number.
                                subSeq = this.FindSeqPreRow(level, cnt);
                                base.View.Model.SetValue("FSubProcedureSeqNum", subSeq, cnt);
                                cnt++;
                            }
                            TreeThrow throwNode = new TreeThrow();
                            throwNode.parentMaterialId = materialId;
                            throwNode.bomChildEntryID = Convert.ToInt32(childRow["FENTRYID"]);
                            throwNode.materialId = Convert.ToInt64(childRow["MATERIALID"]);
                            throwNode.materialNumber = childRow["MATERIALNUMBER"].ToString();
                            throwNode.materialName = childRow["MATERIALNAME"].ToString();
                            throwNode.unitId = Convert.ToInt32(childRow["UNITID"]);
                            throwNode.unitNumber = childRow["UNITNUMBER"].ToString();
                            throwNode.unitName = childRow["UNITNAME"].ToString();
                            throwNode.unitQty = Convert.ToDecimal(childRow["QTY"]);
                            // Every child gets a throw node, whether or not it has its own BOM.
                            treeParent.AddChildNode(throwNode);
                            TreeOutput output = new TreeOutput();
                            output.parentMaterialId = materialId;
                            output.materialId = Convert.ToInt64(childRow["MATERIALID"]);
                            output.materialNumber = childRow["MATERIALNUMBER"].ToString();
                            output.materialName = childRow["MATERIALNAME"].ToString();
                            output.bomType = "1";
                            output.unitId = Convert.ToInt32(childRow["UNITID"]);
                            output.unitNumber = childRow["UNITNUMBER"].ToString();
                            output.unitName = childRow["UNITNAME"].ToString();
                            output.unitQty = Convert.ToDecimal(childRow["QTY"]);
                            // In this branch output nodes are added under the tree passed in, not
                            // under each other, because the recursion below passes
                            // treeOutputParent on unchanged.
                            treeOutputParent.AddChildNode(output);
                            // subSeq is the value from the latest child with its own BOM in this
                            // loop, or 0 if none has had one yet.
                            this.BindCopy(output, Convert.ToInt64(childRow["MATERIALID"]), subSeq, false);
                            if (childRow["MATERIALID"] != null)
                            {
                                // Recursion goes down through the throw node, so every throw node
                                // sits under its BOM parent.
                                this.BindChildDetail(throwNode, treeOutputParent, dyUseOrg, processType, Convert.ToInt64(childRow["MATERIALID"]), ref cnt, level);
                            }
                        }
                    }
                }
                else
                {
                    bool hasSubProcedure = false;
                    DynamicObjectCollection copyRows = null;
                    // At the first level co-products come from the material's own BOM; deeper
                    // levels read co-products of the BOM that lists the material as a child.
                    if (level <= 1)
                    {
                        copyRows = this.GetBomCopy(materialId);
                    }
                    else
                    {
                        copyRows = this.GetBomCopyByDetail(materialId);
                    }
                    DynamicObjectCollection bomChild = this.GetBomChild(materialId);
                    foreach (DynamicObject copyRow in copyRows)
                    {
                        if (Convert.ToInt64(copyRow["MATERIALID"]) != materialId)
                        {
                            bool hasBom = this.HasBom(Convert.ToInt64(copyRow["MATERIALID"]));
                            int seq = (cnt + 1) * 10;
                            // Here the sub-procedure sequence is just seq + 10, e.g. cnt 2 gives
                            // seq 30 and FSubProcedureSeqNum 40, and FindSeqPreRow is not used.
                            int subSeq = seq + 10;
                            int type = Convert.ToInt32(copyRow["TYPE"]);
                            if (hasBom)
                            {
                                hasSubProcedure = true;
                                base.View.Model.CreateNewEntryRow("F_Info_Entity");
                                base.View.Model.SetValue("FProcedureNumber", copyRow["PRODUCE"], cnt);
                                base.View.Model.SetValue("FMainProduct", copyRow["MATERIALID"], cnt);
                                base.View.Model.SetValue("FSubProductBom", copyRow["BOMID"], cnt);
                                if (dyUseOrg != null)
                                {
                                    base.View.Model.SetValue("FProcessOrgId", dyUseOrg, cnt);
                                }
                                base.View.Model.SetValue("FProcedureSeqNum", seq, cnt);
                                if (copyRow["MATERIALID"] != null)
                                {
                                    base.View.Model.SetValue("FSubProcedureSeqNum", subSeq, cnt);
                                }
                                cnt++;
                                // A co-product with its own BOM gets its own row and is treated as
                                // a main output, so its node below gets BomType "1".
                                type = 0;
                            }
                            TreeThrow throwNode = new TreeThrow();
                            // Only at the first level does each co-product get a new throw node;
                            // deeper levels add the BOM children to the parent's throw node.
                            if (level == 1)
                            {
                                throwNode.parentMaterialId = materialId;
                                throwNode.bomChildEntryID = Convert.ToInt32(copyRow["FENTRYID"]);
                                throwNode.materialId = Convert.ToInt64(copyRow["MATERIALID"]);
                                throwNode.materialNumber = copyRow["MATERIALNUMBER"].ToString();
                                throwNode.materialName = copyRow["MATERIALNAME"].ToString();
                                throwNode.unitId = Convert.ToInt32(copyRow["UNITID"]);
                                throwNode.unitNumber = copyRow["UNITNUMBER"].ToString();
                                throwNode.unitName = copyRow["UNITNAME"].ToString();
                                throwNode.unitQty = Convert.ToDecimal(copyRow["QTY"]);
                                treeParent.AddChildNode(throwNode);
                            }
                            else
                            {
                                throwNode = treeParent;
                            }
                            foreach (DynamicObject childRow in bomChild)
                            {
                                TreeThrow node = new TreeThrow();
                                node.parentMaterialId = materialId;
                                node.bomChildEntryID = Convert.ToInt32(childRow["FENTRYID"]);
                                node.materialId = Convert.ToInt64(childRow["MATERIALID"]);
                                node.materialNumber = childRow["MATERIALNUMBER"].ToString();
                                node.materialName = childRow["MATERIALNAME"].ToString();
                                node.unitId = Convert.ToInt32(childRow["UNITID"]);
                                node.unitNumber = childRow["UNITNUMBER"].ToString();
                                node.unitName = childRow["UNITNAME"].ToString();
                                node.unitQty = Convert.ToDecimal(childRow["QTY"]);
                                // A BOM child already present under this throw node by material id
                                // is not added again, so looping over several co-products does not
                                // repeat the same inputs.
                                bool exists = false;
                                if (throwNode.child != null)
                                {
                                    foreach (TreeThrow existing in throwNode.child)
                                    {
                                        if (existing.materialId == node.materialId)
                                        {
                                            exists = true;
                                            break;
                                        }
                                    }
                                }
                                if (!exists)
                                {
                                    throwNode.AddChildNode(node);
                                    // Each newly added input is expanded through all of its BOM
                                    // levels.
                                    this.BindChild(node, Convert.ToInt64(childRow["MATERIALID"]));
                                }
                            }
                            TreeOutput output = new TreeOutput();
                            string bomType = string.Empty;
                            if (type.Equals(1))
                            {
                                bomType = "2";
                            }
                            else if (type.Equals(2))
                            {
                                bomType = "3";
                            }
                            else
                            {
                                bomType = "1";
                            }
                            output.parentMaterialId = materialId;
                            output.materialId = Convert.ToInt64(copyRow["MATERIALID"]);
                            output.materialNumber = copyRow["MATERIALNUMBER"].ToString();
                            output.materialName = copyRow["MATERIALNAME"].ToString();
                            output.bomType = bomType;
                            output.unitId = Convert.ToInt32(copyRow["UNITID"]);
                            output.unitNumber = copyRow["UNITNUMBER"].ToString();
                            output.unitName = copyRow["UNITNAME"].ToString();
                            output.unitQty = Convert.ToDecimal(copyRow["QTY"]);
                            treeOutputParent.AddChildNode(output);
                            if (copyRow["MATERIALID"] != null)
                            {
                                // Unlike type "0", the new output node is passed down, so nested
                                // co-products hang under the co-product they came from.
                                this.BindChildDetail(throwNode, output, dyUseOrg, processType, Convert.ToInt64(copyRow["MATERIALID"]), ref cnt, level);
                            }
                        }
                    }
                    // If no co-product at this level had its own BOM, the last written row gets
                    // FSubProcedureSeqNum 0; cnt is at least 1 here because BindMainDetail wrote
                    // row 0.
                    if (!hasSubProcedure)
                    {
                        base.View.Model.SetValue("FSubProcedureSeqNum", 0, cnt - 1);
                        return;
                    }
                }
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Variant walk that writes an info row for every BOM child or co-product line whether or
        /// not it has its own BOM, numbering FProcedureSeqNum as (cnt + 1) * 10.
        /// </summary>
        public void BindChildDetail_Bak(TreeThrow treeParent, TreeOutput treeOutputParent, DynamicObject dyUseOrg, string processType, long materialId, ref int cnt)
        {
            DynamicObjectCollection objects = null;
            if (processType.Equals("0"))
            {
                objects = this.GetBomChild(materialId);
            }
            else if (processType.Equals("1"))
            {
                objects = this.GetBomCopy(materialId);
            }
            else
            {
                return;
            }
            foreach (DynamicObject bomRow in objects)
            {
                base.View.Model.CreateNewEntryRow("F_Info_Entity");
                base.View.Model.SetValue("FProcedureNumber", bomRow["PRODUCE"], cnt);
                base.View.Model.SetValue("FMainProduct", bomRow["MATERIALID"], cnt);
                base.View.Model.SetValue("FSubProductBom", bomRow["BOMID"], cnt);
                if (dyUseOrg != null)
                {
                    base.View.Model.SetValue("FProcessOrgId", dyUseOrg, cnt);
                }
                base.View.Model.SetValue("FProcedureSeqNum", (cnt + 1) * 10, cnt);
                TreeThrow throwNode = new TreeThrow();
                throwNode.parentMaterialId = materialId;
                throwNode.materialId = Convert.ToInt64(bomRow["MATERIALID"]);
                throwNode.materialNumber = bomRow["MATERIALNUMBER"].ToString();
                throwNode.materialName = bomRow["MATERIALNAME"].ToString();
                throwNode.unitId = Convert.ToInt32(bomRow["UNITID"]);
                throwNode.unitNumber = bomRow["UNITNUMBER"].ToString();
                throwNode.unitName = bomRow["UNITNAME"].ToString();
                throwNode.unitQty = Convert.ToDecimal(bomRow["QTY"]);
                treeParent.AddChildNode(throwNode);
                TreeOutput output = new TreeOutput();
                // Output nodes are filled and attached only for type "1", and there BomType holds
                // text labels rather than the "1", "2" and "3" codes used elsewhere; for type "0"
                // a blank, unattached node is passed down.
                if (processType.Equals("1"))
                {
                    string bomType = string.Empty;
                    int type = Convert.ToInt32(bomRow["TYPE"]);
                    if (type.Equals(1))
                    {
                        bomType = "联产品";
                    }
                    else if (type.Equals(2))
                    {
                        bomType = "副产品";
                    }
                    else
                    {
                        bomType = "主产品";
                    }
                    output.parentMaterialId = materialId;
                    output.materialId = Convert.ToInt64(bomRow["MATERIALID"]);
                    output.materialNumber = bomRow["MATERIALNUMBER"].ToString();
                    output.materialName = bomRow["MATERIALNAME"].ToString();
                    output.bomType = bomType;
                    output.unitId = Convert.ToInt32(bomRow["UNITID"]);
                    output.unitNumber = bomRow["UNITNUMBER"].ToString();
                    output.unitName = bomRow["UNITNAME"].ToString();
                    output.unitQty = Convert.ToDecimal(bomRow["QTY"]);
                    treeOutputParent.AddChildNode(output);
                }
                cnt++;
                if (bomRow["MATERIALID"] != null)
                {
                    this.BindChildDetail_Bak(throwNode, output, dyUseOrg, processType, Convert.ToInt64(bomRow["MATERIALID"]), ref cnt);
                }
            }
        }

        /// <summary>
        /// Work-clothes detail lines of the given resource bill, with resource and required
        /// quantity; the status filter applies to the bill's header columns.
        /// </summary>
        public DynamicObjectCollection GetWorkClothesRecource(int resourceId)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(string.Format(@"SELECT CD.FENTRYID,CD.FRESOURCEID RESOURCE,CD.FREQUIREQTY QTY FROM T_CK_CraftworkSRCDetail CD LEFT JOIN T_CK_CraftworkResource CR ON CR.FID=CD.FID 
                            WHERE CD.FID={0} AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' ", resourceId));
            DynamicObjectCollection objects = DBUtils.ExecuteDynamicObject(base.Context, builder.ToString(), null, null, CommandType.Text, new SqlParam[0]);
            return objects;
        }

        /// <summary>
        /// Container detail lines of the same resource bill, read from the vessel table with the
        /// same header filter.
        /// </summary>
        public DynamicObjectCollection GetContainerRecource(int resourceId)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(string.Format(@"SELECT CD.FENTRYID,CD.FVESSELID RESOURCE,CD.FREQUIREQTY QTY FROM T_CK_CraftworkSRCVessel CD LEFT JOIN T_CK_CraftworkResource CR ON CR.FID=CD.FID 
                            WHERE CD.FID={0} AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' ", resourceId));
            DynamicObjectCollection objects = DBUtils.ExecuteDynamicObject(base.Context, builder.ToString(), null, null, CommandType.Text, new SqlParam[0]);
            return objects;
        }

        /// <summary>
        /// Newest qualifying BOM row for the material with all columns; the collection is empty
        /// when there is none.
        /// </summary>
        public DynamicObjectCollection GetBom(long materialId)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(string.Format("SELECT TOP 1 * FROM T_ENG_BOM WHERE FMATERIALID={0} AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' ORDER BY FAPPROVEDATE DESC ", materialId));
            DynamicObjectCollection objects = DBUtils.ExecuteDynamicObject(base.Context, builder.ToString(), null, null, CommandType.Text, new SqlParam[0]);
            return objects;
        }

        /// <summary>
        /// True when any qualifying BOM of the material has at least one child line; the not-null
        /// test on the joined child table drops BOMs without lines.
        /// </summary>
        public bool HasBom(long materialId)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(string.Format(@"
SELECT TOP 1 B.FID FROM T_ENG_BOM B 
LEFT JOIN T_ENG_BOMCHILD BC ON B.FID=BC.FID 
WHERE B.FMATERIALID={0} AND B.FDOCUMENTSTATUS='C' AND B.FFORBIDSTATUS='A' AND BC.FMATERIALID is not null ORDER BY B.FAPPROVEDATE DESC ", materialId));
            DynamicObjectCollection objects = DBUtils.ExecuteDynamicObject(base.Context, builder.ToString(), null, null, CommandType.Text, new SqlParam[0]);
            if (objects.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Child lines of the material's newest qualifying BOM with FMATERIALTYPE '1', with
        /// localized material and unit names; for each child, the joined row number 1 picks its own
        /// newest BOM, giving BOMID (0 when none) and PRODUCE.
        /// </summary>
        public DynamicObjectCollection GetBomChild(long materialId)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("SELECT isnull(CDB.FID,0) BOMID,BC.FENTRYID,BC.FMATERIALID MATERIALID,BC.FUNITID UNITID,BC.FNUMERATOR QTY,M.FNUMBER MATERIALNUMBER,ML.FNAME MATERIALNAME,U.FNUMBER UNITNUMBER,UL.FNAME UNITNAME,CDB.FWorkproduce PRODUCE");
            // The newest-BOM subquery limits the result to one BOM; when the material has none,
            // the left joins yield no child, and the WHERE clause returns an empty collection.
            builder.AppendLine(string.Format("FROM (select top 1 * from T_ENG_BOM where FMATERIALID={0} AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' order by FAPPROVEDATE DESC) B", materialId));
            builder.AppendLine("LEFT JOIN T_ENG_BOMCHILD BC ON B.FID=BC.FID ");
            builder.AppendLine("LEFT JOIN T_BD_MATERIAL M ON M.FMATERIALID=BC.FMATERIALID");
            builder.AppendLine(string.Format("LEFT JOIN T_BD_MATERIAL_L ML ON ML.FMATERIALID=M.FMATERIALID AND ML.FLOCALEID={0}", base.Context.UserLocale.LCID));
            builder.AppendLine("LEFT JOIN T_BD_UNIT U ON U.FUNITID =BC.FUNITID ");
            builder.AppendLine(string.Format("LEFT JOIN T_BD_UNIT_L UL ON UL.FUNITID =U.FUNITID AND UL.FLOCALEID={0} ", base.Context.UserLocale.LCID));
            builder.AppendLine(@"LEFT JOIN (select ROW_NUMBER() over (PARTITION by FMATERIALID order by FAPPROVEDATE DESC) row,* 
    from T_ENG_BOM where FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' 
    ) CDB ON CDB.FMATERIALID=BC.FMATERIALID AND row=1 ");
            builder.AppendLine("WHERE BC.FMATERIALID is not null AND BC.FMATERIALTYPE='1' ");
            DynamicObjectCollection objects = DBUtils.ExecuteDynamicObject(base.Context, builder.ToString(), null, null, CommandType.Text, new SqlParam[0]);
            return objects;
        }

        /// <summary>
        /// Same shape as GetBomChild but reads co-product lines from T_ENG_BOMCOBY, with FQTY as
        /// QTY and FCOBYTYPE as TYPE, and without a material-type filter.
        /// </summary>
        public DynamicObjectCollection GetBomCopy(long materialId)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("SELECT isnull(CDB.FID,0) BOMID,BC.FENTRYID,BC.FMATERIALID MATERIALID,BC.FUNITID UNITID,BC.FQTY QTY,M.FNUMBER MATERIALNUMBER,ML.FNAME MATERIALNAME,U.FNUMBER UNITNUMBER,UL.FNAME UNITNAME,CDB.FWorkproduce PRODUCE,BC.FCOBYTYPE TYPE");
            builder.AppendLine(string.Format("FROM (select top 1 FID from T_ENG_BOM where FMATERIALID={0} AND FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' order by FAPPROVEDATE DESC) B", materialId));
            builder.AppendLine("LEFT JOIN T_ENG_BOMCOBY BC ON B.FID=BC.FID");
            builder.AppendLine("LEFT JOIN T_BD_MATERIAL M ON M.FMATERIALID=BC.FMATERIALID");
            builder.AppendLine(string.Format("LEFT JOIN T_BD_MATERIAL_L ML ON ML.FMATERIALID=M.FMATERIALID AND ML.FLOCALEID={0}", base.Context.UserLocale.LCID));
            builder.AppendLine("LEFT JOIN T_BD_UNIT U ON U.FUNITID =BC.FUNITID ");
            builder.AppendLine(string.Format("LEFT JOIN T_BD_UNIT_L UL ON UL.FUNITID =U.FUNITID AND UL.FLOCALEID={0} ", base.Context.UserLocale.LCID));
            builder.AppendLine(@"LEFT JOIN (select ROW_NUMBER() over (PARTITION by FMATERIALID order by FAPPROVEDATE DESC) row,* 
    from T_ENG_BOM where FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' 
    ) CDB ON CDB.FMATERIALID=BC.FMATERIALID AND row=1 ");
            builder.AppendLine("WHERE BC.FMATERIALID is not null");
            DynamicObjectCollection objects = DBUtils.ExecuteDynamicObject(base.Context, builder.ToString(), null, null, CommandType.Text, new SqlParam[0]);
            return objects;
        }

        /// <summary>
        /// Reads co-product lines of a different BOM: the newest qualifying BOM that lists
        /// materialId as a child, instead of materialId's own BOM.
        /// </summary>
        public DynamicObjectCollection GetBomCopyByDetail(long materialId)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("SELECT isnull(CDB.FID,0) BOMID,BC.FENTRYID,BC.FMATERIALID MATERIALID,BC.FUNITID UNITID,BC.FQTY QTY,M.FNUMBER MATERIALNUMBER,ML.FNAME MATERIALNAME,U.FNUMBER UNITNUMBER,UL.FNAME UNITNAME,CDB.FWorkproduce PRODUCE,BC.FCOBYTYPE TYPE");
            builder.AppendLine(string.Format("FROM (select top 1 T.FID from T_ENG_BOMCHILD T left join T_ENG_BOM T1 ON T.FID=T1.FID where T.FMATERIALID={0} AND T1.FDOCUMENTSTATUS='C' AND T1.FFORBIDSTATUS='A' order by T1.FAPPROVEDATE DESC) B", materialId));
            builder.AppendLine("LEFT JOIN T_ENG_BOMCOBY BC ON B.FID=BC.FID");
            builder.AppendLine("LEFT JOIN T_BD_MATERIAL M ON M.FMATERIALID=BC.FMATERIALID");
            builder.AppendLine(string.Format("LEFT JOIN T_BD_MATERIAL_L ML ON ML.FMATERIALID=M.FMATERIALID AND ML.FLOCALEID={0}", base.Context.UserLocale.LCID));
            builder.AppendLine("LEFT JOIN T_BD_UNIT U ON U.FUNITID =BC.FUNITID ");
            builder.AppendLine(string.Format("LEFT JOIN T_BD_UNIT_L UL ON UL.FUNITID =U.FUNITID AND UL.FLOCALEID={0} ", base.Context.UserLocale.LCID));
            builder.AppendLine(@"LEFT JOIN (select ROW_NUMBER() over (PARTITION by FMATERIALID order by FAPPROVEDATE DESC) row,* 
    from T_ENG_BOM where FDOCUMENTSTATUS='C' AND FFORBIDSTATUS='A' 
    ) CDB ON CDB.FMATERIALID=BC.FMATERIALID AND row=1 ");
            builder.AppendLine("WHERE BC.FMATERIALID is not null");
            DynamicObjectCollection objects = DBUtils.ExecuteDynamicObject(base.Context, builder.ToString(), null, null, CommandType.Text, new SqlParam[0]);
            return objects;
        }
    }
}
