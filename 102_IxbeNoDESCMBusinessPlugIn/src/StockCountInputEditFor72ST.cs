/*
 * Fills in theoretical quantities on a stock count bill's entries each time the bill is about to
 * bind data. It reads the stock org and backup date from the header. A direct SQL query then sums,
 * per material, the quantities of POS sales documents with status 'C' on that date. Each sum is
 * converted from the material's base unit to the entry's unit, and the theoretical book quantity
 * and theoretical gap are then derived for every entry row.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.BOS.App.Data;
using System.Data;
using Kingdee.BOS;
using Kingdee.BOS.Core.Report;
using Kingdee.BOS.Core.Metadata;
using IxbeNo.BD.Contracts;
using IxbeNo.DE.App;
using IxbeNo.BD.ServiceHelper;
using IxbeNo.Core.BD;
using IxbeNo.Core.BD.ServiceArgs;

namespace IxbeNo.DE.SCM.Business.PlugIn
{
    /// <summary>
    /// 物料盘点作业表单插件
    /// </summary>
    [Description("物料盘点作业表单插件-示例客户个性化开发")]
    public class StockCountInputEditFor72ST : AbstractBillPlugIn
    {
        /// <summary>
        /// 数据绑定开始前事件
        /// </summary>
        /// <param name="e"> 数据绑定参数事件</param>
        public override void BeforeBindData(EventArgs e)
        {
            // Runs the calculation before binding, so the values written to the entry rows are the
            // ones shown when the form appears.
            base.BeforeBindData(e);

            //反写理论营业数量
            this.SetTheoreticalMaterialBaseQty();
        }

        /// <summary>
        /// 设置理论营业数量
        /// </summary>
        private void SetTheoreticalMaterialBaseQty()
        {
            int stockOrgId = Convert.ToInt32((this.View.Model.GetValue("FStockOrgId") as DynamicObject)["Id"]);
            // The header date goes through ToString before ToDateTime. The same date is then
            // matched exactly against the POS business date in the query.
            DateTime currDate = Convert.ToDateTime((this.View.Model.GetValue("FBackUpDate")).ToString());

            //取物料理论营业数量集合
            DynamicObjectCollection materialBaseQtyCol = GetTheoreticalMaterialBaseQty(stockOrgId, currDate);

            Entity billEntryEntity = this.View.Model.BillBusinessInfo.GetEntity("FBillEntry");
            DynamicObjectCollection billDatas = this.View.Model.GetEntityDataObject(billEntryEntity);

            IUnitConvertService unitConvertService = IxbeNo.DE.App.ServiceHelper.GetUnitConvertService();

            foreach (var billData in billDatas)
            {
                // The query groups by material, so at most one row can match each entry's
                // material, and SingleOrDefault returns that row or null.
                DynamicObject materialBaseQty = materialBaseQtyCol.SingleOrDefault(p => Convert.ToInt64(p["MATERIALID"]) == Convert.ToInt64(billData["MaterialId_Id"]));
                if (materialBaseQty != null) //如果理论营业数量不为空
                {
                    // The POS sum is in base units, so the conversion runs from the entry's base
                    // unit to its own unit, keyed by the material's master id.
                    GetUnitConvertRateArgs args = new GetUnitConvertRateArgs
                    {
                        MasterId = Convert.ToInt64((billData["MaterialId"] as DynamicObject)["msterID"]),
                        SourceUnitId = Convert.ToInt32(billData["BaseUnitId_Id"]),
                        DestUnitId = Convert.ToInt32(billData["UnitID_Id"])
                    };
                    UnitConvert unitConvertRateResult = unitConvertService.GetUnitConvertRate(base.Context, args);
                    decimal theoreticalBaseQty = unitConvertRateResult.ConvertQty(Convert.ToDecimal(materialBaseQty["BASEQTY"]), "");
                    // The converted quantity is rounded to one decimal before it is stored.
                    billData["TheoreticalQty"] = Math.Round(theoreticalBaseQty, 1);
                }
                // These two lines run for every row, matched or not, and an unmatched row keeps
                // whatever TheoreticalQty it already had. Example: AcctQty 10 and TheoreticalQty
                // 2.5 give 7.5, and a CountQty of 8 then gives a gap of 0.5.
                billData["TheoreticalAcctQty"] = Math.Round(Convert.ToDecimal(billData["AcctQty"]) - Convert.ToDecimal(billData["TheoreticalQty"]), 1); //理论帐存数=帐存数-理论营业数量
                billData["TheoreticalGapQty"] = Math.Round(Convert.ToDecimal(billData["CountQty"]) - Convert.ToDecimal(billData["TheoreticalAcctQty"]), 1); //理论盘点差异=实盘数量-理论帐存数
            }
        }

        /// <summary>
        /// 获取POS销售明细物料理论营业数量
        /// </summary>
        /// <param name="orgId">销售组织ID</param>
        /// <param name="businessDate">营业日期</param>
        /// <returns></returns>
        private DynamicObjectCollection GetTheoreticalMaterialBaseQty(int orgId, DateTime businessDate)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("SELECT  bm.FMATERIALID MATERIALID ,"); //物料ID
            strSql.AppendLine("        SUM(bm.FQTY) BASEQTY"); //理论营业数量
            strSql.AppendLine("FROM    T_TALNOVEL_POSSalesBill b");
            strSql.AppendLine("INNER JOIN T_TALNOVEL_POSSalesBillMaterial bm ON bm.FID = b.FID");
            // Only documents of this org, exactly on this business date and with status 'C', are
            // summed.
            strSql.AppendLine(" WHERE   b.FORGID =@FORGID " + " AND b.FBUSINESSDATE = @FBUSINESSDATE" + " AND FDOCUMENTSTATUS = 'C'");
            strSql.AppendLine("GROUP BY bm.FMATERIALID");

            SqlParam[] parameters = new SqlParam[]{  
                          new SqlParam("@FORGID", KDDbType.Int32, orgId),
                          new SqlParam("@FBUSINESSDATE", KDDbType.DateTime, businessDate)
                          };
            return DBUtils.ExecuteDynamicObject(base.Context, strSql.ToString(), null, null, CommandType.Text, parameters);
        }
    }
}
