/*
 * Implements IDatabase over PostgreSQL through Npgsql. Call SetConnectionString, then Connect;
 * GetPostgresVersion and ExcuteQuery use the opened conn and fail if Connect did not succeed, and
 * Close rolls back tran if set, then closes the connection.
 */
using System;

using System.Data.Common;

using Npgsql;

namespace InstallVerification
{
    public class PostgreSQLTest : IDatabase
    {
        private NpgsqlConnection conn = null;
        private NpgsqlTransaction tran = null;
        private string ConnectionString { get; set; }

        public void SetConnectionString(string connectionString)
        {
            this.ConnectionString = connectionString;
        }

        public bool Connect()
        {
            try
            {
                conn = new NpgsqlConnection(ConnectionString);
                conn.Open();
            }
            catch (Exception ex)
            {
                conn = null;
                Utils.WriteLine(ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the first column of the first row from SHOW server_version, or an empty string
        /// when no row comes back; errors propagate to the caller. The command and its reader are
        /// disposed, so the connection is free for the next command.
        /// </summary>
        public string GetPostgresVersion()
        {
            NpgsqlCommand command = new NpgsqlCommand();
            command.Connection = conn;
            command.CommandText = "SHOW server_version";

            using (command)
            using (NpgsqlDataReader dr = command.ExecuteReader())
            {
                if (dr.Read())
                {
                    return dr[0].ToString();
                }
            }

            return "";
        }

        public bool ExcuteQuery(string query)
        {
            // Splitting on ';' runs a script one statement at a time: "SELECT 1; SELECT 2;" yields
            // "SELECT 1", " SELECT 2" and an empty piece, and blank pieces are skipped.
            string[] queries = query.Split(new char[]{';'});

            if (queries == null || queries.Length == 0)
            {
                queries = new string[1];
                queries[0] = query;
            }

            bool bRet = true;

            try
            {
                NpgsqlCommand command = new NpgsqlCommand();
                command.Connection = conn;

                // No transaction is opened, so each statement takes effect as it runs; the first
                // failure ends the loop, and later statements are not executed.
                foreach (string eachQuery in queries)
                {
                    if (!String.IsNullOrEmpty(eachQuery.Trim()))
                    {
                        command.CommandText = eachQuery;
                        command.ExecuteNonQuery();
                    }
                }
            }
            catch (NpgsqlException ex)
            {
                // A PostgresException carries the failing statement in Statement.SQL, which is
                // logged with the message; other exceptions, such as one caused by no open
                // connection, log only the message.
                Utils.WriteLine(ex.Message);
                Utils.WriteLine("SQL ERROR");
                Utils.WriteLine("Query : " + (ex as PostgresException)?.Statement?.SQL);
                bRet = false;
            }
            catch (Exception ex)
            {
                Utils.WriteLine(ex.Message);
                bRet = false;
            }

            return bRet;
        }

        public void Close()
        {
            try
            {
                if (tran != null)
                {
                    tran.Rollback();
                }
                if (conn != null)
                {
                    conn.Close();
                }
            }
            catch
            {

            }
            conn = null;
            tran = null;
        }


    }
}
