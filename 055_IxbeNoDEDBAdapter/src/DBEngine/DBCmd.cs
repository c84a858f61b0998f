using System.Data;
using System.Data.Common;

namespace IxbeNo.DE.DBAdapter.DBEngine
{
    /// <summary>
    /// Base of the older DBAdapter's command classes (DBMSSQLCmd), reached through
    /// SQLAdapter.DBExchange: each call opens its own connection and closes it again.
    /// </summary>
    public abstract class DBCmd
    {
        protected string _connectString;

        public string ConnectString { get { return _connectString; } }

        public DBCmd(string connstr)
        {
            this._connectString = connstr;
        }

        protected abstract DbConnection OpenConn();

        protected abstract bool CloseConn(DbConnection _connect);

        public abstract int SelectCmd(string sqlCom, out DataSet dsResult);

        public abstract int SelectCmd(DbCommand dbCmd, out DataSet dsResult);

        /// <summary>
        /// 插入、删除、更新(开启事务执行)
        /// </summary>
        public abstract int IDUCmd(DbCommand dbCmd);

        /// <summary>
        /// 插入、删除、更新(不开启事务执行)
        /// </summary>
        public abstract int IDUCmd_NoTran(DbCommand dbCmd);
    }
}
