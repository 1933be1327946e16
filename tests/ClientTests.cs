/*
 * Exercises client code that runs without any WPF: accounts stored through SavedAccountBLL,
 * settings round-tripped through SettingManager and IniFileUtil, the checks and change callback of
 * DateQueryInfo, dotted-path lookups in ReflectionUtil, and the LanLoader language strings. The
 * static constructor points IniFileUtil.FilePath at a temporary copy before any test body runs, so
 * every settings read and write below works on that copy. The account test uses a random account
 * name so its rows cannot collide with rows already present, and it deletes the row at the end.
 */
using DravaRo;
using PatrolClient.Settings;
using PatrolClient.Utils;
using PatrolManager.Models;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace PatrolTests
{
    /// <summary>
    /// The client's parts that have no WPF in their path: saved accounts in SQLite, settings in the
    /// ini file, date query ranges and the language strings.
    /// </summary>
    public class ClientTests
    {
        /// <summary>
        /// Runs once, before the first test instance is created, so the redirect is in place before
        /// any test here reaches SettingManager or IniFileUtil.
        /// </summary>
        static ClientTests()
        {
            // Settings are read from and written to a copy, so the test leaves the shipped ini alone.
            string copy = Path.Combine(Path.GetTempPath(), $"PatrolClient_{Guid.NewGuid():N}.ini");
            // The Guid in the name makes the destination new on every run, so File.Copy never
            // meets an existing file.
            File.Copy(IniFileUtil.FilePath, copy);
            IniFileUtil.FilePath = copy;
        }

        [Fact]
        public void SavedAccounts_AreAddedThenUpdatedByAccountName_PasswordKeptOnlyWhenAsked()
        {
            SavedAccountBLL.Initial();
            var bll = new SavedAccountBLL();
            // A random 10-character hex suffix gives a fresh name each run, so Single below finds
            // exactly this row even if earlier runs left other accounts behind.
            string account = "t" + Guid.NewGuid().ToString("N").Substring(0, 10);

            Assert.True(bll.Save(new SavedAccount { Code = "1001", Account = account, Password = "secret1", SavePassword = true }));
            var saved = bll.GetSavedAccounts().Single(a => a.Account == account);
            Assert.Equal(("1001", "secret1", true), (saved.Code, saved.Password, saved.SavePassword));

            // Same account again: an update, whose differently named parameters bind by position.
            Assert.True(bll.Save(new SavedAccount { Code = "2002", Account = account, Password = "secret2", SavePassword = false }));
            saved = bll.GetSavedAccounts().Single(a => a.Account == account);
            // With SavePassword false the stored password reads back as null while the code takes
            // the new value, and there is still one row for the account.
            Assert.Equal(("2002", null, false), (saved.Code, saved.Password, saved.SavePassword));

            Assert.True(bll.Delete(saved));
            Assert.DoesNotContain(bll.GetSavedAccounts(), a => a.Account == account);
        }

        [Fact]
        public void Settings_RoundTripThroughTheIniFile_AndOutOfRangeValuesAreIgnored()
        {
            var settings = SettingManager.Instance;
            var checkTime = new DateTime(2024, 5, 6, 7, 8, 9);
            settings.RecordQueryPeriod = 7;
            settings.ChartQueryPeriod = 60;
            settings.AutoQuery = false;
            settings.IgnoreVersion = new Version(2, 1, 0, 0);
            settings.LastCheckVersionTime = checkTime;
            settings.SaveIniFileData();

            // Every value is changed away from what was saved, so the assert after LoadIniFileData
            // can only pass if the values really came back from the file.
            settings.RecordQueryPeriod = settings.ChartQueryPeriod = 1;
            settings.AutoQuery = true;
            settings.IgnoreVersion = null;
            settings.LastCheckVersionTime = DateTime.MinValue;
            settings.LoadIniFileData();
            Assert.Equal((7, 60, false, new Version(2, 1, 0, 0), checkTime),
                (settings.RecordQueryPeriod, settings.ChartQueryPeriod, settings.AutoQuery, settings.IgnoreVersion, settings.LastCheckVersionTime));

            // 45 days is over the record limit (30) and a bare "yes" is no bool: both keep the value.
            IniFileUtil.WriteString(IniFileUtil.Section_Settings, LanKey.SETTINGS_RECORD_QUERY_PERIOD_DAYS, "45");
            IniFileUtil.WriteString(IniFileUtil.Section_Settings, LanKey.SETTINGS_AUTO_QUERY, "yes");
            // Reloading after those writes skips the bad entries instead of resetting them, so the
            // earlier 7 and false stay.
            settings.LoadIniFileData();
            Assert.Equal((7, false), (settings.RecordQueryPeriod, settings.AutoQuery));

            // The last login name goes to its own section; the other sections stay readable.
            IniFileUtil.WriteString(IniFileUtil.Section_Login, LanKey.LOGIN_USERNAME, "巡检员01");
            Assert.Equal("巡检员01", IniFileUtil.ReadString(IniFileUtil.Section_Login, LanKey.LOGIN_USERNAME));
            Assert.Equal("45", IniFileUtil.ReadString(IniFileUtil.Section_Settings, LanKey.SETTINGS_RECORD_QUERY_PERIOD_DAYS));
            // The AppInfo entry comes from the copied file, which shows the writes to the Login
            // and Settings sections left other sections readable.
            Assert.NotEmpty(IniFileUtil.ReadString(IniFileUtil.Section_AppInfo, LanKey.APP_NAME));
        }

        [Fact]
        public void DateQuery_ChecksBeginThenEndThenOrder_AndReportsEachChange()
        {
            int changes = 0;
            var begin = new DateTime(2024, 3, 1);
            // The callback runs on each Begin or End assignment; building the object does not call
            // it, as the zero count right after shows.
            var query = new DateQueryInfo(begin, begin.AddDays(2), () => changes++);
            Assert.Equal(0, changes);
            Assert.True(query.CanQuery(out var error));
            Assert.Null(error);
            // GetQueryTime joins the two short dates with the separator text between them.
            Assert.Equal($"{begin.ToShortDateString()} 至 {begin.AddDays(2).ToShortDateString()}", query.GetQueryTime());

            // One second before Begin: both dates are present, so only the order check can fail.
            query.End = begin.AddSeconds(-1);
            Assert.False(query.CanQuery(out error));
            Assert.Equal("结束日期不能早于开始日期", error);

            query.End = null;
            Assert.False(query.CanQuery(out error));
            Assert.Equal("请选择结束日期", error);

            // Begin is checked before End, so with both null the begin message is reported.
            query.Begin = null;
            Assert.False(query.CanQuery(out error));
            Assert.Equal("请选择开始日期", error);

            query.Begin = query.End = begin;   // a zero-length range passes
            Assert.True(query.CanQuery(out _));
            // Five changes: End at the three earlier assignments, then End and Begin in the
            // chained assignment, which sets End first and then Begin.
            Assert.Equal(5, changes);
        }

        [Fact]
        public void ReflectionUtil_FollowsEveryPartOfADottedPath()
        {
            var record = new { Plan = new { Route = new { Name = "东区线路" } } };
            // Each dot-separated name is looked up on the value the previous step returned, down
            // to the innermost Name.
            Assert.Equal("东区线路", ReflectionUtil.GetProperty(record, "Plan.Route.Name"));
            // A null part along the path yields null instead of an exception.
            Assert.Null(ReflectionUtil.GetProperty(new { Plan = (object)null }, "Plan.Route.Name"));
        }

        [Fact]
        public void LanguageStrings_HaveATextForEveryScreenKeyAndDeviceResult_WithArguments()
        {
            // A screen key counts as missing when Load returns the key's own name, which is what
            // Load returns for an unknown key (see NoSuchKey below). Only keys ordered before
            // LOGIN_USERNAME are checked. A device result counts as missing when ToLanString gives
            // "TResult_" plus its name.
            var missing = Enum.GetValues(typeof(LanKey)).Cast<LanKey>().Where(k => k < LanKey.LOGIN_USERNAME && LanLoader.Load(k) == k.ToString())
                .Select(k => k.ToString())
                .Concat(Enum.GetValues(typeof(TResult)).Cast<TResult>().Where(r => r.ToLanString() == "TResult_" + r).Select(r => r.ToString()));
            Assert.Empty(missing);

            // Arguments are formatted into the loaded text; here the device result's own text
            // fills the slot after the read-failure prefix.
            Assert.Equal("巡检记录读取失败: 巡检机响应超时", LanLoader.Load(LanKey.PatrolDataReadFail, TResult.TIMEOUT.ToLanString()));
            // Load also takes the key as a string, with an int argument formatted in.
            Assert.Equal("共 3 条巡检记录", LanLoader.Load("PatrolPrintMessage", 3));
            Assert.Equal("NoSuchKey", LanLoader.Load("NoSuchKey"));
        }
    }
}
