/*
 * Fills the operation report entries when procedure task outputs are converted into operation
 * reports. OnInSelectedRow keeps the selected source rows. OnAfterCreateLink then queries the
 * output rows for those rows' entry ids, empties the OptRptEntry collection of each target header,
 * and adds one entry row per output row through a model proxy on the target form. Each new row
 * gets the order, material, unit, type and procedure name from the query, plus the detail and task
 * entry ids that the audit callback reads. The same query result is used for every target header.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS.App.Core;
using Kingdee.BOS.App.Core.PlugInProxy;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS;


namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn.ProcWorkShop
{
    [Description("工序任务-工序汇报 单据转换插件"), HotUpdate]
    public class ProcedureTaskToMoRpt : AbstractConvertPlugIn
    {
        /// <summary>
        /// Set by OnInSelectedRow. While it is null, GetSourceInfo returns null.
        /// </summary>
        private List<ListSelectedRow> listSourceSelectRow;

        public override void OnInSelectedRow(InSelectedRowEventArgs e)
        {
            base.OnInSelectedRow(e);
            listSourceSelectRow = e.SelectedRows.ToList();
        }

        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            base.OnAfterCreateLink(e);
            // The proxy is built once on the target form and pointed at each header in turn below.
            var fromProxy = this.GetModelProxy(e);
            // Queried once, so every target header gets rows for all selected entries, not just
            // its own.
            var taskOutputDy = this.GetSourceInfo();
            var headEntitys = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");
            foreach (var entity in headEntitys)
            {
                fromProxy.DataObject = entity.DataEntity;
                var optRptEntry = entity.DataEntity["OptRptEntry"] as DynamicObjectCollection;
                if(optRptEntry!=null&& optRptEntry.Count>0)
                {
                    // Rows already present are removed, so the entry holds only the rows built
                    // here and the index below starts at 0.
                    optRptEntry.Clear();
                }
                var columnIndex = 0;
                foreach (DynamicObject eleDydObject in taskOutputDy)
                {
                    var rptEntry = e.TargetBusinessInfo.Entrys.FirstOrDefault(c => 
                        c.EntryName.Equals("OptRptEntry", StringComparison.OrdinalIgnoreCase));
                    // The proxy inserts a new row at this index in the header's collection. The
                    // row is then filled through the same index.
                    fromProxy.CreateNewEntryRow(rptEntry, columnIndex);
                    optRptEntry[columnIndex]["MoId"] = eleDydObject["moId"];
                    optRptEntry[columnIndex]["MoEntryId"] = eleDydObject["moEntryId"];
                    optRptEntry[columnIndex]["MoNumber"] = eleDydObject["orderNumber"];
                    optRptEntry[columnIndex]["MoRowNumber"] = eleDydObject["orderRowNumber"];

                    // Both the id field and the reference object are set. The object comes from
                    // GetDynamicObjectByNumberAndName and carries only a number and a name.
                    optRptEntry[columnIndex]["MaterialId_Id"] = eleDydObject["bomId"];
                    optRptEntry[columnIndex]["MaterialId"] = GetDynamicObjectByNumberAndName("BD_MATERIAL", eleDydObject["bomNumber"], eleDydObject["bomName"]);


                    optRptEntry[columnIndex]["UnitID_Id"] = eleDydObject["unitId"];
                    optRptEntry[columnIndex]["UnitID"] = GetDynamicObjectByNumberAndName("BD_UNIT", eleDydObject["unitNumber"], eleDydObject["unitName"]);


                    optRptEntry[columnIndex]["PrdType"] = eleDydObject["bomType"];
                    optRptEntry[columnIndex]["OperDescription"] = eleDydObject["procName"];
                    // These two ids link the row back to its task output and task entry, and they
                    // are the keys that ProceRptAuditCallBack uses to update quantities and
                    // status.
                    optRptEntry[columnIndex]["ProceTaskOpDetailID"] = eleDydObject["fdetailId"];
                    optRptEntry[columnIndex]["ProceTaskInfoEntryID"] = eleDydObject["entryId"];


                    columnIndex++;
                }
            }
        }
        /// <summary>
        /// Loads the metadata of the form named by id on each call and returns a new object of that
        /// form's type with only Number and Name set. The object is built in memory, not read from
        /// the database.
        /// </summary>
        private DynamicObject GetDynamicObjectByNumberAndName(string id, object number,object name)
        {
            FormMetadata meta = (FormMetadata)MetaDataServiceHelper.Load(this.Context, id, true);
            DynamicObject bomObjType = new DynamicObject(meta.BusinessInfo.GetDynamicObjectType());
            bomObjType["Number"] = number;
            bomObjType["Name"] = name;
            return bomObjType;
        }
        /// <summary>
        /// Builds a comma list of the selected rows' entry keys and returns the joined output rows
        /// for those entries.
        /// </summary>
        private DynamicObjectCollection GetSourceInfo()
        {
            if (listSourceSelectRow == null)
            {
                return null;
            }
            var primaryKeyValue = String.Empty;
            foreach (ListSelectedRow selectedRow in listSourceSelectRow)
            {
                long entryId;
                // Keys that are not numbers are skipped. For keys "101", "x" and "102" the list
                // becomes "101,102".
                if (!long.TryParse(selectedRow.EntryPrimaryKeyValue, out entryId))
                {
                    continue;
                }
                if (!primaryKeyValue.Equals(""))
                {
                    primaryKeyValue += ",";
                }
                primaryKeyValue += entryId;

            }
            var sql = new StringBuilder();
            // Left joins keep output rows whose task, material, unit or name rows are missing.
            // Names come in the user's locale. Rows are ordered by entry id and then detail id,
            // and that order becomes the order of the new entry rows.
            sql.AppendLine(string.Format(@"
select pt.FMOID moId,pt.FMOENTRYID moEntryId,pt.FORDERNNUMBER orderNumber,pt.FORDERROWNUMBER orderRowNumber
,pti.FEntryID entryId,pti.FPROCEDURESEQNUM procSeq,pl.FNAME procName,pto.FBOMNUMBER bomId,m.FNUMBER bomNumber,ml.FNAME bomName,pto.FBOMUNIT unitId,u.FNUMBER unitNumber,ul.FNAME unitName,pto.FBOMTYPE bomType,pto.fdetailId 
from t_ck_procetaskoutput pto 
left join t_ck_procetaskinfo pti on pti.fentryid=pto.fentryid 
left join t_ck_procetask pt on pt.fid=pti.fid 
left join t_eng_process_l pl on pl.fid=pti.procedurenumber and pl.flocaleid={1} 
left join t_bd_material m on m.fmaterialid=pto.fbomnumber
left join t_bd_material_l ml on ml.fmaterialid=m.fmaterialid and ml.flocaleid={1} 
left join t_bd_unit u on u.funitid=pto.fbomunit 
left join t_bd_unit_l ul on ul.funitid=u.funitid and ul.flocaleid={1} 
where pto.fentryid in ({0})
order by pto.fentryid,pto.fdetailid asc ",primaryKeyValue, Context.UserLocale.LCID));
            var otherInputData = DBUtils.ExecuteDynamicObject(Context, sql.ToString());
            return otherInputData;
        }
        /// <summary>
        /// Registers a default value calculator in the service provider, binds the proxy to the
        /// target form with this context, and starts its initialization before returning it.
        /// </summary>
        protected DynamicFormModelProxy GetModelProxy(CreateLinkEventArgs e)
        {
            DynamicFormModelProxy fromProxy = new DynamicFormModelProxy();
            FormServiceProvider fromSP = new FormServiceProvider();
            fromSP.Add(typeof(IDefaultValueCalculator), new Kingdee.BOS.App.Core.DefaultValueService.DefaultValueCalculator());
            fromProxy.SetContext(base.Context, e.TargetBusinessInfo, fromSP);
            fromProxy.BeginIniti();
            return fromProxy;
        }
    }
}
