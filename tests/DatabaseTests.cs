/*
 * Integration tests that drive the DATABASE check through config files naming a JDBC URL, user
 * name and password, against a PostgreSQL server and a TDS endpoint listening on loopback ports. A
 * registry flag, bComplete, decides whether the check runs at all, so each test sets it before
 * running. Utils.GetDatabaseTest is also called directly, to see which URL scheme yields which
 * test object and that the connection object works on its own.
 */
using System;

using Xunit;

namespace InstallVerification.Tests
{
    /// <summary>
    /// Needs the PostgreSQL and the SQL Server stand-in that setup.sh starts.
    /// </summary>
    public class DatabaseTests
    {
        private const string CompleteKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Quavilor\MagicInfo-i\Server\Premium";
        /// <summary>
        /// A suite with no test cases: the DATABASE category by itself selects the check.
        /// </summary>
        private static readonly string Suite = CheckRun.Suite("DATABASE");

        private static CheckRun Run(string url, string user, string password)
        {
            // Writes the lines in Java properties form, joined by \n; the premiumVersion line is
            // left out in the second test.
            return new CheckRun(String.Format("wsrm.premiumVersion = Server-2.0\nwsrm.url = {0}\nwsrm.username = {1}\nwsrm.password = {2}\n", url, user, password)).Run(Suite);
        }

        [Fact]
        public void PostgreSqlConnectsAndChecksTheVersionWhenInstallIsComplete()
        {
            const string url = "jdbc:postgresql://127.0.0.1:54329/installverification";
            // A value of "1" lets the check run; later in this test, "0" shows that it is skipped.
            CheckRun.SetRegistry(CompleteKey, "bComplete", "1");

            CheckRun run = Run(url, "installverification", "installverification");
            Assert.Contains("[PASS] DB Connect Test", run.Log);
            // The prefix "PostgreSQL 1" accepts any server version whose major number begins with
            // 1.
            Assert.Contains(run.Result.InfoList, i => i.StartsWith("Database  = PostgreSQL 1"));
            Assert.Empty(run.Result.FailList);

            run = Run(url, "installverification", "wrong");
            // A wrong password yields exactly one fail entry.
            Assert.StartsWith("[FAIL] Database Connect Check : DB Connect failed.", Assert.Single(run.Result.FailList));

            CheckRun.SetRegistry(CompleteKey, "bComplete", "0");
            run = Run(url, "installverification", "wrong");
            // Once the flag is "0", even a wrong password gives no fail and no database heading in
            // the log.
            Assert.DoesNotContain(" Database Check", run.Log);
            Assert.Empty(run.Result.FailList);
        }

        [Fact]
        public void DatabaseCheckRunsWithoutPremiumVersionAndLeavesTheConnectionUsable()
        {
            CheckRun.SetRegistry(CompleteKey, "bComplete", "1");
            CheckRun run = new CheckRun("wsrm.url = jdbc:postgresql://127.0.0.1:54329/installverification\nwsrm.username = installverification\nwsrm.password = installverification\n").Run(Suite);
            Assert.Contains("[PASS] DB Connect Test", run.Log);
            Assert.Empty(run.Result.FailList);

            // The cast holds because a postgresql URL gives a PostgreSQLTest; the test expects a
            // new connection to work after the full run has finished.
            PostgreSQLTest database = (PostgreSQLTest)Utils.GetDatabaseTest("jdbc:postgresql://127.0.0.1:54329/installverification", "installverification", "installverification");
            Assert.True(database.Connect());
            Assert.StartsWith("1", database.GetPostgresVersion());
            Assert.True(database.ExcuteQuery("SELECT 1"));
            database.Close();
        }

        [Fact]
        public void SqlServerConnectsWithBothUrlForms()
        {
            CheckRun.SetRegistry(CompleteKey, "bComplete", "1");

            Assert.Contains("Database :  = MSSQL", Run("jdbc:sqlserver://127.0.0.1:14339;databaseName=mi", "sa", "Secret-1").Result.InfoList);
            // The second form leaves the authority empty and passes host and port as serverName
            // and port properties.
            Assert.Contains("Database :  = MSSQL", Run("jdbc:sqlserver://;serverName=127.0.0.1;port=14339;databaseName=mi", "sa", "Secret-1").Result.InfoList);

            // The TDS endpoint compares user name and password, so a wrong password fails the
            // login.
            CheckRun run = Run("jdbc:sqlserver://127.0.0.1:14339;databaseName=mi", "sa", "wrong");
            Assert.StartsWith("[FAIL] Database Connect Check : DB Connect failed.", Assert.Single(run.Result.FailList));
        }

        [Fact]
        public void UnknownSchemeGivesNoDatabase()
        {
            // A scheme that is neither postgresql nor sqlserver yields null, not an exception.
            Assert.Null(Utils.GetDatabaseTest("jdbc:mysql://127.0.0.1:3306/mi", "sa", "Secret-1"));
        }
    }
}
