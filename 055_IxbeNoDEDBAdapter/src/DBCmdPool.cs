/*
 * Keeps a fixed set of command objects on a stack, guarded by a lock and by a semaphore whose
 * count equals the stack size, so at most that many pooled operations run at once. Each Do, Exec,
 * InsertAndGetID and ExecuteAction wrapper checks a command out with GetCmd, runs it and hands it
 * back with RelCmd in a finally block. A loop started by the static constructor closes the
 * connections of commands left idle in the stack. The first GetCmd builds the pool if
 * InitDBCmdPool was not called before.
 */
using IxbeNo.DE.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

namespace IxbeNo.DE.DBAdapter
{
    public static class DBCmdPool
    {
        /// <summary>
        /// Only InitDBCmdPool changes this, and only upward, so the pool size is never below 10.
        /// </summary>
        private static int m_DBCmd_Count = 10;
        private static Stack<DBCmd> m_DBCmdStack = new Stack<DBCmd>();
        /// <summary>
        /// Null until InitDBCmdPool runs; GetCmd uses that to decide whether to build the pool.
        /// </summary>
        private static Semaphore semaphore = null;
        private static Object obj_lock = new object();
        static DBCmdPool()
        {
            Task.Factory.StartNew(new Action(() =>
            {
                CloseConnectThrd();
            }));

        }

        /// <summary>
        /// Sleeps 300000 ms (5000 * 60, five minutes), sweeps, then calls itself again. Only
        /// commands sitting in the stack are checked, so none is closed while checked out, and a
        /// closed command reopens on its next operation through the null-connection check.
        /// </summary>
        private async static void CloseConnectThrd()
        {
            await Task.Delay(5000 * 60).ConfigureAwait(false);
            lock (obj_lock)
            {
                foreach (var item in m_DBCmdStack)
                {
                    // Commands that InitDBCmdPool built have LastOperTime at DateTime.MinValue and
                    // pass this test; CloseConn does nothing for them because they hold no open
                    // connection.
                    if ((DateTime.Now - item.LastOperTime).TotalMinutes > 5)
                    {
                        item.CloseConn();
                    }
                }
            }
            CloseConnectThrd();
        }

        /// <summary>
        /// Tests the configured database with a separate command outside the pool, closing the
        /// connection again when it opened.
        /// </summary>
        public static bool DBConnectCheeck()
        {
            bool DBConnect;
            DBCmd DBCommand = DBAdapter.GetDBCmd();
            DBConnect = DBCommand.OpenConn();
            if (DBConnect)
            {
                DBCommand.CloseConn();
            }
            return DBConnect;
        }

        public static void InitDBCmdPool(int dbCmdCount = 10)
        {
            lock (obj_lock)
            {
                // Only the first call takes effect; GetCmd calls this with the default of 10 when
                // nothing has done so yet.
                if (semaphore != null)
                {
                    return;
                }
                // Example: a request for 4 keeps 10; a request for 20 makes 20.
                if (dbCmdCount > m_DBCmd_Count)
                {
                    m_DBCmd_Count = dbCmdCount;
                }
                semaphore = new Semaphore(m_DBCmd_Count, m_DBCmd_Count);
                m_DBCmdStack.Clear();
                for (int i = 0; i < m_DBCmd_Count; i++)
                {
                    m_DBCmdStack.Push(DBAdapter.GetDBCmd());
                }
            }
        }

        /// <summary>
        /// The caller's DataSet is replaced by the one SelectCmd creates, not filled in place.
        /// </summary>
        public static int DoSelectCmd(string sqlCom, ref DataSet dsResult)
        {
            DBCmd DBCommand = DBCmdPool.GetCmd();
            try
            {
                return DBCommand.SelectCmd(sqlCom, out dsResult);
            }
            finally
            {
                DBCmdPool.RelCmd(DBCommand);
            }
        }
        public static int DoSelectCmd_NoTran(string sqlCom, ref DataSet dsResult)
        {
            DBCmd DBCommand = DBCmdPool.GetCmd();
            try
            {
                return DBCommand.SelectCmd_NoTran(sqlCom, out dsResult);
            }
            finally
            {
                DBCmdPool.RelCmd(DBCommand);
            }
        }

        public static int DoSelectCmd(DbCommand dbCmd, ref DataSet dsResult)
        {
            DBCmd DBCommand = DBCmdPool.GetCmd();
            try
            {
                return DBCommand.SelectCmd(dbCmd, out dsResult);
            }
            finally
            {
                DBCmdPool.RelCmd(DBCommand);
            }
        }
        public static int DoSelectCmd_NoTran(DbCommand dbCmd, ref DataSet dsResult)
        {
            DBCmd DBCommand = DBCmdPool.GetCmd();
            try
            {
                return DBCommand.SelectCmd_NoTran(dbCmd, out dsResult);
            }
            finally
            {
                DBCmdPool.RelCmd(DBCommand);
            }
        }
        public static int ExecCmd(string sqlCom)
        {
            DBCmd DBCommand = DBCmdPool.GetCmd();
            try
            {
                return DBCommand.ExecCmd(sqlCom);
            }
            finally
            {
                DBCmdPool.RelCmd(DBCommand);
            }
        }

        public static int ExecCmd(DbCommand dbCmd)
        {
            DBCmd DBCommand = DBCmdPool.GetCmd();
            try
            {
                return DBCommand.ExecCmd(dbCmd);
            }
            finally
            {
                DBCmdPool.RelCmd(DBCommand);
            }
        }
        public static int ExecCmd_NoTran(string sqlCom)
        {
            DBCmd DBCommand = DBCmdPool.GetCmd();
            try
            {
                return DBCommand.ExecCmd_NoTran(sqlCom);
            }
            finally
            {
                DBCmdPool.RelCmd(DBCommand);
            }
        }

        public static int ExecCmd_NoTran(DbCommand dbCmd)
        {
            DBCmd DBCommand = DBCmdPool.GetCmd();
            try
            {
                return DBCommand.ExecCmd_NoTran(dbCmd);
            }
            finally
            {
                DBCmdPool.RelCmd(DBCommand);
            }
        }
        public static int InsertAndGetID(string sqlCom, out int InsertID)
        {
            InsertID = 0;
            DBCmd DBCommand = DBCmdPool.GetCmd();
            try
            {
                return DBCommand.InsertAndGetID(sqlCom, out InsertID);
            }
            finally
            {
                DBCmdPool.RelCmd(DBCommand);
            }
        }

        public static int InsertAndGetID(DbCommand dbCmd, out int InsertID)
        {
            DBCmd DBCommand = DBCmdPool.GetCmd();
            try
            {
                return DBCommand.InsertAndGetID(dbCmd, out InsertID);
            }
            finally
            {
                DBCmdPool.RelCmd(DBCommand);
            }
        }

        public static int InsertAndGetID_NoTran(DbCommand dbCmd, out int InsertID)
        {
            DBCmd DBCommand = DBCmdPool.GetCmd();
            try
            {
                return DBCommand.InsertAndGetID_NoTran(dbCmd, out InsertID);
            }
            finally
            {
                DBCmdPool.RelCmd(DBCommand);
            }
        }

        public static int InsertAndGetID_NoTran(string sqlCom, out int InsertID)
        {
            DBCmd DBCommand = DBCmdPool.GetCmd();
            try
            {
                return DBCommand.InsertAndGetID_NoTran(sqlCom, out InsertID);
            }
            finally
            {
                DBCmdPool.RelCmd(DBCommand);
            }
        }

        /// <summary>
        /// The callback gets the checked-out command's connection, opened lazily by the
        /// DbConnection getter; it must not keep the connection after returning, since the command
        /// goes back into the pool.
        /// </summary>
        public static object ExecuteAction(Func<IDbConnection, object> callBack)
        {
            DBCmd DBCommand = DBCmdPool.GetCmd();
            try
            {
                return callBack(DBCommand.DbConnection);
            }
            finally
            {
                DBCmdPool.RelCmd(DBCommand);
            }
        }

        /// <summary>
        /// Blocks on the semaphore for a free slot, then pops under the lock. The stack is last-in
        /// first-out, so the most recently returned command is reused first and the others stay
        /// idle long enough for the sweep to close them.
        /// </summary>
        public static DBCmd GetCmd()
        {

            if (semaphore == null)
            {
                InitDBCmdPool();
            }
            
            while (true)
            {
                Console.WriteLine("WaitOne");
                semaphore.WaitOne();
                DBCmd obj = null;
                lock (obj_lock)
                {
                    if (m_DBCmdStack.Count > 0)
                    {
                        obj = (DBCmd)m_DBCmdStack.Pop();
                    }
                }
                Console.WriteLine((obj != null).ToString());
                // If the stack was empty after a slot was taken, waits 10 ms and blocks on the
                // semaphore again.
                if (obj != null)
                {
                    return obj;
                }
                Thread.Sleep(10);
                Console.WriteLine("Sleep");
            }
        }

        /// <summary>
        /// Call once for each GetCmd: stamps the return time read by the sweep, pushes the command
        /// back and frees one semaphore slot for a waiting GetCmd.
        /// </summary>
        public static void RelCmd(DBCmd dbCmd)
        {
            lock (obj_lock)
            {
                dbCmd.LastOperTime = DateTime.Now;
                m_DBCmdStack.Push(dbCmd);
                var previousCount = semaphore.Release();
                Console.WriteLine(previousCount);
            }
        }
        
    }
}
