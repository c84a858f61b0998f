/*
 * Synchronises batches of POS bills into a cloud SQL Server database by comparing the bills' table
 * rows with what the cloud already holds and running the resulting insert, update and delete
 * statements. BillBatchMergeInsUpdDel drives the flow: it reads every bill table's key columns
 * from the server task list, then for each batch turns the bill rows into deduplicated key tables
 * (BillDataToPKTable), fetches the matching cloud rows in one multi-statement query
 * (PKTableQueryCloudExistBill), and builds one SQL batch per bill (PosCloudBillCompare). Only
 * after all batches have been compared does BIllMerger run the bills' SQL, and a state per bill is
 * then reported. Values are either inlined as quoted literals or bound as SqlParameters, chosen by
 * FunIsValueType and CheckSqlKeyWords, while CompareObjectValue decides key matches and changed
 * columns.
 */
using IxbeNo.DE.Command;
using IxbeNo.DE.Exchange.ExchangeStatePool;
using IxbeNo.DE.Exchange.Model;
using IxbeNo.DE.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using IxbeNo.DE.Exchange.DBAdapter;

namespace IxbeNo.DE.Exchange.Data.UpDeal_Process
{
    /// <summary>
    /// Holds no instance state; the static fields are lookup data, and per-call dictionaries are
    /// handed from method to method within one BillBatchMergeInsUpdDel call.
    /// </summary>
    public class PosBillDBMerge
    {
        /// <summary>
        /// Action that selects a table's merge task and, on a bill detail, means insert-or-update;
        /// it is matched case-insensitively everywhere.
        /// </summary>
        static string Action_Other = "Other";
        /// <summary>
        /// Detail action that produces a DELETE, and only when the row already exists in the cloud.
        /// </summary>
        static string Action_Delete = "Delete";

        /// <summary>
        /// The seven bill tables; each must have an 'Other' task in the list passed to
        /// BillBatchMergeInsUpdDel or the whole call throws before any batch runs.
        /// </summary>
        static string[] pos_billTableName = new string[]{ "POS_BILLINFO",
                "POS_BILL",
                "POS_BILLFOOD",
                "POS_BILLFOODFEEL",
                "POS_BILLINVOICE",
                "POS_BILLSTATE",
        "POS_BILLBALANCE"};

        /// <summary>
        /// Builds a SET-style list such as " Amount = '12.5' , Note = 'it''s' " from every column
        /// of a row, doubling single quotes; DBNull becomes an empty quoted string.
        /// </summary>
        static Func<DataRow, string> tmpFunc1 = (dr) =>
        {
            List<string> columnsValueList = new List<string>();
            foreach (DataColumn dc in dr.Table.Columns)
            {
                columnsValueList.Add(string.Format(" {0} = '{1}' ", dc.ColumnName, Convert.ToString(dr[dc.ColumnName]).Replace("'", "''")));
            }
            return string.Join(",", columnsValueList);
        };

        /// <summary>
        /// Turns one key row into a single-row SELECT aliased by key column names, e.g. keys K1 =
        /// 101 and K2 = ' 7' give " select  '101' K1 , '7' K2 "; values are trimmed and single
        /// quotes doubled. PKTableQueryCloudExistBill joins these with union All into a CTE.
        /// </summary>
        static Func<DataRow, DataColumn[], string> tmpFunc = (dr, pKeys) =>
        {
            List<object> pks = new List<object>();
            foreach (DataColumn pk in pKeys)
            {
                pks.Add(string.Format(" '{0}' {1} ", dr[pk.ColumnName].ToString().Trim().Replace("'", "''"), pk.ColumnName));
            }
            return " select " + string.Join(",", pks);
        };

        //是否值类型
        static Func<DataColumn, bool> FunIsValueType = (dc) =>
        {
            // Returns true only when the column's declared type is one of the listed numeric,
            // Boolean, DateTime, Guid or Char types; string, byte[] and every other type give
            // false. Callers inline values of these types as quoted literals without the keyword
            // check, so a DateTime, for instance, is written in Convert.ToString's current-culture
            // format.
            string dtype = dc.DataType.FullName;
            bool IsvalueType = false;

            switch (dtype)
            {
                case "System.Int16":
                    IsvalueType = true;
                    break;
                case "System.Int32":
                    IsvalueType = true;
                    break;
                case "System.Int64":
                    IsvalueType = true;
                    break;
                case "System.Boolean":
                    IsvalueType = true;
                    break;
                case "System.Byte":
                    IsvalueType = true;
                    break;
                case "System.DateTime":
                    IsvalueType = true;
                    break;
                case "System.Decimal":
                    IsvalueType = true;
                    break;
                case "System.Double":
                    IsvalueType = true;
                    break;
                case "System.Guid":
                    IsvalueType = true;
                    break;
                case "System.SByte":
                    IsvalueType = true;
                    break;
                case "System.Single":
                    IsvalueType = true;
                    break;
                case "System.UInt16":
                    IsvalueType = true;
                    break;
                case "System.UInt32":
                    IsvalueType = true;
                    break;
                case "System.UInt64":
                    IsvalueType = true;
                    break;
                case "System.Char":
                    IsvalueType = true;
                    break;
            }

            return IsvalueType;
        };


        /// <summary>
        /// pos版账单批量增,删,改操作
        /// </summary>
        /// <param name="dbId">云端DB标识</param>
        /// <param name="listPosBillData">pos账单(上限200)</param>
        /// <param name="listTask">服务器任务列表</param>
        /// <param name="billExchangeStates">账单同步状态列表</param>
        public static void BillBatchMergeInsUpdDel(string dbId,
                                                  List<PosBillData> listPosBillData,
                                                  List<ExChangeDataDTS> listTask,
                                                  out List<BillExchangeState> billExchangeStates,
                                                  int perSize = 200)
        {
            // Stays null if the method throws before the merge phase below.
            billExchangeStates = null;
            Console.WriteLine("BillBatchMergeInsUpdDel:"+DateTime.Now.ToString());
            // Without tasks no table's key columns are known, so nothing could be matched.
            if (listTask == null || listTask.Count <= 0)
            {
                throw new ArgumentException("获取服务器任务列表为空");
            }

            // Case-insensitive, so detail TableName values match whatever their casing;
            // BillDataToPKTable and PosCloudBillCompare both look tables up in this map.
            Dictionary<string, string[]> dicTableNamePK = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

            foreach (string table in pos_billTableName)
            {
                // Only the task with action 'Other' supplies the key list; Ftask_Table_PK is split
                // on commas, e.g. "BillID,SeqNo" gives the two key columns BillID and SeqNo.
                ExChangeDataDTS task = listTask.Find(p => table.Equals(p.Ftask_Table, StringComparison.OrdinalIgnoreCase)
                                    && Action_Other.Equals(p.Ftask_Action, StringComparison.OrdinalIgnoreCase));
                if (task == null)
                {
                    throw new Exception(string.Format("获取服务器任务表{0}为空", table));
                }
                dicTableNamePK[table] = task.Ftask_Table_PK.Split(new char[] { ',' });
            }

            // Gathers one entry per bill across all batches; no SQL is executed until every batch
            // has been compared.
            List<BillMergeEventArgs> listBillMerge = new List<BillMergeEventArgs>();
            int count = listPosBillData.Count;
            // Ceiling division: 450 bills with perSize 200 give 450 % 200 = 50, so 2 + 1 = 3
            // batches of 200, 200 and 50. Zero bills give no batches and an empty state list;
            // perSize must be positive or the modulo throws.
            int batchCount = count % perSize == 0 ? count / perSize : (count / perSize + 1);


            for (int i = 0; i < batchCount; i++)
            {
                // Each batch is queried and compared on its own, so one cloud query carries at
                // most perSize bills' keys.
                var listPos = listPosBillData.Skip(i * perSize).Take(perSize).ToList();
                //获取pk table
                Dictionary<string, DataTable> dicTableNamePkTable = BillDataToPKTable(listPos, dicTableNamePK);

                //查询当前账单是否存在
                Dictionary<string, DataTable> dicTableNameCloudBillInfo = PKTableQueryCloudExistBill(dbId,
                    dicTableNamePkTable);

                // Key tables only serve to build the query; comparison reads the cloud result
                // tables, so these are released first.
                foreach (string tableName in dicTableNamePkTable.Keys.ToArray())
                {
                    dicTableNamePkTable[tableName].Dispose();
                    dicTableNamePkTable[tableName] = null;
                }
                dicTableNamePkTable.Clear();

                //确认增,删,改
                PosCloudBillCompare(listPos, dicTableNameCloudBillInfo, dicTableNamePK, ref listBillMerge);

                // PosCloudBillCompare removes matched rows from these tables, so they are spent
                // after comparison and are released per batch.
                foreach (string tableName in dicTableNameCloudBillInfo.Keys.ToArray())
                {
                    dicTableNameCloudBillInfo[tableName].Dispose();
                    dicTableNameCloudBillInfo[tableName] = null;
                }
                dicTableNameCloudBillInfo.Clear();
            }
            
           
            //合并数据
            billExchangeStates = new List<BillExchangeState>();
            // Runs the bills in collection order; a failure in one bill is recorded on its entry
            // and the rest still run.
            foreach (var billMergeEventArgs in listBillMerge)
            {
                BIllMerger(dbId, billMergeEventArgs);
                // Bills are found by BillID, so with duplicate BillIDs every entry reports the
                // first match's MD5, SeqUID and ShopDay; an entry whose BillID isn't found adds no
                // state.
                PosBillData posBill = listPosBillData.Find(p => p.BillID == billMergeEventArgs.BillID);
                if (posBill != null)
                {
                    BillExchangeState billExchangeState = new BillExchangeState()
                    {
                        BillID = billMergeEventArgs.BillID,
                        Msg = billMergeEventArgs.Error == null ? string.Empty : billMergeEventArgs.Error.Message,
                        Status = billMergeEventArgs.Status,
                        BillMD5 = posBill.BillMD5,
                        SeqUID = posBill.SeqUID,
                        ShopDay = posBill.ShopDay
                    };
                    billExchangeStates.Add(billExchangeState);
                }
            }
        }

        /// <summary>
        /// 账单合并
        /// </summary>
        /// <param name="dbId"></param>
        /// <param name="billMergeEventArgs"></param>
        private static void BIllMerger(string dbId, BillMergeEventArgs billMergeEventArgs)
        {
            // Bills already marked Error during comparison are not executed; a bill with no
            // generated SQL becomes Empty; otherwise all of its statements run as one command
            // whose return code becomes the status. Exceptions are logged and stored on the entry
            // rather than thrown, so the caller still reports the bill.
            try
            {
                if (billMergeEventArgs.Status == ReturnCode.Error)
                {
                    return;
                }
                if (billMergeEventArgs.SqlObjectInfo == null)
                {
                    billMergeEventArgs.Status = ReturnCode.Empty;
                    return;
                }
                // The whole multi-statement batch and its @Column_n parameters go in one
                // SqlCommand, run through the command pool for dbId with ExecCmd_NoTran.
                SqlCommand sqlcmd = new SqlCommand(billMergeEventArgs.SqlObjectInfo.Sql);
                sqlcmd.Parameters.AddRange(billMergeEventArgs.SqlObjectInfo.Param.ToArray());
                billMergeEventArgs.Status = DBCmdPoolFactory.GetDBCmdPool(dbId).ExecCmd_NoTran(sqlcmd);
                return;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("DealPosBillDataV2_Process", string.Format("PosBillDBMerge.BIllMerger.ex:{0}", ex));
                billMergeEventArgs.Status = ReturnCode.Error;
                billMergeEventArgs.Error = ex;
                return;
            }
        }

        /// <summary>
        /// 获取pos账单 用于判断存在的pk
        /// </summary>
        /// <param name="listPosBillData"></param>
        /// <param name="dicTableNamePK"></param>
        /// <returns></returns>
        public static Dictionary<string, DataTable> BillDataToPKTable(List<PosBillData> listPosBillData,
            Dictionary<string, string[]> dicTableNamePK)
        {
            // Builds one key table per bill table across all bills of the batch; a table gets an
            // entry only if some detail for it is in the key map and carries every key column, so
            // tables absent from the batch are not queried.
            Dictionary<string, DataTable> dicTableNamePkTable = new Dictionary<string, DataTable>(StringComparer.OrdinalIgnoreCase);
            foreach (PosBillData posBillData in listPosBillData)
            {
                foreach (BillDetailInfo billInfo in posBillData.BillInfo)
                {
                    //原始值不一定是string类型 需要特殊处理
                    if (dicTableNamePK.Keys.Contains(billInfo.TableName))
                    {
                        string[] pkinfo = dicTableNamePK[billInfo.TableName];
                        // A detail missing any key column is skipped, so its rows are not looked
                        // up in the cloud.
                        if (pkinfo.Any(pk => !billInfo.Data.Columns.Contains(pk)))
                        {
                            continue;
                        }
                        if (!dicTableNamePkTable.Keys.Contains(billInfo.TableName))
                        {
                            // DataColumn(name) creates string columns, so key values are stored in
                            // string form whatever their original type.
                            DataTable pkDt = new DataTable();
                            DataColumn[] dcs = new DataColumn[pkinfo.Length];
                            for (int i = 0; i < pkinfo.Length; i++)
                            {
                                dcs[i] = new DataColumn(pkinfo[i]);
                            }
                            pkDt.Columns.AddRange(dcs);
                            dicTableNamePkTable[billInfo.TableName] = pkDt;
                            // Setting PrimaryKey makes the key columns unique and non-null, so
                            // Rows.Add below throws for a key already seen in this batch or for a
                            // DBNull key value.
                            dicTableNamePkTable[billInfo.TableName].PrimaryKey = dcs;
                        }

                        DataTable dt = dicTableNamePkTable[billInfo.TableName];
                        foreach (DataRow dr in billInfo.Data.Rows)
                        {
                            // Copies only the key columns, looked up by name in the detail row.
                            DataRow ndr = dt.NewRow();
                            //列要拿pk表的
                            foreach (DataColumn pkdc in dt.Columns)
                            {
                                ndr[pkdc.ColumnName] = dr[pkdc.ColumnName];
                            }
                            // The swallowed exception drops the row, so the same BillID appearing
                            // in two bills' POS_BILL details leaves one key row and the CTE lists
                            // it once.
                            try
                            {
                                dt.Rows.Add(ndr);
                            }
                            catch (Exception)
                            {
                                //这里不需要处理 pk有重复的情况
                            }
                        }
                    }
                }
            }
            return dicTableNamePkTable;
        }

        /// <summary>
        ///  (将表数据转换成pk表)查询出云端账单的pk数据
        /// </summary>
        /// <param name="dbId"></param>
        /// <param name="dicTableNamePkTable"></param>
        /// <returns></returns>
        public static Dictionary<string, DataTable> PKTableQueryCloudExistBill(string dbId,
            Dictionary<string, DataTable> dicTableNamePkTable)
        {
            //云端账单 含pk的数据
            DataTable pkTable = null;
            StringBuilder onSb = null;
            StringBuilder queryCloudBillStr = new StringBuilder();
            string table = string.Empty;


            // Builds one statement per key table and sends them all in one batch, e.g. POS_BILL
            // with key BillID and keys 101, 102 gives: with T_POS_BILL as ( select '101' BillID
            // union All select '102' BillID ) select A.* from POS_BILL A with(nolock) inner join
            // T_POS_BILL on A.BillID =T_POS_BILL.BillID ;
            foreach (string tableName in dicTableNamePkTable.Keys)
            {
                pkTable = dicTableNamePkTable[tableName];

                // The T_ name serves both as the CTE and as the qualifier in the ON clause.
                table = string.Format("T_{0}", tableName);

                onSb = new StringBuilder();
                onSb.AppendFormat("inner join {0} on ", table);
                // Joins on every key column with AND, e.g. keys K1, K2 give A.K1 =T_X.K1  and A.K2
                // =T_X.K2.
                for (int i = 0; i < pkTable.PrimaryKey.Length; i++)
                {
                    onSb.AppendFormat("A.{0} ={1}.{0} ", pkTable.PrimaryKey[i].ColumnName, table);
                    if (i != pkTable.PrimaryKey.Length - 1)
                    {
                        onSb.Append(" and ");
                    }
                }
                DataRow[] drs = dicTableNamePkTable[tableName].Select();
                // An empty key table still needs a valid CTE, so it becomes a select of empty
                // strings filtered by where 1 = 0, which returns no rows yet keeps one result set
                // per key table.
                IEnumerable<string> els = drs.Length > 0
                    ? drs.Select(row => tmpFunc(row, dicTableNamePkTable[tableName].PrimaryKey))
                    : new string[] { " select " + string.Join(",", dicTableNamePkTable[tableName].PrimaryKey.Select(pk => string.Format(" '' {0} ", pk.ColumnName))) + " where 1 = 0 " };
                string withstr = string.Format("with {0}\r\nas\r\n(\r\n    {1}\r\n)", table, string.Join(" union All ", els.ToArray()));
                // Each statement ends with ';', which T-SQL needs before the next WITH;
                // with(nolock) reads the cloud table without taking shared locks.
                queryCloudBillStr.AppendFormat(
                    "\r\n              --{0}\r\n                {1} \r\n                select A.* from {2} A  with(nolock) {3} ;", 
                    tableName, withstr,tableName, onSb.ToString());
            }

            DataSet cloudBI = new DataSet();
            // The DataSet gets one table per statement, in the order the statements were appended.
            int res = DBCmdPoolFactory.GetDBCmdPool(dbId).DoSelectCmd_NoTran(queryCloudBillStr.ToString(),ref cloudBI);
            // A failed query is retried once; a second failure throws out of
            // BillBatchMergeInsUpdDel before the merge phase, so no bill of any batch is merged.
            if (res == ReturnCode.Error)
            {
                res = DBCmdPoolFactory.GetDBCmdPool(dbId).DoSelectCmd_NoTran(queryCloudBillStr.ToString(),ref cloudBI);
            }
            if (res == ReturnCode.Error)
            {
                throw new Exception("获取Cloud账单数据失败");
            }

            int tableIndex = 0;
            Dictionary<string, DataTable> dicTableNameCloudBillInfo = new Dictionary<string, DataTable>(StringComparer.OrdinalIgnoreCase);
            // Enumerates the same unmodified dictionary as the loop that built the query, so
            // result set i belongs to the i-th table name.
            foreach (string tableName in dicTableNamePkTable.Keys)
            {
                dicTableNameCloudBillInfo[tableName] = cloudBI.Tables[tableIndex];
                tableIndex++;
            }

            return dicTableNameCloudBillInfo;
        }

        /// <summary>
        /// 获取pos账单 用于判断存在的pk
        /// </summary>
        /// <param name="listPosBillData"></param>
        /// <param name="dicTableNamePK"></param>
        /// <returns></returns>
        public static void PosCloudBillCompare(List<PosBillData> listPosBillData,
            Dictionary<string, DataTable> dicTableNameCloudBillInfo,
            Dictionary<string, string[]> dicTableNamePK, ref List<BillMergeEventArgs> listBillMergeEventArgs)
        {

            //云端账单列信息集合
            Dictionary<string, HashSet<string>> cloudBillColName = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
            // Records the cloud column names per table, which exist even for empty results since
            // select A.* returns the schema; only these columns are written. The HashSet is
            // case-sensitive, but the lookups below pass a comparer to LINQ's Contains, which then
            // scans the set case-insensitively.
            foreach (string tableName in dicTableNameCloudBillInfo.Keys)
            {
                cloudBillColName[tableName] = new HashSet<string>();
                for (int j = 0; j < dicTableNameCloudBillInfo[tableName].Columns.Count; j++)
                {
                    cloudBillColName[tableName].Add(dicTableNameCloudBillInfo[tableName].Columns[j].ColumnName);
                }
            }

            //比较账单
            BillMergeEventArgs billMergeEventArgs = null;
            List<string> listFileldName = new List<string>();
            // sb and listFileldName are reused per bill and cleared at its start; currtableName
            // and curraction keep the detail being processed so an error message can name it.
            StringBuilder sb = new StringBuilder();
            string currtableName = string.Empty;
            string curraction = string.Empty;
            foreach (PosBillData posBillData in listPosBillData)
            {
                try
                {
                    billMergeEventArgs = new BillMergeEventArgs() { BillID = posBillData.BillID };
                    // The counter restarts per bill, and each bill's statements run as a separate
                    // command, so names like @Note_1, @Note_2 need only be unique within one bill.
                    int paramCount = 0;
                    List<string> listFiledValue = null;
                    listFileldName.Clear();
                    
                    List<SqlParameter> listSqlParameter = new List<SqlParameter>();

                    sb.Clear();
                    foreach (BillDetailInfo bdInfo in posBillData.BillInfo)
                    {
                        currtableName = bdInfo.TableName;
                        curraction = bdInfo.Action;
                        // Indexing throws KeyNotFoundException for a detail table with no cloud
                        // result set, which the catch turns into an Error for the whole bill. The
                        // row count covers the whole batch, not this bill: when the cloud holds no
                        // rows of this table no lookup is needed and only inserts can result.
                        if (dicTableNameCloudBillInfo[bdInfo.TableName].Rows.Count <= 0)
                        {
                            // Only 'Other' details of InfoType BASIC are inserted; Delete details
                            // and other info types produce nothing when the cloud has no rows.
                            if (Action_Other.Equals(bdInfo.Action, StringComparison.OrdinalIgnoreCase) && bdInfo.InfoType == "BASIC")
                            {
                                List<string> skeys = new List<string>();
                                foreach (DataRow bdInfoRow in bdInfo.Data.Rows)
                                {
                                    if (Action_Other.Equals(bdInfo.Action, StringComparison.OrdinalIgnoreCase))
                                    {
                                        listFileldName.Clear();
                                        skeys.Clear();
                                        for (int i = 0; i < bdInfo.Data.Columns.Count; i++)
                                        {
                                            DataColumn bdInfoDataColumn = bdInfo.Data.Columns[i];
                                            // Written columns exclude RowVersion, columns the
                                            // cloud table lacks and DBNull values, so omitted
                                            // columns get the database's default or NULL.
                                            if (!"RowVersion".Equals(bdInfoDataColumn.ColumnName, StringComparison.OrdinalIgnoreCase)
                                                && cloudBillColName[bdInfo.TableName].Contains(bdInfoDataColumn.ColumnName, StringComparer.OrdinalIgnoreCase)
                                                && bdInfoRow[bdInfoDataColumn] != DBNull.Value)
                                            {
                                                listFileldName.Add(bdInfoDataColumn.ColumnName);

                                                string s = string.Empty;
                                                // Typed values and strings without any listed
                                                // keyword become literals; any other string is bound
                                                // as a parameter named @Column_n.
                                                if (FunIsValueType(bdInfoDataColumn) || !CheckSqlKeyWords(bdInfoRow[bdInfoDataColumn].ToString()))
                                                {
                                                    // Doubles are formatted with ten decimals before
                                                    // quoting, e.g. 12.5 becomes '12.5000000000', using
                                                    // the current culture's format.
                                                    s = ToSqlLiteral(bdInfoDataColumn.DataType.FullName == typeof(double).FullName ?
                                                        Convert.ToDouble(bdInfoRow[bdInfoDataColumn]).ToString("f10") :
                                                        bdInfoRow[bdInfoDataColumn]);
                                                }
                                                else
                                                {
                                                    ++paramCount;
                                                    s = string.Format("@{0}_{1}", bdInfoDataColumn.ColumnName, paramCount);
                                                    listSqlParameter.Add(new SqlParameter(s, bdInfoRow[bdInfoDataColumn]));
                                                }
                                                skeys.Add(s);
                                            }
                                        }

                                        // A row with no writable column produces no statement.
                                        if (listFileldName.Count > 0)
                                        {
                                            //Insert ...
                                            sb.AppendFormat(
                                                "Insert into {0} ( {1} ) Values ( {2} ) ;",
                                                bdInfo.TableName,
                                                string.Join(" , ", listFileldName),
                                                string.Join(" , ", skeys)
                                                );
                                        }
                                    }

                                }
                            }
                        }
                        else
                        {
                            //判断当前行数据是否已存在
                            foreach (DataRow bdInfoRow in bdInfo.Data.Rows)
                            {
                                DataRow curDataRow = null;
                                //找出对应当前云端行
                                bool equalpk = true;
                                // Linear search of the batch's cloud rows for one whose every key
                                // column equals this row's under CompareObjectValue.
                                foreach (DataRow row in dicTableNameCloudBillInfo[bdInfo.TableName].Rows)
                                {
                                    equalpk = true;
                                    foreach (string pkstr in dicTableNamePK[bdInfo.TableName])
                                    {
                                        // Cloud values are typed while POS values may not be, e.g.
                                        // a cloud long 101 and a POS string "101" match through
                                        // CompareObjectValue's string step.
                                        if (!CompareObjectValue(row[pkstr], bdInfoRow[pkstr]))
                                        {
                                            equalpk = false;
                                        }
                                    }
                                    if (equalpk)
                                    {
                                        curDataRow = row;
                                        break;
                                    }
                                }

                                listFiledValue = new List<string>();
                                if (curDataRow != null)
                                {

                                    // A delete targets only the key columns of the POS row; a
                                    // Delete for a row the cloud lacks produces nothing.
                                    if (Action_Delete.Equals(bdInfo.Action, StringComparison.OrdinalIgnoreCase))
                                    {
                                        //Delete ...
                                        foreach (string pkstr in dicTableNamePK[bdInfo.TableName])
                                        {
                                            string s = string.Empty;
                                            if (FunIsValueType(bdInfo.Data.Columns[pkstr]) || !CheckSqlKeyWords(bdInfoRow[pkstr].ToString()))
                                            {
                                                s = ToSqlLiteral(bdInfoRow[pkstr]);
                                            }
                                            else
                                            {
                                                ++paramCount;
                                                s = string.Format("@{0}_{1}", pkstr, paramCount);
                                                listSqlParameter.Add(new SqlParameter(s, bdInfoRow[pkstr]));
                                            }

                                            // Entries are padded with spaces, so joining with
                                            // "and" still gives " K1 =  '101'  and K2 = ... ".
                                            listFiledValue.Add(string.Format(" {0} = {1} ", pkstr, s));
                                        }

                                        sb.AppendFormat(
                                        " delete from {0} where {1} ;",
                                        bdInfo.TableName,
                                        string.Join("and", listFiledValue));
                                    }
                                    else if (Action_Other.Equals(bdInfo.Action, StringComparison.OrdinalIgnoreCase))
                                    {
                                        //Update ...
                                        for (int i = 0; i < bdInfo.Data.Columns.Count; i++)
                                        {
                                            DataColumn bdInfoDataColumn = bdInfo.Data.Columns[i];
                                            // Only columns whose POS value differs from the cloud
                                            // value under CompareObjectValue are set, so an
                                            // unchanged row produces no UPDATE. Doubles here go
                                            // through ToSqlLiteral's default string form rather
                                            // than the f10 form used for inserts.
                                            if (!"RowVersion".Equals(bdInfoDataColumn.ColumnName, StringComparison.OrdinalIgnoreCase)
                                                && cloudBillColName[bdInfo.TableName].Contains(bdInfoDataColumn.ColumnName, StringComparer.OrdinalIgnoreCase)
                                                && bdInfoRow[bdInfoDataColumn] != DBNull.Value
                                                && !CompareObjectValue(bdInfoRow[bdInfoDataColumn.ColumnName], curDataRow[bdInfoDataColumn.ColumnName]))
                                            {
                                                string s = string.Empty;
                                                if (FunIsValueType(bdInfoDataColumn) || !CheckSqlKeyWords(bdInfoRow[bdInfoDataColumn.ColumnName].ToString()))
                                                {
                                                    s = ToSqlLiteral(bdInfoRow[bdInfoDataColumn.ColumnName]);
                                                }
                                                else
                                                {
                                                    ++paramCount;
                                                    s = string.Format("@{0}_{1}", bdInfoDataColumn.ColumnName, paramCount);
                                                    listSqlParameter.Add(new SqlParameter(s, bdInfoRow[bdInfoDataColumn.ColumnName]));
                                                }

                                                listFiledValue.Add(string.Format(" {0} = {1} ", bdInfoDataColumn.ColumnName, s));
                                            }
                                        }
                                        if (listFiledValue.Count > 0)
                                        {
                                            // The SET list is saved before listFiledValue is
                                            // reused for the WHERE clause on the key columns.
                                            string updatecol = string.Join(" , ", listFiledValue);
                                            listFiledValue.Clear();
                                            foreach (string pkstr in dicTableNamePK[bdInfo.TableName])
                                            {
                                                string s = string.Empty;
                                                if (FunIsValueType(bdInfo.Data.Columns[pkstr]) || !CheckSqlKeyWords(bdInfoRow[pkstr].ToString()))
                                                {
                                                    s = ToSqlLiteral(bdInfoRow[pkstr]);
                                                }
                                                else
                                                {
                                                    ++paramCount;
                                                    s = string.Format("@{0}_{1}", pkstr, paramCount);
                                                    listSqlParameter.Add(new SqlParameter(s, bdInfoRow[pkstr]));
                                                }

                                                listFiledValue.Add(string.Format(" {0} = {1} ", pkstr, s));
                                            }

                                            sb.AppendFormat(
                                                " update {0} set {1} where {2} ;",
                                                bdInfo.TableName,
                                                updatecol,
                                                string.Join(" and ", listFiledValue));
                                        }
                                    }

                                    // The matched cloud row is removed, so a second POS row with
                                    // the same key in this batch no longer finds it and, if a
                                    // BASIC 'Other', becomes an insert; once the table empties,
                                    // later details take the no-rows branch.
                                    dicTableNameCloudBillInfo[bdInfo.TableName].Rows.Remove(curDataRow);

                                }
                                else
                                {
                                    // A missing row is inserted only for BASIC 'Other' details,
                                    // with the same column filter and value rules as the no-rows
                                    // branch.
                                    if (Action_Other.Equals(bdInfo.Action, StringComparison.OrdinalIgnoreCase)
                                        && bdInfo.InfoType == "BASIC")
                                    {
                                        //如果不存在就增加新行
                                        //Insert ...
                                        listFiledValue = new List<string>();
                                        listFileldName.Clear();
                                        for (int i = 0; i < bdInfo.Data.Columns.Count; i++)
                                        {
                                            DataColumn bdInfoDataColumn = bdInfo.Data.Columns[i];
                                            if (!"RowVersion".Equals(bdInfoDataColumn.ColumnName, StringComparison.OrdinalIgnoreCase)
                                                && cloudBillColName[bdInfo.TableName].Contains(bdInfoDataColumn.ColumnName, StringComparer.OrdinalIgnoreCase)
                                                && bdInfoRow[bdInfoDataColumn] != DBNull.Value)
                                            {
                                                listFileldName.Add(bdInfoDataColumn.ColumnName);
                                                string s = string.Empty;
                                                if (FunIsValueType(bdInfoDataColumn) || !CheckSqlKeyWords(bdInfoRow[bdInfoDataColumn.ColumnName].ToString()))
                                                {
                                                    s = ToSqlLiteral(bdInfoDataColumn.DataType.FullName == typeof(double).FullName ?
                                                       Convert.ToDouble(bdInfoRow[bdInfoDataColumn.ColumnName]).ToString("f10") :
                                                       bdInfoRow[bdInfoDataColumn.ColumnName]);
                                                    
                                                }
                                                else
                                                {
                                                    ++paramCount;
                                                    s = string.Format("@{0}_{1}", bdInfoDataColumn.ColumnName, paramCount);
                                                    listSqlParameter.Add(new SqlParameter(s, bdInfoRow[bdInfoDataColumn.ColumnName]));
                                                }
                                                listFiledValue.Add(s);
                                            }
                                        }
                                        if (listFileldName.Count > 0)
                                        {
                                            //Insert ...
                                            sb.AppendFormat(
                                                "Insert into {0} ( {1} ) Values ( {2} );",
                                                bdInfo.TableName,
                                                string.Join(" , ", listFileldName),
                                                string.Join(" , ", listFiledValue)
                                                );
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // A bill whose details produced nothing keeps SqlObjectInfo null, which
                    // BIllMerger reports as Empty.
                    if (sb.Length > 0)
                    {
                        billMergeEventArgs.SqlObjectInfo = new SqlObject(sb.ToString(), listSqlParameter);
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog("DealPosBillDataV2_Process", 
                        string.Format("PosBillDBMerge.PosCloudBillCompare.ex:{0}", ex));

                    // The table and action are set at the start of each detail, so the message
                    // names the detail being processed when the exception arose.
                    billMergeEventArgs.Error = new Exception(string.Format("tableName：{0},action：{1},ex:{2}", currtableName, curraction,
                             ex.Message));

                    billMergeEventArgs.Status = ReturnCode.Error;
                }
                finally
                {
                    // The bill's data is disposed whether or not comparison succeeded, and every
                    // bill gets one entry, failed ones included.
                    posBillData.Dispose();
                    listBillMergeEventArgs.Add(billMergeEventArgs);
                }
            }
        }

        /// <summary>
        /// 比较两个object值
        /// 不处理
        /// System.SByte
        /// System.UInt16
        /// System.UInt32
        /// System.UInt64
        /// System.IntPtr
        /// </summary>
        /// <param name="objA"></param>
        /// <param name="objB"></param>
        /// <returns></returns>
        public static bool CompareObjectValue(object objA, object objB)
        {
            // Equality used both for key matching and for change detection. Any null gives false,
            // even two nulls; two DBNulls are equal, and DBNull against a value is not.
            bool isEquals = false;
            if (objA == null || objB == null)
            {
                isEquals = false;
            }
            else if (objA == DBNull.Value && objB != DBNull.Value)
            {
                isEquals = false;
            }
            else if (objA != DBNull.Value && objB == DBNull.Value)
            {
                isEquals = false;
            }
            else if (objA == DBNull.Value && objB == DBNull.Value)
            {
                isEquals = true;
            }
            else if ((objA is int || objA is Int16 || objA is Int64 ||
                objA is float || objA is double || objA is decimal || objA is Byte)
                && (objB is int || objB is Int16 || objB is Int64 ||
                objB is float || objB is double || objB is decimal || objB is Byte))
            {
                // Mixed numeric types compare as decimals, e.g. int 5 and decimal 5.00m are equal;
                // Convert.ToDecimal throws OverflowException for a float or double that is NaN or
                // outside decimal's range, which reaches the caller's catch.
                if (objA.GetType() != objB.GetType())
                {
                    if (Convert.ToDecimal(objA) == Convert.ToDecimal(objB))
                    {
                        isEquals = true;
                    }
                }
                else
                {
                    // Same numeric type compares by direct unboxing, so the double sum 0.1 + 0.2
                    // and 0.3 are not equal.
                    if (objA is int)
                    {
                        if ((int)objA == (int)objB)
                        {
                            isEquals = true;
                        }
                    }
                    else if (objA is Int16)
                    {
                        if ((Int16)objA == (Int16)objB)
                        {
                            isEquals = true;
                        }
                    }
                    else if (objA is Int64)
                    {
                        if ((Int64)objA == (Int64)objB)
                        {
                            isEquals = true;
                        }
                    }
                    else if (objA is float)
                    {
                        if ((float)objA == (float)objB)
                        {
                            isEquals = true;
                        }
                    }
                    else if (objA is double)
                    {
                        if ((double)objA == (double)objB)
                        {
                            isEquals = true;
                        }
                    }
                    else if (objA is decimal)
                    {
                        if ((decimal)objA == (decimal)objB)
                        {
                            isEquals = true;
                        }
                    }
                    else if (objA is Byte)
                    {
                        if ((Byte)objA == (Byte)objB)
                        {
                            isEquals = true;
                        }
                    }
                }
            }
            else if (object.Equals(objA, objB))
            {
                // Types outside the numeric group, such as SByte, UInt32, DateTime, Guid or
                // string, fall through to Equals and then to a case-sensitive comparison of their
                // string forms, so "abc" and "ABC" differ.
                isEquals = true;
            }
            else if (string.Equals(objA.ToString(), objB.ToString()))
            {
                isEquals = true;
            }
            else
            {
                decimal temDecimalA, temDecimalB;
                // Last step for values whose strings differ: if both parse as decimal they compare
                // numerically, e.g. "1.50" and "1.5" are equal; otherwise the result stays false.
                if (decimal.TryParse(objA.ToString(), out temDecimalA) && decimal.TryParse(objB.ToString(), out temDecimalB))
                {
                    isEquals = temDecimalA == temDecimalB;
                }
            }
            return isEquals;
        }

        /// <summary>
        /// 验证是否包含SQL敏感词
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool CheckSqlKeyWords(string value)
        {
            //日期
            DateTime dt;
            // A value DateTime.TryParse accepts is never flagged, even though time strings contain
            // ':'. Otherwise any case-insensitive substring of sqlKeyWords counts, so ordinary
            // words like "Discharge" (char) or "ordered" (order) are flagged and end up as
            // parameters rather than literals; an empty string is not flagged.
            if (!DateTime.TryParse(value, out dt))
            {
                for (int i = 0; i < sqlKeyWords.Length; i++)
                {
                    if (value.IndexOf(sqlKeyWords[i], StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Wraps the text in single quotes padded by spaces and doubles embedded quotes, e.g. it's
        /// becomes ' 'it''s' '; null and DBNull become ''.
        /// </summary>
        private static string ToSqlLiteral(object value)
        {
            return string.Format(" '{0}' ", Convert.ToString(value).Replace("'", "''"));
        }

        //合并时过滤掉这些关键字
        private static readonly string[] sqlKeyWords = new string[]
        {

            "'",                    //单引号
            ";",                    //分号
            ":",                     //冒号
            "%",                    //百分号
            "@",                    //@符
            "&",             //与符
            "#",             //井号符
            "\"",            // 双引号
            "netuser",        //net自定义命令
            "exec",//存储过程
            "netlocalgroup",        //net自定义命令
            "select",
            "asc",        //MySql自定义函数
            "char",        //MySql自定义函数
            "mid",        //MySql自定义函数
            "insert",
             "order",
            "exec",
            "delete",
            "drop",
            "truncate",
            "xp_cmdshell",
            "<",
            ">"
        };

    }

    /// <summary>
    /// Per-bill result carried from comparison through execution to the reported state.
    /// </summary>
    public class BillMergeEventArgs : EventArgs
    {
        public long BillID { get; set; }
        /// <summary>
        /// Null when the bill produced no SQL; otherwise holds its statements and parameters.
        /// </summary>
        public SqlObject SqlObjectInfo { get; set; }
        /// <summary>
        /// A ReturnCode value: Error from a comparison or execution failure, Empty when there is
        /// nothing to run, or whatever ExecCmd_NoTran returned.
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// Set only on failure; its Message becomes the reported state's Msg.
        /// </summary>
        public Exception Error { get; set; }
    }
}
