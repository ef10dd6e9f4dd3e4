/*
 * Database check contract: set the connection string, connect, run a query, then close.
 */
using System;


namespace InstallVerification
{
    public interface IDatabase
    {
        void SetConnectionString(String connectionString);
        bool Connect();
        bool ExcuteQuery(string query);
        void Close();
    }
}
