/*
 * Checks the lot, production date and expiry date entered on the entity rows of a bill against
 * material and lot master data. Validate copies each entity's lot number, stock org, material,
 * both dates and its entity, row and sub-row indexes into a temporary table made for this call. It
 * then runs three SQL checks that join this table to the material, material stock and lot master
 * tables. Each check reads back the offending rows, finds the entities with the same three indexes
 * and adds an error to each. The helpers share the context and table name through fields, so
 * Validate sets both first and releases the table last.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Contracts;
using Kingdee.BOS.Core;
using Kingdee.BOS.Util;
using Kingdee.BOS.Core.Validation;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Resource;
using Kingdee.BOS.Core.Util;

namespace IxbeNo.DE.App.CentralDistribution.ServicePlugIn.Validators
{
    /// <summary>
    /// 批号录入校验器
    /// </summary>
    public class LotInputValidator : AbstractValidator
    {
        /// <summary>
        /// Context captured by Validate; every helper reads it instead of taking a parameter, so
        /// the helpers work only after Validate has assigned it.
        /// </summary>
        private Context _ctx = null;
        /// <summary>
        /// Temporary table name for the current Validate call; it is created, filled, queried and
        /// released within that call.
        /// </summary>
        private String _tmpTableName = null;
        /// <summary>
        /// 业务对象定义
        /// </summary>
        public BusinessInfo BusinessInfo { get; set; }
        /// <summary>
        /// 批号字段
        /// </summary>
        public LotField LotField { get; set; }
        /// <summary>
        /// 生产日期字段
        /// </summary>
        public DateField ProduceDateField { get; set; }
        /// <summary>
        /// 失效日期字段
        /// </summary>
        public DateField ExpiryDateField { get; set; }
        /// <summary>
        /// 可用的状态
        /// </summary>
        public List<string> UseableStatus { get; set; }
        /// <summary>
        /// 是否自动新建
        /// </summary>
        public bool AutoCreateNew { get; set; }

        public override void Validate(ExtendedDataEntity[] dataEntities, ValidateContext validateContext, Context ctx)
        {
            this._ctx = ctx;

            // Without a lot field bound to both a material key and an org key the rows cannot be
            // tied to lot master data, so nothing is checked and no temporary table is made.
            if (this.LotField == null
                || string.IsNullOrWhiteSpace(this.LotField.ControlFieldKey)
                || string.IsNullOrWhiteSpace(this.LotField.OrgFieldKey))
            {
                return;
            }

            IDBService dbService = Kingdee.BOS.App.ServiceHelper.GetService<IDBService>();
            this._tmpTableName = dbService.CreateTemporaryTableName(ctx);

            // The table must exist before the inserts, and the inserts must finish before the
            // three checks, because every check reads only this table.
            this.CreateTemporaryTable(this._tmpTableName);
            this.CreateTableAndFillData(dataEntities, validateContext);

            // The three checks are independent, so one row can collect errors from more than one
            // of them.
            this.GetLotMustInputErrs(dataEntities, validateContext);
            this.GetExpiryMustInputErrs(dataEntities, validateContext);
            this.GetExpiryDiffErrs(dataEntities, validateContext);

            // Releases the temporary table name once all three checks have read it.
            dbService.DeleteTemporaryTableName(this._ctx, new string[] { this._tmpTableName });
        }

        /// <summary>
        /// 创建临时表
        /// </summary>
        /// <param name="tmpTableName"></param>
        private void CreateTemporaryTable(string tmpTableName)
        {
            // The columns mirror the parameters bound per entity in CreateTableAndFillData; the
            // three index columns are the only link back to the entities.
            StringBuilder sqlStr = new StringBuilder();
            sqlStr.AppendFormat("CREATE TABLE {0} ( ", tmpTableName);
            sqlStr.AppendLine("  FLOT NVARCHAR(255), ");
            sqlStr.AppendLine("  FSTOCKORGID INT ,");
            sqlStr.AppendLine("  FMATERIALID INT ,");
            sqlStr.AppendLine("  FPRODUCEDATE DATETIME ,");
            sqlStr.AppendLine("  FEXPIRYDATE DATETIME ,");
            sqlStr.AppendLine("  FENTITYINDEX INT ,");
            sqlStr.AppendLine("  FROWINDEX INT ,");
            sqlStr.AppendLine("  FSUBROWINDEX INT ) ");

            // Suppressing the ambient transaction keeps the CREATE TABLE out of any transaction
            // the calling operation has open; Complete marks the scope done before it is disposed.
            using (KDTransactionScope scope = new KDTransactionScope(System.Transactions.TransactionScopeOption.Suppress))
            {
                DBUtils.Execute(this._ctx, sqlStr.ToString());

                scope.Complete();
            }
        }

        /// <summary>
        /// 创建临时表和填充数据
        /// </summary>
        /// <param name="dataEntities"></param>
        /// <param name="validateContext"></param>
        private void CreateTableAndFillData(ExtendedDataEntity[] dataEntities, ValidateContext validateContext)
        {
            // Builds one parameterized insert per entity and sends them all in one batch; the SQL
            // text is shared and only the parameters change.
            List<SqlObject> sqlObjs = new List<SqlObject>();
            List<SqlParam> parms;
            StringBuilder sqlInsert = new StringBuilder();
            // 构造插入临时表的SQL语句
            sqlInsert.AppendFormat("INSERT INTO {0} (FLOT,FSTOCKORGID,FMATERIALID,", this._tmpTableName);
            sqlInsert.AppendLine("FPRODUCEDATE,FEXPIRYDATE,FENTITYINDEX,FROWINDEX,FSUBROWINDEX) ");
            sqlInsert.Append(" VALUES (@Lot,@StockOrg,@Material,@ProduceDate,@ExpiryDate");
            sqlInsert.Append(",@EntityIndex,@RowIndex,@SubRowIndex);");

            string sqlInsertStr = sqlInsert.ToString();

            // The expression paths read the Id property of the material (control field) value and
            // of the org field value.
            string materialIdField = this.LotField.ControlFieldKey + ".Id";
            string stockOrgIdField = this.LotField.OrgFieldKey + ".Id";
            object value = null;
            long longValue = 0;
            SqlParam parm;

            foreach (ExtendedDataEntity dataEntity in dataEntities)
            {
                parms = new List<SqlParam>();

                // The lot text is read straight from the entity through the field's text property;
                // the other values go through the expression parser with BusinessInfo and the
                // validator's EntityKey.
                value = this.LotField.TextDynamicProperty.GetValue(dataEntity.DataEntity);
                parm = new SqlParam("@Lot", System.Data.DbType.String, value);
                parms.Add(parm);

                value = CalcExprParser.GetExpressionValue(dataEntity.DataEntity, this.BusinessInfo, this.EntityKey, this._ctx, stockOrgIdField);
                // TryParse leaves 0 when the text is not a number, e.g. "1001" gives 1001 and ""
                // gives 0. A material Id of 0 matches no material, so the row drops out of all
                // three checks; an org Id of 0 matches no lot master row.
                long.TryParse(value.ToString(), out longValue);
                parm = new SqlParam("@StockOrg", System.Data.DbType.Int64, longValue);
                parms.Add(parm);

                value = CalcExprParser.GetExpressionValue(dataEntity.DataEntity, this.BusinessInfo, this.EntityKey, this._ctx, materialIdField);
                long.TryParse(value.ToString(), out longValue);
                parm = new SqlParam("@Material", System.Data.DbType.Int64, longValue);
                parms.Add(parm);

                // Dates go in as the expression returns them; the expiry checks test these columns
                // with IS NULL and compare them with the lot master dates.
                value = CalcExprParser.GetExpressionValue(dataEntity.DataEntity, this.BusinessInfo, this.EntityKey, this._ctx, this.ProduceDateField.Key);
                parm = new SqlParam("@ProduceDate", System.Data.DbType.DateTime, value);
                parms.Add(parm);

                value = CalcExprParser.GetExpressionValue(dataEntity.DataEntity, this.BusinessInfo, this.EntityKey, this._ctx, this.ExpiryDateField.Key);
                parm = new SqlParam("@ExpiryDate", System.Data.DbType.DateTime, value);
                parms.Add(parm);

                // Entity, row and sub-row indexes are stored so each result row can be mapped back
                // to the entity it came from.
                parm = new SqlParam("@EntityIndex", System.Data.DbType.Int32, dataEntity.DataEntityIndex);
                parms.Add(parm);

                parm = new SqlParam("@RowIndex", System.Data.DbType.Int32, dataEntity.RowIndex);
                parms.Add(parm);

                parm = new SqlParam("@SubRowIndex", System.Data.DbType.Int32, dataEntity.SubRowIndex);
                parms.Add(parm);

                sqlObjs.Add(new SqlObject(sqlInsertStr, parms));
            }

            DBUtils.ExecuteBatch(this._ctx, sqlObjs);
        }

        /// <summary>
        /// 获取批必录错误集合
        /// </summary>
        private void GetLotMustInputErrs(ExtendedDataEntity[] dataEntities, ValidateContext validateContext)
        {
            // Finds rows of batch-managed materials whose lot is blank or, depending on the
            // settings, missing from the lot master or in a status outside UseableStatus.
            StringBuilder sqlStr = new StringBuilder();
            sqlStr.AppendFormat("SELECT T1.*,T2.FNUMBER AS FMATNUMBER,TML.FNAME AS FMATNAME FROM {0} T1 ", this._tmpTableName);
            sqlStr.AppendFormat(" LEFT JOIN {0} T2 ", "T_BD_MATERIAL");
            sqlStr.AppendLine(" ON T1.FMATERIALID = T2.FMATERIALID ");
            // The inner join to material stock drops rows whose material is unknown or has no
            // stock record, so those rows are never flagged.
            sqlStr.AppendFormat(" INNER JOIN {0} T3 ", "T_BD_MATERIALSTOCK");
            sqlStr.AppendLine(" ON T2.FMATERIALID = T3.FMATERIALID ");
            sqlStr.AppendFormat(" LEFT JOIN {0} TML ", "T_BD_MATERIAL_L");
            sqlStr.AppendFormat(" ON T2.FMATERIALID = TML.FMATERIALID AND TML.FLOCALEID = {0} ", this._ctx.UserLocale.LCID);
            // A lot master row matches only on the same lot number, the material's master Id, the
            // material's use org and the row's stock org. The left join keeps rows with no
            // matching lot so the conditions below can test for that.
            sqlStr.AppendFormat(" LEFT JOIN {0} T4 ", "T_BD_LOTMASTER");
            sqlStr.AppendLine(" ON T1.FLOT = T4.FNUMBER ");
            sqlStr.AppendLine(" AND T2.FMASTERID = T4.FMATERIALID AND T2.FUSEORGID = T4.FUSEORGID ");
            sqlStr.AppendLine(" AND T1.FSTOCKORGID = T4.FUSEORGID ");
            sqlStr.AppendLine(" WHERE ISNULL(T3.FISBATCHMANAGE, '') = '1' ");
            // LTRIM plus LEN treats a lot made only of spaces as blank, since SQL Server's LEN
            // also ignores trailing spaces.
            sqlStr.AppendLine(" AND ( LEN(LTRIM(ISNULL(T1.FLOT, ''))) = 0  ");
            // When lots may be created automatically, a lot missing from the master is not an
            // error by itself.
            if (this.AutoCreateNew == false)
            {
                sqlStr.AppendLine(" OR ISNULL(T4.FLOTID, 0) = 0  ");
            }

            if (this.UseableStatus != null && this.UseableStatus.Count > 0)
            {
                // Each status is quoted with single quotes doubled, e.g. A and B'C give NOT IN
                // ('A','B''C'). A lot missing from the master counts as status N, so with
                // AutoCreateNew true and UseableStatus of only A, a new lot is still flagged.
                sqlStr.AppendFormat(" OR ISNULL(T4.FLOTSTATUS, 'N') NOT IN ('{0}') ",
                    string.Join("','", this.UseableStatus.Select(s => s == null ? s : s.Replace("'", "''"))));
            }
            // Closes the OR group opened after the batch-managed test, so every alternative
            // applies only to batch-managed materials.
            sqlStr.AppendLine(" )");

            using (IDataReader reader = DBUtils.ExecuteReader(this._ctx, sqlStr.ToString()))
            {
                IEnumerable<ExtendedDataEntity> matchRows = null;
                ValidationErrorInfo errInfo;
                while (reader.Read())
                {
                    // Results are matched back on all three indexes; if several entities share
                    // them, each one gets its own error.
                    matchRows = dataEntities.Where(p => p.DataEntityIndex == Convert.ToInt32(reader["FENTITYINDEX"]) &&
                         p.RowIndex == Convert.ToInt32(reader["FROWINDEX"]) && p.SubRowIndex == Convert.ToInt32(reader["FSUBROWINDEX"]));

                    if (matchRows != null && matchRows.Count() > 0)
                    {
                        foreach (ExtendedDataEntity dataEntity in matchRows)
                        {
                            // The message shows RowIndex plus one, so RowIndex 0 reads as entry 1,
                            // together with the material number, its name in the user's locale and
                            // the lot field name.
                            errInfo = new ValidationErrorInfo("",
                                dataEntity.DataEntity["Id"].ToString(), dataEntity.DataEntityIndex, dataEntity.RowIndex,
                                "LotMustInptValidate01",
                                string.Format(ResManager.LoadKDString("第{0}条分录物料【{1}{2}】启用批号管理，{3}字段没有录入或状态不正确", "016009000000908", Kingdee.BOS.Resource.SubSystemType.SCM),
                                   dataEntity.RowIndex + 1, reader["FMATNUMBER"].ToString(),
                                   reader["FMATNAME"].ToString(), this.LotField.Name), "",
                                ErrorLevel.Error);

                            validateContext.AddError(dataEntity.DataEntity, errInfo);
                        }
                    }
                }

                reader.Close();
            }
        }

        /// <summary>
        /// 获取保质期录入错误
        /// </summary>
        /// <param name="dataEntities"></param>
        /// <param name="validateContext"></param>
        private void GetExpiryMustInputErrs(ExtendedDataEntity[] dataEntities, ValidateContext validateContext)
        {
            // Flags rows of materials under shelf-life control that lack a production date or an
            // expiry date.
            StringBuilder sqlStr = new StringBuilder();
            sqlStr.AppendFormat("SELECT T1.*,T2.FNUMBER AS FMATNUMBER,TML.FNAME AS FMATNAME FROM {0} T1 ", this._tmpTableName);
            sqlStr.AppendFormat(" LEFT JOIN {0} T2 ", "T_BD_MATERIAL");
            sqlStr.AppendLine(" ON T1.FMATERIALID = T2.FMATERIALID ");
            sqlStr.AppendFormat(" INNER JOIN {0} T3 ", "T_BD_MATERIALSTOCK");
            sqlStr.AppendLine(" ON T2.FMATERIALID = T3.FMATERIALID ");
            sqlStr.AppendFormat(" LEFT JOIN {0} TML ", "T_BD_MATERIAL_L");
            sqlStr.AppendFormat(" ON T2.FMATERIALID = TML.FMATERIALID AND TML.FLOCALEID = {0} ", this._ctx.UserLocale.LCID);
            // Unlike the lot check this query never looks at the lot master, so it applies whether
            // or not the lot exists.
            sqlStr.AppendLine(" WHERE ISNULL(T3.FISKFPERIOD, '') = '1' AND ");
            sqlStr.Append(" (T1.FPRODUCEDATE IS NULL OR T1.FEXPIRYDATE IS NULL ) ");
            using (IDataReader reader = DBUtils.ExecuteReader(this._ctx, sqlStr.ToString()))
            {
                IEnumerable<ExtendedDataEntity> matchRows = null;
                ValidationErrorInfo errInfo;
                while (reader.Read())
                {
                    // Same mapping as the lot check: every entity with matching entity, row and
                    // sub-row indexes is reported.
                    matchRows = dataEntities.Where(p => p.DataEntityIndex == Convert.ToInt32(reader["FENTITYINDEX"]) &&
                         p.RowIndex == Convert.ToInt32(reader["FROWINDEX"]) && p.SubRowIndex == Convert.ToInt32(reader["FSUBROWINDEX"]));

                    if (matchRows != null && matchRows.Count() > 0)
                    {
                        foreach (ExtendedDataEntity dataEntity in matchRows)
                        {
                            errInfo = new ValidationErrorInfo("",
                                dataEntity.DataEntity["Id"].ToString(), dataEntity.DataEntityIndex, dataEntity.RowIndex,
                                "ExpiryMustInptValidate01",
                                string.Format(ResManager.LoadKDString("第{0}条分录物料【{1}{2}】启用保质期管理，必须录入{3}和{4}", "016009000000909", Kingdee.BOS.Resource.SubSystemType.SCM),
                                dataEntity.RowIndex + 1, reader["FMATNUMBER"].ToString(),
                                reader["FMATNAME"].ToString(), this.ProduceDateField.Name,
                                this.ExpiryDateField.Name), "",
                                ErrorLevel.Error);

                            validateContext.AddError(dataEntity.DataEntity, errInfo);
                        }
                    }
                }

                reader.Close();
            }
        }

        /// <summary>
        /// 获取保质期差异错误
        /// </summary>
        /// <param name="dataEntities"></param>
        /// <param name="validateContext"></param>
        private void GetExpiryDiffErrs(ExtendedDataEntity[] dataEntities, ValidateContext validateContext)
        {
            // Flags rows whose lot already exists in the lot master with different dates, when the
            // material is batch managed, under shelf-life control and keeps its dates as part of
            // the lot.
            StringBuilder sqlStr = new StringBuilder();
            sqlStr.AppendFormat("SELECT T1.*,T2.FNUMBER AS FMATNUMBER,TML.FNAME AS FMATNAME FROM {0} T1 ", this._tmpTableName);
            sqlStr.AppendFormat(" LEFT JOIN {0} T2 ", "T_BD_MATERIAL");
            sqlStr.AppendLine(" ON T1.FMATERIALID = T2.FMATERIALID ");
            sqlStr.AppendFormat(" INNER JOIN {0} T3 ", "T_BD_MATERIALSTOCK");
            sqlStr.AppendLine(" ON T2.FMATERIALID = T3.FMATERIALID ");
            sqlStr.AppendFormat(" LEFT JOIN {0} TML ", "T_BD_MATERIAL_L");
            sqlStr.AppendFormat(" ON T2.FMATERIALID = TML.FMATERIALID AND TML.FLOCALEID = {0} ", this._ctx.UserLocale.LCID);
            // The inner join means rows whose lot is not yet in the master are never compared.
            sqlStr.AppendFormat(" INNER JOIN {0} T4 ", "T_BD_LOTMASTER");
            sqlStr.AppendLine(" ON T1.FLOT = T4.FNUMBER ");
            sqlStr.AppendLine(" AND T2.FMASTERID = T4.FMATERIALID AND T2.FUSEORGID = T4.FUSEORGID ");
            sqlStr.AppendLine(" AND T1.FSTOCKORGID = T4.FUSEORGID ");
            sqlStr.Append(" WHERE T3.FISBATCHMANAGE = '1' AND T3.FISKFPERIOD = '1' ");
            sqlStr.AppendLine(" AND T3.FISEXPPARTOFLOT = '1' ");
            // A NULL date on either side makes the comparison unknown, so missing dates are not
            // reported here; the previous check covers those for shelf-life materials.
            sqlStr.Append(" AND (T1.FPRODUCEDATE <> T4.FPRODUCEDATE ");
            sqlStr.AppendLine("OR T1.FEXPIRYDATE <> T4.FEXPIRYDATE) ");

            using (IDataReader reader = DBUtils.ExecuteReader(this._ctx, sqlStr.ToString()))
            {
                IEnumerable<ExtendedDataEntity> matchRows = null;
                ValidationErrorInfo errInfo;
                while (reader.Read())
                {
                    matchRows = dataEntities.Where(p => p.DataEntityIndex == Convert.ToInt32(reader["FENTITYINDEX"]) &&
                         p.RowIndex == Convert.ToInt32(reader["FROWINDEX"]) && p.SubRowIndex == Convert.ToInt32(reader["FSUBROWINDEX"]));

                    if (matchRows != null && matchRows.Count() > 0)
                    {
                        foreach (ExtendedDataEntity dataEntity in matchRows)
                        {
                            // The message names the entry and the material but not the dates that
                            // differ.
                            errInfo = new ValidationErrorInfo("",
                                dataEntity.DataEntity["Id"].ToString(), dataEntity.DataEntityIndex, dataEntity.RowIndex,
                                "ExpiryDiffValidate01",
                                string.Format(ResManager.LoadKDString("第{0}条分录,物料【{1}{2}】,保质期作为批号附属信息，批号主档已存在。", "016009000000910", Kingdee.BOS.Resource.SubSystemType.SCM), dataEntity.RowIndex + 1, reader["FMATNUMBER"].ToString(),
                                        reader["FMATNAME"].ToString()), "",
                                ErrorLevel.Error);

                            validateContext.AddError(dataEntity.DataEntity, errInfo);
                        }
                    }
                }

                reader.Close();
            }
        }
    }
}
