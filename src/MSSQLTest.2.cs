/*
 * Implements IDatabase over SQL Server: SetConnectionString stores the string, Connect opens the
 * connection, ExcuteQuery tests one statement, and Close releases the connection. Connect must
 * succeed before ExcuteQuery; otherwise conn is null, and ExcuteQuery logs the error and returns
 * false.
 */
using System;

using System.Data.SqlClient;

namespace InstallVerification
{
    public class MSSQLTest : IDatabase
    {
        private SqlConnection conn = null;

        private string ConnectionString { get; set; }

        public void SetConnectionString(string connectionString)
        {
            this.ConnectionString = connectionString;
        }

        public bool Connect()
        {
            try
            {
                conn = new SqlConnection(ConnectionString);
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

        public bool ExcuteQuery(string query)
        {
            SqlTransaction tran = null;
            bool bRet = true;

            try
            {
                // The transaction is always rolled back in finally, so the statement's changes are
                // never kept; the return value only says whether it executed without error.
                tran = conn.BeginTransaction();
                SqlCommand command = new SqlCommand(query, conn);
                command.Transaction = tran;

                command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Utils.WriteLine(ex.Message);
                bRet = false;
            }
            finally
            {
                if (tran != null)
                {
                    tran.Rollback();
                }
            }

            return bRet;
        }

        /// <summary>
        /// Swallows close errors and clears conn, so it may be called more than once.
        /// </summary>
        public void Close() {
            try
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }catch
            {
            }

            conn = null;

        }

    }
}
