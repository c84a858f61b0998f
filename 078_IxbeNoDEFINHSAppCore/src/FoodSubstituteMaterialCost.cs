/*
 * Fills a substitute-material work table with the standard quantity of each substitute material.
 * The quantity is summed per production organisation, workshop, food, combo, material and base
 * unit from entries of T_SP_MatCust documents dated within the period, limited to organisations
 * listed under the accounting system, main organisation and policy in the parameters. The
 * constructor keeps the context and parameters; SubstituteMaterialCostCal then builds one batch of
 * an insert followed by an update and runs it. The target table must already exist, for example
 * from CreateSubstituteMaterialTableSql.
 */
using Kingdee.BOS;
using Kingdee.BOS.App;
using Kingdee.BOS.App.Data;
using IxbeNo.DE.Core.FIN;
using System.Text;

namespace IxbeNo.DE.FIN.HS.App.Core
{
    public class FoodSubstituteMaterialCost
    {
        private FoodAcctgParameters acctgParameters;
        private Context ctx;

        public FoodSubstituteMaterialCost(Context ctx, FoodAcctgParameters acctgParameters)
        {
            this.ctx = ctx;
            this.acctgParameters = acctgParameters;
        }

        public void SubstituteMaterialCostCal(string substituteMaterialTableName)
        {
            StringBuilder sb = new StringBuilder();

            // The column list leaves out ACTUALQTY, ACTUALCOSTPRICE and ACTUALCOST, so new rows
            // take 0 for them; only ACTUALQTY is set afterwards.
            sb.AppendFormat("INSERT  INTO {0} ", substituteMaterialTableName);
            sb.AppendLine("        ( SHOPID ,");
            sb.AppendLine("          DEPTID ,");
            sb.AppendLine("          FOODID ,");
            sb.AppendLine("          COMBOID ,");
            sb.AppendLine("          MATERIALID ,");
            sb.AppendLine("          BASEUNITID ,");
            sb.AppendLine("          STANDARDQTY");
            sb.AppendLine("        )");
            // 计算标准用量
            sb.AppendLine(" SELECT  M.FPRDORGID AS SHOPID ,");
            sb.AppendLine("        M.FWORKSHOPID AS DEPTID ,");
            sb.AppendLine("        E.FFOODID AS FOODID ,");
            sb.AppendLine("        E.FFOODCOMBINEID AS COMBOID ,");
            sb.AppendLine("        E.FSUBMATERIALID AS MATERIALID ,");
            sb.AppendLine("        E.FSUBBASEUNITID AS BASEUNITID ,");
            sb.AppendLine("        SUM(E.FSUBACTUALBASEQTY) AS STANDARDQTY");
            sb.AppendLine("FROM    T_SP_MatCust M");
            sb.AppendLine("        INNER JOIN T_SP_MATCUSTSUB E ON E.FID = M.FID");
            sb.AppendLine("        INNER JOIN T_ORG_ACCTSYSDETAIL D  ON D.FSUBORGID = M.FPRDORGID");
            sb.AppendLine("        INNER JOIN  T_ORG_ACCTSYSENTRY DE ON DE.FENTRYID=D.FENTRYID");
            sb.AppendFormat("      WHERE DE.FACCTSYSTEMID={0} and DE.FMAINORGID={1} and DE.FACCTPOLICYLST={2} ", acctgParameters.AcctSystemID, acctgParameters.FinOrgID, acctgParameters.AcctPolicyId);
            // FISNOTACCOUNTING is unqualified, so it must exist in only one joined table or SQL
            // Server rejects it as ambiguous. Both date bounds are inclusive and are quoted text
            // formatted from the parameters.
            sb.AppendLine("        and   M.FDOCUMENTSTATUS = 'C' and FISNOTACCOUNTING<>'1' ");
            sb.AppendLine("        AND M.FCANCELSTATUS = 'A'");
            sb.AppendFormat("      AND M.FDATE >= '{0}' ", acctgParameters.PeriodStartDate);
            sb.AppendFormat("      AND M.FDATE <= '{0}' ", acctgParameters.PeriodEndDate);
            sb.AppendLine("GROUP BY M.FPRDORGID ,");
            sb.AppendLine("        M.FWORKSHOPID ,");
            sb.AppendLine("        E.FFOODID ,");
            sb.AppendLine("        E.FFOODCOMBINEID ,");
            sb.AppendLine("        E.FSUBMATERIALID ,");
            sb.AppendLine("        E.FSUBBASEUNITID ;");
            //实际用量=标准用量
            sb.AppendFormat(" update {0} set ACTUALQTY= STANDARDQTY;", substituteMaterialTableName);
            DBUtils.ExecuteWithTime(ctx, sb.ToString(), null, 0);
        }
    }
}
