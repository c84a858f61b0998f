/*
 * After a material save commits, writes unit conversion rates into T_BD_UNITCONVERTRATE for the
 * material's canteen units. For each saved material, GetCurrentBaseUintID picks the first, second
 * and initial-processing units whose unit group differs from the earlier ones and computes a rate
 * for each. AfterExecuteOperationTransaction then reserves one sequence id and one bill number per
 * picked unit. It stages the rows in a session temp table, merges them into the rate table and
 * drops the temp table. UnitClass carries each picked unit id and its rate between the two
 * methods.
 */
using Kingdee.BOS;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using IxbeNo.DE.App.Core;
using Kingdee.BOS.App.Data;

namespace IxbeNo.DE.BD.App.Common.ServicePlugIn.Material
{
    [Description("物料保存插件")]
    public class Save : AbstractOperationServicePlugIn
    {
        //重载计算单位换算率的操作
        public override void AfterExecuteOperationTransaction(AfterExecuteOperationTransaction e)
        {
            // Each saved material is handled in turn, so when several materials are saved together,
            // every one of them gets its own rates written.
            base.AfterExecuteOperationTransaction(e);
            if (e.DataEntitys == null || !e.DataEntitys.Any())
            {
                return;
            }
            foreach (DynamicObject dataEntity in e.DataEntitys)
            {
            List<UnitClass> listClass = GetCurrentBaseUintID(new DynamicObject[] { dataEntity });//获取多个基本单位ID
            // If no unit is picked, nothing is requested for this material: no ids, no bill
            // numbers and no temp table.
            if (listClass.Count == 0)
            {
                continue;
            }
            IDBService service = ServiceFactory.GetService<IDBService>(this.Context);
            //单位换算率内码
            List<long> listUnitConvert = service.GetSequenceInt64(this.Context, "T_BD_UNITCONVERTRATE", listClass.Count).ToList();
            long materialID = Convert.ToInt64(dataEntity["Id"]);//物料内码
            long msterialMasterID=Convert.ToInt64(dataEntity["msterID"]);
            string materialNum = dataEntity["Number"].ToString();//物料编码
            CommonService commonService = new CommonService();

            List<BillNoInfo> listBills = commonService.GetBillNo(this.Context, "BD_MATERIALUNITCONVERT", listClass.Count, null);//获取列表
            var materialBaseData = dataEntity["MaterialBase"] as DynamicObjectCollection;
            // This is the base unit id (BaseUnitId_Id), and every staged row uses it as
            // FDESTUNITID.
            long currentUnitGroupId = Convert.ToInt64(materialBaseData[0]["BaseUnitId_Id"]);//基本单位ID
            long createOrgId = Convert.ToInt64(dataEntity["CreateOrgId_Id"]);
            long useOrgId = Convert.ToInt64(dataEntity["UseOrgId_Id"]);
            long userId = this.Context.UserId;

            SessionScope sp = new SessionScope();
            using (sp)
            {
                string sql;
                // The temp table's columns match the T_BD_UNITCONVERTRATE columns that the MERGE
                // copies, so a column added on one side must also be added on the other.
                sql = @"(FUNITCONVERTRATEID int,FMASTERID int,FBILLNO nvarchar(30),FFORMID varchar(36),FMATERIALID int,FCURRENTUNITID int,FDESTUNITID int,
                    FCONVERTTYPE varchar(20),FCONVERTNUMERATOR decimal(23,10),FCONVERTDENOMINATOR decimal(23,10),FCREATEORGID int,FUSEORGID int,FCREATORID int,
                    FCREATEDATE datetime,FMODIFIERID int,FMODIFYDATE datetime,FAPPROVERID int,FAPPROVEDATE datetime,FDOCUMENTSTATUS char(1),FFORBIDSTATUS char(1),FUNITID int)";
                string tableName = DBUtils.CreateSessionTemplateTable(this.Context, "TM_UNITCONVERTRATE", sql);

                StringBuilder strSql = new StringBuilder();
                // Each picked unit becomes one INSERT ... SELECT. Its current unit is the
                // destination unit of that unit's own first conversion row, its destination is the
                // base unit, and its ratio is UnitRate over 1.
                for (int i = 0; i < listClass.Count; i++)
                {
                    // The material number is put in front of the issued bill number unless the
                    // bill number already contains it. For material M001 and issued number 0005,
                    // the result is M0010005. Single quotes are doubled below because the value
                    // goes inside a SQL string literal.
                    string billNo = (listBills[i].BillNo.Contains(materialNum)) ? listBills[i].BillNo : materialNum + listBills[i].BillNo;
                    //临时表插入
                    strSql.AppendFormat(@" insert into {0} select {1} as FUNITCONVERTRATEID,{2} as FMASTERID,'{3}' as FBILLNO,'BD_MATERIALUNITCONVERT' as FFORMID,{4} as FMATERIALID,
                {5} as FCURRENTUNITID,{6} as FDESTUNITID, '0' as FCONVERTTYPE,{7} as FCONVERTNUMERATOR,1 as FCONVERTDENOMINATOR,{8} as FCREATEORGID,{9} as FUSEORGID,
                {10} as FCREATORID,getdate() as FCREATEDATE,{11} as FMODIFIERID,getdate() as FMODIFYDATE,{12} as FAPPROVERID,getdate() as FAPPROVEDATE,
                'C' as FDOCUMENTSTATUS,'A' as FFORBIDSTATUS,-1 as FUNITID ", tableName,
                                                                                                listUnitConvert[i],
                                                                                                msterialMasterID,
                                                                                                billNo.Replace("'", "''"),
                                                                                                materialID,
                                                                                                listClass[i].BaseUnitId,
                                                                                                currentUnitGroupId,
                                                                                                listClass[i].UnitRate,
                                                                                                createOrgId,
                                                                                                useOrgId,
                                                                                                userId,
                                                                                                userId,
                                                                                                userId);
                    //"C" as FDOCUMENTSTATUS,"A" as FFORBIDSTATUS 已审核、未禁用
                }
                DBUtils.Execute(this.Context, strSql.ToString());
                // Rows are matched on master id plus current and destination unit. For an existing
                // pair, only the numerator is replaced and the denominator reset to 1, so it keeps
                // its id and bill number. A missing pair is inserted with the reserved id and bill
                // number. MERGE ... WHEN NOT MATCHED BY TARGET and getdate() are SQL Server
                // syntax.
                sql = $@"/*dialect*/ MERGE INTO T_BD_UNITCONVERTRATE t
                    USING {tableName} s ON t.FMASTERID=s.FMASTERID and t.FCURRENTUNITID=s.FCURRENTUNITID and t.FDESTUNITID=s.FDESTUNITID
                    WHEN MATCHED THEN
                    UPDATE SET t.FCONVERTNUMERATOR=s.FCONVERTNUMERATOR,t.FCONVERTDENOMINATOR=1
                    WHEN NOT MATCHED BY TARGET THEN
                    INSERT (FUNITCONVERTRATEID,FMASTERID,FBILLNO,FFORMID,FMATERIALID,FCURRENTUNITID,FDESTUNITID,FCONVERTTYPE,FCONVERTNUMERATOR,FCONVERTDENOMINATOR,
                    FCREATEORGID,FUSEORGID,FCREATORID,FCREATEDATE,FMODIFIERID,FMODIFYDATE,FAPPROVERID,FAPPROVEDATE,FDOCUMENTSTATUS,FFORBIDSTATUS,FUNITID) 
                    VALUES(s.FUNITCONVERTRATEID,s.FMASTERID,s.FBILLNO,s.FFORMID,s.FMATERIALID,s.FCURRENTUNITID,s.FDESTUNITID,s.FCONVERTTYPE,s.FCONVERTNUMERATOR,s.FCONVERTDENOMINATOR,
                    s.FCREATEORGID,s.FUSEORGID,s.FCREATORID,s.FCREATEDATE,s.FMODIFIERID,s.FMODIFYDATE,s.FAPPROVERID,s.FAPPROVEDATE,s.FDOCUMENTSTATUS,s.FFORBIDSTATUS,s.FUNITID);";
                DBUtils.Execute(this.Context, sql);
                DBUtils.DropSessionTemplateTable(this.Context, tableName);
            }
            }
        }
        /// <summary>
        /// 获取用到的基本单位ID及换算率
        /// </summary>
        /// <param name="DataEntitys"></param>
        /// <returns></returns>
        private List<UnitClass> GetCurrentBaseUintID(DynamicObject[] DataEntitys)
        {
            // Only the first entity and the first row of each collection are read, which is why
            // the caller wraps one material in the array. At most three entries come back, in the
            // order first, second, processing unit.
            List<UnitClass> listClass = new List<UnitClass>();
            var materialBaseData = DataEntitys[0]["MaterialBase"] as DynamicObjectCollection;
            long currentUnitGroupId = Convert.ToInt64((materialBaseData[0]["BaseUnitId"] as DynamicObject)["UnitGroupId_Id"]);//基本单位所属单位组
            var materialDining = DataEntitys[0]["DEBD_MaterialDining"] as DynamicObjectCollection;//食堂物料属性信息
            // The first unit is read without a null check, so it must be set on the canteen row.
            // Its group also takes part in the later comparisons even when the first unit itself
            // is not picked.
            long firstUnitGroupID = Convert.ToInt64((materialDining[0]["FFirstUnitID"] as DynamicObject)["UnitGroupId_Id"]);//第一单位所属单位组
            if (currentUnitGroupId != firstUnitGroupID)//第一单位跟基本单位不在一个单位组
            {
                var firstUnitConvert = (materialDining[0]["FFirstUnitID"] as DynamicObject)["UNITCONVERTRATE"] as DynamicObjectCollection;
                // Rate = FFirstRate × ConvertDenominator ÷ ConvertNumerator of the unit's first
                // conversion row. For example, FFirstRate 2 with a 4/1 conversion row gives 2 × 1
                // ÷ 4 = 0.5.
                decimal firstRate = Convert.ToDecimal(materialDining[0]["FFirstRate"]) * Convert.ToDecimal(firstUnitConvert[0]["ConvertDenominator"]) / Convert.ToDecimal(firstUnitConvert[0]["ConvertNumerator"]);
                UnitClass firstClass = new UnitClass()
                {
                    BaseUnitId = Convert.ToInt64((firstUnitConvert[0]["DestUnitId_Id"])),
                    UnitRate = firstRate
                };
                listClass.Add(firstClass);
            }
            var secondUnitData = materialDining[0]["FSecondUnitID"] as DynamicObject;//物料换算-换算信息-第二单位
            // Stays 0 when no second unit is set, so the processing-unit check then compares
            // against 0 and excludes nothing because of the second unit.
            long secondUnitGroupID = 0;
            if (secondUnitData != null)
            {
                secondUnitGroupID = Convert.ToInt64(secondUnitData["UnitGroupId_Id"]);
                // A second unit that shares a group with the base unit or the first unit is
                // skipped, so each unit group contributes at most one row.
                if (currentUnitGroupId != secondUnitGroupID && firstUnitGroupID != secondUnitGroupID)
                {
                    var secondUnitConvert = (materialDining[0]["FSecondUnitID"] as DynamicObject)["UNITCONVERTRATE"] as DynamicObjectCollection;
                    decimal secondRate = Convert.ToDecimal(materialDining[0]["FSecondRate"]) * Convert.ToDecimal(secondUnitConvert[0]["ConvertDenominator"]) / Convert.ToDecimal(secondUnitConvert[0]["ConvertNumerator"]);
                    UnitClass secondClass = new UnitClass()
                    {
                        BaseUnitId = Convert.ToInt64((secondUnitConvert[0]["DestUnitId_Id"])),
                        UnitRate = secondRate
                    };
                    listClass.Add(secondClass);
                }
            }
            var processUnitData = materialDining[0]["FProcessUnitID"] as DynamicObject;//初加工单位
            if (processUnitData != null)
            {
                long processUnitGroupId = Convert.ToInt64(processUnitData["UnitGroupId_Id"]);
                // The processing unit follows the same rule against all three earlier groups. Its
                // rate uses FProcessRate in the same way the first unit's rate uses FFirstRate.
                if (currentUnitGroupId != processUnitGroupId && firstUnitGroupID != processUnitGroupId && secondUnitGroupID != processUnitGroupId)
                {
                    var processUnitConvert = (materialDining[0]["FProcessUnitID"] as DynamicObject)["UNITCONVERTRATE"] as DynamicObjectCollection;
                    decimal processRate = Convert.ToDecimal(materialDining[0]["FProcessRate"]) * Convert.ToDecimal(processUnitConvert[0]["ConvertDenominator"]) / Convert.ToDecimal(processUnitConvert[0]["ConvertNumerator"]);
                    UnitClass processClass = new UnitClass()
                    {
                        BaseUnitId = Convert.ToInt64((processUnitConvert[0]["DestUnitId_Id"])),
                        UnitRate = processRate
                    };
                    listClass.Add(processClass);
                }
            }
            return listClass;
        }
    }
    /// <summary>
    /// Carries one picked unit's conversion target unit id and its rate from GetCurrentBaseUintID
    /// to the insert loop.
    /// </summary>
    internal class UnitClass
    {
        public long BaseUnitId { get; set; }

        public decimal UnitRate { get; set; }
    }
}
