/*
 * Runs HTSQLServerDB against a live server on loopback and checks the visit-record count and
 * paging filters, the visitor and approval lookups, raw SQL execution, and what each call returns
 * when the server can't be reached. Every test reads through the db field. The helpers resolve
 * script paths and flatten one result column into a comma-joined string, so the asserts stay
 * short.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace DORTATEC.Integration.Tests
{
    /// <summary>
    /// Each test gets its own SQL Server stand-in on a free loopback port, loaded with ht_dail.sql and data.sql.
    /// </summary>
    public class HTSQLServerDBTests
    {
        /// <summary>
        /// Port 0 lets the server take any free port, which is then read back through Port;
        /// "host,port" is how a SQL Server connection string names a port.
        /// </summary>
        readonly HTSQLServerDB db = new HTSQLServerDB("127.0.0.1," + new SqlServer.Server(0, Script("ht_dail.sql"), Script("data.sql")).Port, "sa", "pw");

        /// <summary>
        /// Scripts are looked up beside the test binaries, so both .sql files must be copied to the
        /// output folder.
        /// </summary>
        static string Script(string strName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, strName);
        }

        /// <summary>
        /// Joins one column of the first table in row order, so FlowID over the first page gives
        /// "F5,F4"; a DBNull value shows as an empty item.
        /// </summary>
        static string Column(DataSet ds, string strColumn)
        {
            return string.Join(",", ds.Tables[0].Rows.Cast<DataRow>().Select(row => row[strColumn]));
        }

        [Fact]
        public void CountAppliesEachFilter()
        {
            // The fourth argument 0 and the last two -1 leave those filters off, so all 5 records
            // count.
            Assert.Equal(5, db.GetHuiJianRecordCount(null, null, null, 0, null, null, -1, -1));
            Assert.Equal(2, db.GetHuiJianRecordCount("一监区", null, null, 0, null, null, -1, -1));
            Assert.Equal(1, db.GetHuiJianRecordCount(null, "张三", null, 0, null, null, -1, -1));
            // The spaced name matches 2 records against 1 for 张三, so the name filter does not act
            // as one exact string match.
            Assert.Equal(2, db.GetHuiJianRecordCount(null, "张 三", null, 0, null, null, -1, -1));
            Assert.Equal(2, db.GetHuiJianRecordCount(null, null, "C001", 0, null, null, -1, -1));
            Assert.Equal(1, db.GetHuiJianRecordCount(null, null, null, 2, null, null, -1, -1));
            Assert.Equal(2, db.GetHuiJianRecordCount(null, null, null, 3, null, null, -1, -1));
            // An end date takes in the whole day, so F4 at 08:30 that day is in; a time is taken as given.
            Assert.Equal(3, db.GetHuiJianRecordCount(null, null, null, 0, "2026-01-06", "2026-01-08", -1, -1));
            // With times given, 10:00 on the 6th through 14:00 on the 7th keeps 2 records; F2
            // starts exactly at 10:00 and F3 exactly at 14:00, so both edges are included.
            Assert.Equal(2, db.GetHuiJianRecordCount(null, null, null, 0, "2026-01-06 10:00:00", "2026-01-07 14:00:00", -1, -1));
            Assert.Equal(1, db.GetHuiJianRecordCount(null, null, null, 0, null, null, 2, -1));
            Assert.Equal(1, db.GetHuiJianRecordCount(null, null, null, 0, null, null, -1, 3));
            // All the filters together leave the one record that passes every one of them, so they
            // combine with AND.
            Assert.Equal(1, db.GetHuiJianRecordCount("一监区", null, "C001", 1, null, null, 0, 1));
        }

        [Fact]
        public void PagesAreNewestFirstAndZeroBased()
        {
            // Page size 2 with page index 0 takes the two newest records; index 1 below skips
            // those two.
            DataSet first = db.QueryHuiJianRecordByPage(null, null, null, 0, null, null, -1, -1, 2, 0);
            Assert.Equal("F5,F4", Column(first, "FlowID"));
            DataSet second = db.QueryHuiJianRecordByPage(null, null, null, 0, null, null, -1, -1, 2, 1);
            Assert.Equal("F3,F2", Column(second, "FlowID"));
            // UsedTime is built as start~end[minutes]: 14:00 to 14:20 gives [20], and 10:00 to
            // 10:45 gives [45].
            Assert.Equal("2026-01-07 14:00~14:20[20],2026-01-06 10:00~10:45[45]", Column(second, "UsedTime"));
            Assert.Equal(new DateTime(2026, 1, 7, 14, 0, 0), second.Tables[0].Rows[0]["StartTime"]);
            // A missing appraisal comes back as DBNull, with no default put in its place.
            Assert.Equal(DBNull.Value, second.Tables[0].Rows[0]["AppraiseFlag"]);
            // A start of 08:00 on the 8th keeps F4, which is at 08:30; with every filter set, the
            // one match only partly fills a page of 2.
            Assert.Equal("F4", Column(db.QueryHuiJianRecordByPage("二监区", "王", null, 1, "2026-01-08 08:00", null, 1, 3, 2, 0), "FlowID"));
            // A page larger than the number of matches returns just those matches, still newest
            // first.
            Assert.Equal("F4,F3", Column(db.QueryHuiJianRecordByPage(null, null, null, 0, "2026-01-07", "2026-01-08", -1, -1, 5, 0), "FlowID"));
        }

        [Fact]
        public void VisitorsAndApprovalAreRead()
        {
            // Visitor numbers are passed as a comma list with a trailing comma; the rows come back
            // for V1 and then V3.
            DataSet visitors = db.GetJiaShuInfo("V1,V3,");
            Assert.Equal("张一,李三", Column(visitors, "Name"));
            Assert.Equal("父亲,妻子", Column(visitors, "Relation"));
            Assert.Equal("110101195001010011,110101198003030033", Column(visitors, "Id"));
            Assert.Equal("北京市,天津市", Column(visitors, "Address"));
            // An empty list yields null rather than an empty set.
            Assert.Null(db.GetJiaShuInfo(""));

            DataSet approval = db.GetTePiInfo("F2");
            // The approval row's columns are flattened in order, and the visitor list keeps its
            // trailing comma.
            Assert.Equal("1|V1,V2,|张一|某单位|审批人|组织人|特批", string.Join("|", approval.Tables[0].Rows[0].ItemArray));
            // F1's LRecord row is of another service, so it has no approval.
            Assert.Empty(db.GetTePiInfo("F1").Tables[0].Rows);
        }

        [Fact]
        public void GivenSqlRunsAndReportsRowsAffected()
        {
            // Returns the number of rows changed: two addresses held 北京市.
            Assert.Equal(2, db.ExecuteSQL("UPDATE VisitorInfo SET Address = '上海市' WHERE Address = '北京市'"));
            Assert.Equal("上海市,上海市,天津市", Column(db.gettable("SELECT Address FROM VisitorInfo ORDER BY VisitorNo"), "Address"));
            // A statement that changes no rows, such as CREATE TABLE, reports -1, the same value a
            // failing statement gives below.
            Assert.Equal(-1, db.ExecuteSQL("CREATE TABLE Note (Text nvarchar(20))"));
            // A query that fails returns null instead of throwing.
            Assert.Null(db.gettable("SELECT * FROM NoSuchTable"));
            Assert.Equal(-1, db.ExecuteSQL("DELETE FROM NoSuchTable"));
        }

        [Fact]
        public void UnreachableServerIsLoggedNotThrown()
        {
            // Binding port 0 and then stopping leaves a port nothing listens on, so connects to it
            // are refused.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int iPort = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            HTSQLServerDB gone = new HTSQLServerDB("127.0.0.1," + iPort, "sa", "pw");
            // Failures are logged to standard error, which is captured here to show that they were
            // logged.
            string strLog = SeatTests.Capture(() =>
            {
                Assert.Null(gone.gettable("SELECT 1"));
                // Each call turns a failed connect into its own result: null, 0, null and -1.
                Assert.Equal(0, gone.GetHuiJianRecordCount(null, null, null, 0, null, null, -1, -1));
                Assert.Null(gone.QueryHuiJianRecordByPage(null, null, null, 0, null, null, -1, -1, 2, 0));
                Assert.Equal(-1, gone.ExecuteSQL("DELETE FROM VisitorInfo"));
            }, true);
            Assert.Contains("SqlException", strLog);
        }
    }
}
