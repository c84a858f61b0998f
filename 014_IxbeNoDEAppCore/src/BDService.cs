/*
 * Reads base-data settings for operators, operator groups, warehouses and stock initialisation
 * through parameterised SQL run by DBUtils against the caller's context. Each method stands alone:
 * it builds one query, binds its inputs as SqlParam values and returns a scalar, a DataTable or a
 * DynamicObjectCollection. Scalar lookups pass a fallback value (0, '0' or an empty string) that
 * stands for no matching row. Lookups by id skip the database when the id is 0.
 */
namespace IxbeNo.DE.App.Core
{
    using Kingdee.BOS.App.Data;
    using Kingdee.BOS.Orm.DataEntity;
    using Kingdee.BOS;
    using Kingdee.BOS.App;
    using Kingdee.BOS.Core;
    using Kingdee.BOS.Orm.Metadata.DataEntity;
    using IxbeNo.DE.Contracts;
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class BDService : IBDService
    {
        /// <summary>
        /// Returns the group whose membership row for this operator is flagged default ('1'). An id
        /// of 0 returns 0 without a query, and 0 also comes back when no default row exists.
        /// </summary>
        public long GetOperatorGroupIDByID(Context ctx, long id)
        {
            if (id == 0L)
            {
                return 0L;
            }
            string sSQL = "select foperatorgroupid from t_BD_OperatorGroupEntry where foperatorid = @operatorId and fisdefault = '1'";
            SqlParam param = new SqlParam("@operatorId", DbType.Int64, id);
            return DBUtils.ExecuteScalar<long>(ctx, sSQL, 0L, new SqlParam[] { param });
        }

        /// <summary>
        /// 通过操作类型及操作人员ID获取默认操作员分组
        /// </summary>
        /// <param name="ctx">上下文环境</param>
        /// <param name="id">操作人员ID</param>
        /// <param name="type">操作类型</param>
        public long GetOperatorGroupIDByID(Context ctx, long id, string type)
        {
            if (id == 0L)
            {
                return 0L;
            }
            // Unlike the two-argument overload, the id is matched against the operator entry's
            // FENTRYID. The entry must have the given type and be in use, and its detail row must
            // be the default. With no match the result is 0.
            string sSQL = "SELECT B.FOPERATORGROUPID FROM T_BD_OPERATORENTRY A INNER JOIN T_BD_OPERATORDETAILS B ON A.FENTRYID = B.FENTRYID WHERE A.FOPERATORTYPE = @type AND A.FISUSE = '1' AND B.FISDEFAULT='1' AND A.FENTRYID=@operatorId";
            List<SqlParam> sqlParams = new List<SqlParam>();
            sqlParams.Add(new SqlParam("@type", DbType.String, type));
            sqlParams.Add(new SqlParam("@operatorId", DbType.Int64, id));
            return DBUtils.ExecuteScalar<long>(ctx, sSQL, 0L, sqlParams.ToArray());
        }

        /// <summary>
        /// 判断仓库是否开启库位管理
        /// </summary>
        /// <param name="ctx">上下文环境</param>
        /// <param name="stockId">仓库ID</param>
        public bool StockIsOpenLocation(Context ctx, long stockId)
        {
            if (stockId == 0L)
            {
                return false;
            }
            string sSQL = "select FIsOpenLocation from t_BD_Stock where FStockId = @stockId";
            SqlParam param = new SqlParam("@stockId", DbType.Int64, stockId);
            // Any stored flag other than '0' counts as location management being on, so '1' gives
            // true. A stock id with no row yields the fallback '0' and therefore false.
            return (DBUtils.ExecuteScalar<char>(ctx, sSQL, '0', new SqlParam[] { param }) != '0');
        }

        /// <summary>
        /// 是否结束初始化
        /// </summary>
        /// <param name="ctx">上下文环境</param>
        /// <param name="fOrgID">组织ID</param>
        public bool IsInvInit(Context ctx, string fOrgID)
        {
            // An empty organisation id returns false without a query.
            if (fOrgID.Length == 0)
            {
                return false;
            }
            string sSQL = "SELECT FORGID FROM T_BAS_SYSTEMPROFILE WHERE FCATEGORY = 'STK' AND FACCOUNTBOOKID = 0 AND FKEY = 'IsInvEndInitial'AND FVALUE='1' AND FORGID=@FORGID";
            SqlParam param = new SqlParam("@FORGID", DbType.String, fOrgID);
            // The query returns the organisation id only when its STK profile row IsInvEndInitial
            // holds '1' for account book 0. A match with the input therefore means initialisation
            // has ended, and no row gives the empty fallback and false.
            if (DBUtils.ExecuteScalar<string>(ctx, sSQL, "", new SqlParam[] { param }) == fOrgID)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取操作人员详细信息
        /// </summary>
        /// <param name="ctx">上下文环境</param>
        /// <param name="sType">操作类型</param>
        public DataTable GetOpertorDetail(Context ctx, string sType = "")
        {
            // Joins operator entries to staff to add the staff number. With the default empty
            // type, only rows whose operator type equals '' are returned.
            string sSQL = "SELECT B.FNUMBER,A.FSTAFFID,A.FOPERATORTYPE,A.FISUSE,A.FBIZORGID FROM T_BD_OPERATORENTRY A INNER JOIN T_BD_STAFF B ON A.FSTAFFID = B.FSTAFFID WHERE A.FOPERATORTYPE=@TYPE";
            SqlParam param = new SqlParam("@TYPE", DbType.String, sType);
            return DBUtils.ExecuteDataSet(ctx, sSQL, param).Tables[0];
        }

        /// <summary>
        /// 获得操作人员分组的数据
        /// </summary>
        /// <param name="ctx">上下文环境</param>
        /// <param name="sType">操作类型</param>
        public DataTable GetOpertorGroupDetail(Context ctx, string sType = "")
        {
            // Filters group entries by group type in the same way, so the default empty type
            // matches only rows with an empty type.
            string sSQL = "SELECT FENTRYID ,FNUMBER,FOPERATORGROUPTYPE,FBIZORGID,FISUSE  FROM  T_BD_OPERATORGROUPENTRY WHERE FOPERATORGROUPTYPE=@TYPE";
            SqlParam param = new SqlParam("@TYPE", DbType.String, sType);
            return DBUtils.ExecuteDataSet(ctx, sSQL, param).Tables[0];
        }

        /// <summary>
        /// 根据对应的编号获取组中操作人员ID
        /// </summary>
        /// <param name="ctx">上下文环境</param>
        /// <param name="OperatorGroupType">操作员分组类型</param>
        /// <param name="number">分组编号</param>
        public DynamicObjectCollection GetOpertorByGroupID(Context ctx, string OperatorGroupType, string number)
        {
            #region
            // Walks from operator entry to detail to group entry, keeping staff whose entry and
            // group are both in use and whose group has the given type and number. There is no
            // DISTINCT, so a staff member reached through several detail rows appears more than
            // once.
            string sql = @"select 
FStaffId
from
T_BD_OPERATORENTRY a 
inner join T_BD_OPERATORDETAILS b on a.FEntryId = b.FEntryId
inner join T_BD_OPERATORGROUPENTRY c on b.FOperatorGroupId = c.Fentryid
where a.FIsUse = '1' and c.FIsUse='1' and c.FOperatorGroupType = @OperatorGroupType and FNumber = @VarNumber; ";
            List<SqlParam> sqlParams = new List<SqlParam>() {
                new SqlParam("@OperatorGroupType", DbType.String, OperatorGroupType),
                new SqlParam("@VarNumber", DbType.String, number)
            };
            #endregion
            return DBUtils.ExecuteDynamicObject(ctx, sql, null, null, CommandType.Text, sqlParams.ToArray());

        }

        /// <summary>
        /// 根据操作类型获得操作人员ID
        /// </summary>
        /// <param name="ctx">上下文环境</param>
        /// <param name="sType">操作类型</param>
        public long GetOperatorId(Context ctx, string sType = "")
        {
            string sql = " select FOperatorId from T_BD_OPERATOR where FOperatorType = @OperatorType ";
            SqlParam param = new SqlParam("@OperatorType", DbType.String, sType);
            // When several operators share one type, the first row returned is used; when none
            // match, the result is 0.
            return DBUtils.ExecuteScalar<long>(ctx, sql, 0L, new SqlParam[] { param });
        }

        /// <summary>
        /// 根据类型获取操作人员分组ID
        /// </summary>
        /// <param name="ctx">上下文环境</param>
        /// <param name="sType">操作类型</param>
        public long GetOperatorGroupId(Context ctx, string sType = "")
        {
            string sql = " select FOperatorGroupId from T_BD_OPERATORGROUP where FOperatorGroupType = @OperatorGroupType ";
            SqlParam param = new SqlParam("@OperatorGroupType", DbType.String, sType);
            // Uses the same scalar pattern over the group header table: the first matching group
            // id, or 0 when no group has this type.
            return DBUtils.ExecuteScalar<long>(ctx, sql, 0L, new SqlParam[] { param });
        }
    }
}
