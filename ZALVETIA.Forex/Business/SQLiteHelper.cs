/*
 * Stores calendar entries (CID, publish time, country, name, status) and a few option flags in the
 * SQLite file sysconfig.db3 under the application's base directory. Each operation takes a fresh
 * connection from the Connection property, opens it, runs one or two commands and disposes it, so
 * no connection or transaction is shared between calls. Calendar rows are looked up, removed and
 * rescheduled by CID, fetched when they have Status 1 and fall due within the next two minutes,
 * and purged once they belong to an earlier day. Options live as text in the Configs table under
 * fixed keys and are read back as booleans.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace ZALVETIA.Forex.Business
{
    class SQLiteHelper
    {
        #region 字段和属性

        
        /// <summary>
        /// Builds a new, unopened connection on every access, so each caller must open it and own
        /// its disposal; the using blocks below do both.
        /// </summary>
        SQLiteConnection  Connection
        {
            get {
                var strdirectory = AppDomain.CurrentDomain.BaseDirectory;
                var connectionString = string.Format("Data Source={0}\\sysconfig.db3;Version=3", strdirectory);
                return new SQLiteConnection(connectionString);                        
            }
        }
        #endregion

        #region 函数
        /// <summary>
        /// 执行查询，返回结果集第一行第一列
        /// </summary>
        /// <param name="strSql">查询语句</param>
        /// <param name="sqlParms">SQL参数</param>
        /// <returns>结果集第一行第一列</returns>
        private object ExecuteScalar(string strSql, SQLiteParameter[] sqlParms = null)
        {
            
            using (var conn=Connection)
            {
                using (var cmd = conn.CreateCommand())
                {
                    try
                    {
                        cmd.CommandText = strSql;
                        // With null parameters the command runs as given; otherwise any existing
                        // parameters are replaced by the supplied array.
                        if (sqlParms != null)
                        {
                            cmd.Parameters.Clear();
                            cmd.Parameters.AddRange(sqlParms);
                        }
                        conn.Open();

                        // Returns null when the query yields no row, which the Check methods treat
                        // as false.
                        return cmd.ExecuteScalar();
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }

            
        }

        #endregion

        #region 消息提醒相关的数据库操作
       


        /// <summary>
        /// Adds one Calendar row and returns true when at least one row was written; it does not
        /// check for an existing CID first, so callers use CheckHasCalendar to avoid repeats.
        /// </summary>
        internal bool InsertToCalendar(int cid, DateTime publishTime, string country,string cpiname,int status)
        {
            using (var conn = Connection)
            {
                using (var cmd = conn.CreateCommand())
                {
                    try
                    {
                        string sql = "insert into Calendar (CID,PublishTime,Country,CPIName,Status) values(@cid,@time,@country,@name,@status)";
                        cmd.CommandText = sql;
                        cmd.Parameters.AddWithValue("@cid", cid);
                        cmd.Parameters.AddWithValue("@time", publishTime);
                        cmd.Parameters.AddWithValue("@country", country);
                        cmd.Parameters.AddWithValue("@name", cpiname);
                        cmd.Parameters.AddWithValue("@status", status);
                        conn.Open();
                        return cmd.ExecuteNonQuery() > 0;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
        }

        internal bool CheckHasCalendar(int cid)
        {
            using (var conn = Connection)
            {
                using (var cmd = conn.CreateCommand())
                {
                    try
                    {
                        string sql = "select count(0) from Calendar where CID=@cid";
                        cmd.CommandText = sql;
                        cmd.Parameters.AddWithValue("@cid", cid);
                       conn.Open();
                       // count(0) counts matching rows, so the result is true for one or more rows
                       // with this CID and false for none.
                       return Convert.ToInt32( cmd.ExecuteScalar())  >0;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
        }
        /// <summary>
        /// Returns true only when at least one row with this CID was removed; an unknown CID gives
        /// false rather than an error.
        /// </summary>
        internal bool DeleteCalendar(int cid)
        {
            using (var conn = Connection )
            {
                using (var cmd = conn.CreateCommand ())
                {
                    try
                    {
                        string sql =   "delete from Calendar where CID=@cid";
                        cmd.CommandText = sql;
                        cmd.Parameters.AddWithValue("@cid", cid);
                        conn.Open();
                        return cmd.ExecuteNonQuery() > 0;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
        }
        internal void UpdateCalendarStatus(int cid,int status)
        {
            using (var conn=Connection )
            {
                try
                {
                    // Sets the given status and moves PublishTime to local time plus five minutes.
                    // Calls made at 10:00 store 10:05, which lies outside the two-minute window of
                    // GetWaitAlertCalendar until 10:03, so with Status 1 the row comes back about
                    // three minutes later.
                    string sql = "update Calendar set PublishTime =datetime('now','localtime','+5 minute'),Status=@status where CID=@cid";
                    SQLiteCommand cmd = new SQLiteCommand(sql, conn);
                    cmd.Parameters.AddWithValue("@cid", cid);
                    cmd.Parameters.AddWithValue("@status", status);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Returns the rows ready for an alert, loaded into a DataTable so the reader and
        /// connection can be closed before the caller uses the data.
        /// </summary>
        internal DataTable GetWaitAlertCalendar()
        {
            using (var conn = Connection)
            {
                try
                {
                    // Selects Status 1 rows whose PublishTime lies between local now and two
                    // minutes later, both ends inclusive; rows already past are not returned.
                    string sql = " select CID,PublishTime,Country,CPIName from Calendar " +
                     " where" +
                     " (datetime(PublishTime) between datetime('now','localtime') and datetime('now','localtime','+2 minute'))" +
                     " and " +
                     " (Status=1) ";

                    SQLiteCommand cmd = new SQLiteCommand(sql, conn);
                    conn.Open();
                    SQLiteDataReader reader = cmd.ExecuteReader();
                    DataTable dt = new DataTable();
                    dt.Load(reader);
                    reader.Close();
                    return dt;
                }
                catch (Exception ex)
                {

                    throw ex;
                }
            }
        }
        internal void DeleteOldCalendars()
        {
            using (var conn = Connection)
            {
                try
                {
                    // datetime() yields text such as 'YYYY-MM-DD HH:MM:SS' and date('now') yields
                    // 'YYYY-MM-DD', so the text comparison removes rows dated before the day
                    // date('now') reports, while any time on that day sorts greater and is kept.
                    string sql = "delete from Calendar where datetime(PublishTime) < date('now')";
                    SQLiteCommand cmd = new SQLiteCommand(sql, conn);
                    conn.Open();
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        #endregion

        #region 选项页相关的数据库操作
        public bool CheckCloseToNotifybar()
        {
            // The key is fixed in the SQL, so no parameters are needed.
            var result = ExecuteScalar("select value from Configs where key='CloseToNotifybar'", null);
            // Compares without case, so the stored text 'True' written by the Save method reads
            // back as true; a missing row or any other text gives false.
            return result != null && result.ToString().Equals("true", StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Upserts the CloseToNotifybar option by counting the key first and then running either an
        /// update or an insert on the same open connection.
        /// </summary>
        public void SaveCloseToNotifybar(bool? result)
        {
            using (var conn=Connection )
            {
                using (var cmd = conn.CreateCommand() )
                {
                    try
                    {
                        string sql = "select count(0) from Configs where key='CloseToNotifybar'";
                        conn.Open();
                        cmd.CommandText = sql;
                        int i = Convert.ToInt32(cmd.ExecuteScalar());
                        if (i > 0)
                        {
                            sql = "update Configs set value=@value where key='CloseToNotifybar'";
                        }
                        else
                        {
                            sql = "insert into Configs (key,value) values ('CloseToNotifybar',@value)";

                        }
                        cmd.CommandText = sql;
                        cmd.Parameters.Clear();
                        // bool.ToString gives 'True' or 'False', and a null argument is stored as
                        // 'false', so a later read of null yields false.
                        cmd.Parameters.AddWithValue("@value", result == null ? "false" : result.Value.ToString());
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }

        }

        public bool CheckNotifybarAlert()
        {
            // Reads the NotifybarAlert option the same way as CheckCloseToNotifybar: a missing row
            // or any text other than 'true' in any case gives false.
            var result = ExecuteScalar("select value from Configs where key='NotifybarAlert'", null);
            return result != null && result.ToString().Equals("true", StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Writes the NotifybarAlert option with the same count-then-update-or-insert steps as
        /// SaveCloseToNotifybar, storing null as 'false'.
        /// </summary>
        public void SaveNotifybarAlert(bool? result)
        {
            using (var conn=Connection)
            {
                using (var cmd = conn.CreateCommand())
                {
                    try
                    {
                        string sql = "select count(0) from Configs where key='NotifybarAlert'";
                        conn.Open();
                        cmd.CommandText = sql;
                        int i = Convert.ToInt32(cmd.ExecuteScalar());
                        if (i > 0)
                        {
                            sql = "update Configs set value=@value where key='NotifybarAlert'";
                        }
                        else
                        {
                            sql = "insert into Configs (key,value) values ('NotifybarAlert',@value)";
                        }
                        cmd.CommandText = sql;
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@value", result == null ? "false" : result.Value.ToString());

                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
        }
        #endregion
    }
}
