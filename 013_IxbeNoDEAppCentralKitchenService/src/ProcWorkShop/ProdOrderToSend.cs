/*
 * Fills in process direct-send bills that are pushed from production orders. OnInSelectedRow keeps
 * the selected source rows in listSourceSelectRow. OnAfterCreateLink then handles each created
 * head: it queries GetMainOrder for those production order entries and copies the organisation,
 * workshop and process onto the head. For each entry, it looks up GetPPBomBill by order number and
 * entry id to fill the material-list number and entry id. Reference fields receive both an id and
 * a light object built by GetDynamicObjectByNumberAndName, which carries only the id, number and
 * name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Core.PlugInProxy;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.Operation;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn;
using Kingdee.BOS.Core.Metadata.ConvertElement.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.ConvertElement.ServiceArgs;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.App.CentralKitchen.ServicePlugIn.ProcWorkShop
{
    /// <summary>
    /// 生产订单-工序直送 单据转换插件
    /// </summary>
    [Description("生产订单-工序直送 单据转换插件"), HotUpdate]

    public class ProdOrderToSend : AbstractConvertPlugIn
    {
        /// <summary>
        /// 源单选中行
        /// </summary>
        private List<ListSelectedRow> listSourceSelectRow;
        /// <summary>
        /// 构建转换的源单数据包【待转换数据】之前触发
        /// </summary>
        /// <param name="e"></param>
        public override void OnInSelectedRow(InSelectedRowEventArgs e)
        {
            base.OnInSelectedRow(e);
            //保存源单的选中行
            this.listSourceSelectRow = e.SelectedRows.ToList<ListSelectedRow>();
        }


        /// <summary>
        /// 合并分组前询问是否继续下推或转换
        /// </summary>
        public override void OnBeforeGroupBy(BeforeGroupByEventArgs e)
        {
            base.OnBeforeGroupBy(e);
        }

        public override void OnAfterCreateLink(CreateLinkEventArgs e)
        {
            base.OnAfterCreateLink(e);
            // One model proxy is created for the whole call and bound to each head in turn.
            var modelProxy = GetModelProxy(e);
            var datas = e.TargetExtendedDataEntities.FindByEntityKey("FBillHead");
            foreach (var item in datas)
            {
                modelProxy.DataObject = item.DataEntity;
                var obj = item.DataEntity;
                //获取生产订单主表信息
                var mainList = GetMainOrder();
                foreach (DynamicObject dy in mainList)
                {
                    // Only order rows whose entry id appears in this head's entries are used. For
                    // example, with entries for MoEntryId 101 and 102, a row for 103 is skipped.
                    // When several rows match, each one overwrites the head fields, so the last
                    // one wins.
                    if (!(obj["FEntity"] as DynamicObjectCollection).Any(en => Convert.ToInt64(en["MoEntryId"]) == Convert.ToInt64(dy["moEntryId"])))
                    {
                        continue;
                    }
                    //赋值数据对象
                    obj["OutUser_Id"] = this.Context.UserId;//转出人
                    obj["InOrg_Id"] = dy["prdOrgId"];//转入组织
                    //赋值组织的动态属性
                    obj["InOrg"] = GetDynamicObjectByNumberAndName("ORG_Organizations", dy["prdOrgId"], dy["prdOrgNumber"], dy["prdOrgName"]);
                    obj["InDept_Id"] = dy["workShopId"];//转入车间
                    //赋值车间的动态属性
                    obj["InDept"] = GetDynamicObjectByNumberAndName("BD_Department", dy["workShopId"], dy["workShopNumber"], dy["workShopName"]);
                    obj["InProcess_Id"] = dy["procId"];//转入工序 
                    //赋值工序的动态属性
                    obj["InProcess"] = GetDynamicObjectByNumberAndName("ENG_Process", dy["procId"], dy["procNumber"], dy["procName"]);
                    // This pass covers every entry of the head and is repeated for each matching
                    // order row.
                    var enties = obj["FEntity"] as DynamicObjectCollection;
                    foreach (var itemEnty in enties)
                    {
                        var MoBillNo = (string)itemEnty["MoBillNo"];
                        // The direct casts require MoEntryId and ProductNumber_Id to hold boxed
                        // long values.
                        var MoEntryId = (long)itemEnty["MoEntryId"];
                        var ProductNumber = (long)itemEnty["ProductNumber_Id"];

                        var list = GetPPBomBill(MoBillNo, MoEntryId);
                        foreach (var ppbom in list)
                        {
                            // Only material-list lines for the entry's product are taken. If
                            // several lines match, the last one read is kept.
                            if (ProductNumber == Convert.ToInt64(ppbom["fmaterialid"]))
                            {
                                itemEnty["PPBomBillNo"] = ppbom["fbillno"];
                                itemEnty["PPBomEntryId"] = ppbom["fentryid"];
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// 按编码和名称得到动态属性
        /// </summary>
        /// <param name="id"></param>
        /// <param name="key"></param>
        /// <param name="number"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private DynamicObject GetDynamicObjectByNumberAndName(string id, object key, object number, object name)
        {
            // The form metadata is loaded on every call, which happens three times for each
            // matching order row.
            FormMetadata meta = (FormMetadata)MetaDataServiceHelper.Load(this.Context, id, true);
            // The new object has the form's type, but only Id, Number and Name are set on it.
            DynamicObject entity = new DynamicObject(meta.BusinessInfo.GetDynamicObjectType());
            entity["Id"] = key;
            entity["Number"] = number;
            entity["Name"] = name;
            return entity;
        }
        /// <summary>
        /// 获取生产订单基本信息
        /// </summary>
        /// <returns></returns>
        private DynamicObjectCollection GetMainOrder()
        {
            // Returns null when no selected rows were recorded.
            if (this.listSourceSelectRow == null)
            {
                return null;
            }

            string billIds = string.Empty;
            foreach (ListSelectedRow row in this.listSourceSelectRow)
            {
                long entryId;
                // Rows whose entry key is not a number are skipped. For example, the keys "101",
                // "abc" and "102" give the list 101,102.
                if (!long.TryParse(row.EntryPrimaryKeyValue, out entryId))
                {
                    continue;
                }
                if (!billIds.Equals(""))
                {
                    billIds += ",";
                }
                billIds += entryId;
            }

            StringBuilder sbBuilder = new StringBuilder();
            // Joins each order entry to its order for the production organisation, to its BOM's
            // process, and to the entry's workshop department. Localized names are taken for the
            // user's locale id, and the left joins keep an entry even when one of these lookups
            // has no match.
            sbBuilder.AppendLine(string.Format(@"
select pe.FBOMID,pe.FPARENTROWID,meq.FSRCBOMENTRYID,pe.fentryid moEntryId 
,mo.FPrdOrgId prdOrgId,o.fnumber prdOrgNumber,ol.fname prdOrgName
,p.fid procId,p.fnumber procNumber,pl.FNAME procName 
,d.fdeptid workShopId,d.fnumber workShopNumber,dl.FName workShopName
from t_prd_moentry pe 
left join t_prd_moentry_q meq on meq.fentryid=pe.fentryid 
left join t_prd_mo mo on mo.fid=pe.fid 
left join t_org_organizations o on o.forgid=mo.fprdorgid 
left join t_org_organizations_l ol on ol.forgid=o.forgid and ol.flocaleid={1}
left join t_eng_bom b on b.fid=pe.fbomid 
left join t_eng_process p on p.fid=b.fworkproduce 
left join t_eng_process_l pl on pl.fid=p.fid and pl.flocaleid={1}  
left join t_bd_department d on d.fdeptid=pe.fworkshopid 
left join t_bd_department_l dl on dl.fdeptid=d.fdeptid and dl.flocaleid={1}  
left join t_bd_material m on m.fmaterialid=pe.fmaterialid 
left join t_bd_material_l ml on ml.fmaterialid=m.fmaterialid and ml.flocaleid={1} 
where pe.fentryid in ({0})
", billIds, this.Context.UserLocale.LCID));
            var list = DBUtils.ExecuteDynamicObject(this.Context, sbBuilder.ToString());
            return list;
        }
        /// <summary>
        /// 获取用料清单信息
        /// </summary>
        /// <returns></returns>
        private DynamicObjectCollection GetPPBomBill(string number, long entryId)
        {
            StringBuilder sbBuild = new StringBuilder();
            sbBuild.AppendLine(string.Format(@"
select p.fbillno,pe.fentryid,pe.fmaterialid  
from T_PRD_PPBOMENTRY pe
left join T_PRD_PPBOM p on p.fid=pe.fid
where p.FMOBillNO=@MoBillNo and p.FMOEntryID={0}
", entryId));
            // The order number is passed as a parameter, while the entry id, a long, is formatted
            // into the query text.
            SqlParam billNoParam = new SqlParam("@MoBillNo", KDDbType.String, number);
            var list = DBUtils.ExecuteDynamicObject(this.Context, sbBuild.ToString(), null, null, CommandType.Text, billNoParam);
            return list;
        }
        /// <summary>
        /// 获取动态模型
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        protected DynamicFormModelProxy GetModelProxy(CreateLinkEventArgs e)
        {
            DynamicFormModelProxy modelProxy = new DynamicFormModelProxy();
            FormServiceProvider provider = new FormServiceProvider();
            // Registers a default value calculator, which is the only service the proxy is given
            // here.
            provider.Add(typeof(IDefaultValueCalculator), new Kingdee.BOS.App.Core.DefaultValueService.DefaultValueCalculator());
            modelProxy.SetContext(this.Context, e.TargetBusinessInfo, provider);
            //开始初始化
            modelProxy.BeginIniti();
            return modelProxy;
        }
    }
}
