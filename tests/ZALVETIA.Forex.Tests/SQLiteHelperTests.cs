/*
 * Tests SQLiteHelper's reminder (Calendar) and option (Configs) operations on the sysconfig.db3
 * database beside the test binaries. xUnit creates a new instance for each test, so the
 * constructor and Dispose run around every test: the constructor makes sure the path the tests use
 * holds a copy of the shipped database, and Dispose empties both tables. Execute opens its own
 * connection to read raw row counts that the helper's return values don't show.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Xunit;
using ZALVETIA.Forex.Business;

namespace ZALVETIA.Forex.Tests
{
    /// <summary>
    /// 提醒和选项的数据库操作，在随程序发布的 sysconfig.db3 上（同一个文件，所以放在一个类里依次执行）
    /// </summary>
    public class SQLiteHelperTests : IDisposable
    {
        private readonly SQLiteHelper helper = new SQLiteHelper();
        private readonly string database = string.Format("{0}\\sysconfig.db3", AppDomain.CurrentDomain.BaseDirectory);

        public SQLiteHelperTests()
        {
            // SQLiteHelper opens "<BaseDirectory>\sysconfig.db3"; where "\" is no separator that is a file
            // of its own, so the shipped database is copied to it
            string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sysconfig.db3");
            // When both paths resolve to the same file, nothing is copied and the tests work on
            // the shipped file itself. Otherwise, overwriting replaces a copy left by an earlier
            // run.
            if (Path.GetFullPath(database) != Path.GetFullPath(shipped))
            {
                File.Copy(shipped, database, true);
            }
        }

        public void Dispose()
        {
            // Clearing every row lets the next test start from "nothing stored" and "option reads
            // false". When the paths coincide, this clears the shipped file too.
            Execute("delete from Calendar; delete from Configs");
        }

        [Fact]
        public void ReminderIsStoredOnceAndRemovedAgain()
        {
            Assert.False(helper.CheckHasCalendar(7));
            // The last argument is the status: 1 is waiting to alert, and the next test shows that
            // 0 is left out of the due list.
            Assert.True(helper.InsertToCalendar(7, DateTime.Now.AddHours(1), "美国", "非农就业人数", 1));
            Assert.True(helper.CheckHasCalendar(7));
            Assert.Equal(1L, Execute("select count(0) from Calendar"));

            Assert.True(helper.DeleteCalendar(7));
            Assert.False(helper.CheckHasCalendar(7));
            // A second delete finds no row and returns false, so the result reports whether a row
            // was removed.
            Assert.False(helper.DeleteCalendar(7));
        }

        [Fact]
        public void OnlyRemindersDueWithinTwoMinutesAndNotYetAlertedAreListed()
        {
            DateTime now = DateTime.Now;
            helper.InsertToCalendar(1, now.AddMinutes(1), "美国", "CPI", 1);
            helper.InsertToCalendar(2, now.AddMinutes(10), "欧元区", "GDP", 1);
            helper.InsertToCalendar(3, now.AddMinutes(-1), "英国", "零售销售", 1);
            // Only CID 1 should qualify: 2 is ten minutes away, 3 is a minute past, and 4 has
            // status 0 although it is due.
            helper.InsertToCalendar(4, now.AddMinutes(1), "日本", "PMI", 0);

            DataTable due = helper.GetWaitAlertCalendar();
            // Convert.ToInt32 accepts whatever integer type the CID column comes back as.
            Assert.Equal(new[] { 1 }, due.Rows.Cast<DataRow>().Select(x => Convert.ToInt32(x["CID"])));
            Assert.Equal("美国", due.Rows[0]["Country"]);
            Assert.Equal("CPI", due.Rows[0]["CPIName"]);

            // BeginNotify marks a shown reminder as alerted
            helper.UpdateCalendarStatus(1, 0);
            Assert.Empty(helper.GetWaitAlertCalendar().Rows);
        }

        [Fact]
        public void DeleteOldCalendarsRemovesReleasesOfEarlierDaysOnly()
        {
            helper.InsertToCalendar(1, DateTime.Now.AddDays(-2), "美国", "CPI", 1);
            // A release two days back is removed, and tomorrow's release survives.
            helper.InsertToCalendar(2, DateTime.Now.AddDays(1), "美国", "GDP", 1);

            helper.DeleteOldCalendars();

            Assert.False(helper.CheckHasCalendar(1));
            Assert.True(helper.CheckHasCalendar(2));
        }

        [Fact]
        public void OptionReadsFalseUntilSavedThenAsSavedInOneRow()
        {
            // Configs is empty after Dispose, so a missing key reads as false.
            Assert.False(helper.CheckCloseToNotifybar());
            Assert.False(helper.CheckNotifybarAlert());

            helper.SaveCloseToNotifybar(true);
            Assert.True(helper.CheckCloseToNotifybar());
            Assert.False(helper.CheckNotifybarAlert());

            helper.SaveCloseToNotifybar(false);
            helper.SaveNotifybarAlert(true);
            Assert.False(helper.CheckCloseToNotifybar());
            Assert.True(helper.CheckNotifybarAlert());
            // Saving twice leaves one CloseToNotifybar row, so a save updates the existing key
            // rather than adding one. The two options are stored independently.
            Assert.Equal(1L, Execute("select count(0) from Configs where key='CloseToNotifybar'"));
        }

        /// <summary>
        /// Returns the first column of the first row, such as the long from count(0), which is why
        /// the counts compare with 1L.
        /// </summary>
        private object Execute(string sql)
        {
            using (var conn = new SQLiteConnection(string.Format("Data Source={0};Version=3", database)))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand(sql, conn))
                {
                    return cmd.ExecuteScalar();
                }
            }
        }
    }
}
