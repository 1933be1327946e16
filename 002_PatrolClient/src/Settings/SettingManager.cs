/*
 * Holds the client's query periods and update preferences in one shared instance. Property
 * initializers set the defaults before the private constructor body runs; the constructor then
 * prepares saved-account storage and replaces each default with a valid value read from the
 * Settings section of the ini file. SaveIniFileData writes every value back to the file and then
 * reloads them through the same checks.
 */
using PatrolClient.Utils;
using PatrolManager.Models;
using System;

namespace PatrolClient.Settings
{
    class SettingManager
    {
        private static readonly int RECORD_DEFAULT_QUERY_PERIOD = 3;
        private static readonly int RESULT_DEFAULT_QUERY_PERIOD = 3;
        private static readonly int CHART_DEFAULT_QUERY_PERIOD = 30;

        private static readonly bool AUTO_QUERY = true;
        private static readonly bool AUTO_UPDATE = true;

        /// <summary>
        /// Public, unlike the other defaults, and not read from or written to the file.
        /// </summary>
        public static readonly int CHECK_UPDATE_PERIOD = 1;

        /// <summary>
        /// Created when the class is initialized; every caller shares this instance, and creating
        /// it reads the ini file.
        /// </summary>
        public static readonly SettingManager Instance = new SettingManager();

        private SettingManager()
        {
            this.InitDb();
            this.LoadIniFileData();
        }

        /**
         * Update setting items based on file
         */
        public int RecordQueryPeriod { get; set; } = SettingManager.RECORD_DEFAULT_QUERY_PERIOD;
        public int ResultQueryPeriod { get; set; } = SettingManager.RESULT_DEFAULT_QUERY_PERIOD;
        public int ChartQueryPeriod { get; set; } = SettingManager.CHART_DEFAULT_QUERY_PERIOD;

        public bool AutoQuery { get; set; } = SettingManager.AUTO_QUERY;
        public bool AutoUpdate { get; set; } = SettingManager.AUTO_UPDATE;
        /// <summary>
        /// These fallbacks stay in place until the file supplies values that parse.
        /// </summary>
        public Version IgnoreVersion { get; set; } = Version.Parse("1.0.0.0");
        public DateTime LastCheckVersionTime { get; set; } = new DateTime(2019, 1, 1);

        public void InitDb()
        {
            SavedAccountBLL.Initial();
        }

        public void LoadIniFileData()
        {
            // query period - record
            if (int.TryParse(IniFileUtil.ReadString(IniFileUtil.Section_Settings, LanKey.SETTINGS_RECORD_QUERY_PERIOD_DAYS), out int n1) && n1 >= 1 && n1 <= 30)
            {
                // Only whole numbers from 1 to 30 are taken; a missing, non-numeric or
                // out-of-range entry such as 45 keeps the current value.
                this.RecordQueryPeriod = n1;
            }

            // query period - result
            if (int.TryParse(IniFileUtil.ReadString(IniFileUtil.Section_Settings, LanKey.SETTINGS_RESULT_QUERY_PERIOD_DAYS), out int n2) && n2 >= 1 && n2 <= 30)
            {

                this.ResultQueryPeriod = n2;
            }

            // query period - chart
            if (int.TryParse(IniFileUtil.ReadString(IniFileUtil.Section_Settings, LanKey.SETTINGS_CHART_QUERY_PERIOD_DAYS), out int n3) && n3 >= 1 && n3 <= 90)
            {
                // The chart period allows up to 90 days, so 60 is accepted here but would be
                // rejected for the record and result periods.
                this.ChartQueryPeriod = n3;
            }

            // auto query
            if (Boolean.TryParse(IniFileUtil.ReadString(IniFileUtil.Section_Settings, LanKey.SETTINGS_AUTO_QUERY), out bool autoQuery))
            {
                // Boolean.TryParse accepts True or False in any letter case, so an entry such as
                // yes leaves the setting unchanged.
                this.AutoQuery = autoQuery;
            }

            // auto update
            string strAutoUpdate = IniFileUtil.ReadString(IniFileUtil.Section_Settings, LanKey.SETTINGS_AUTO_UPDATE);
            if (Boolean.TryParse(strAutoUpdate, out bool autoUpdate))
            {
                this.AutoUpdate = autoUpdate;
            }

            // ignore version
            string strIgnoreVersion = IniFileUtil.ReadString(IniFileUtil.Section_Settings, LanKey.SETTINGS_UPDATE_IGNORE_VERSION);
            if(Version.TryParse(strIgnoreVersion, out Version ignoreVersion))
            {
                // Version.TryParse needs at least major.minor, so a bare 2 is ignored.
                this.IgnoreVersion = ignoreVersion;
            }

            // last check time
            string strLastCheckTime = IniFileUtil.ReadString(IniFileUtil.Section_Settings, LanKey.SETTINGS_UPDATE_LAST_CHECK_TIME);
            if(DateTime.TryParse(strLastCheckTime, out DateTime lastCheckTime))
            {
                // Parsed with the current culture, the same culture ToString uses when the value
                // is saved.
                this.LastCheckVersionTime = lastCheckTime;
            }
        }

        public void SaveIniFileData()
        {
            // Each value is written as text that the matching parser in LoadIniFileData reads
            // back.
            IniFileUtil.WriteString(IniFileUtil.Section_Settings, LanKey.SETTINGS_RECORD_QUERY_PERIOD_DAYS, this.RecordQueryPeriod.ToString());
            IniFileUtil.WriteString(IniFileUtil.Section_Settings, LanKey.SETTINGS_RESULT_QUERY_PERIOD_DAYS, this.ResultQueryPeriod.ToString());
            IniFileUtil.WriteString(IniFileUtil.Section_Settings, LanKey.SETTINGS_CHART_QUERY_PERIOD_DAYS, this.ChartQueryPeriod.ToString());
            IniFileUtil.WriteString(IniFileUtil.Section_Settings, LanKey.SETTINGS_AUTO_QUERY, this.AutoQuery.ToString());
            IniFileUtil.WriteString(IniFileUtil.Section_Settings, LanKey.SETTINGS_AUTO_UPDATE, this.AutoUpdate.ToString());
            IniFileUtil.WriteString(IniFileUtil.Section_Settings, LanKey.SETTINGS_UPDATE_IGNORE_VERSION, this.IgnoreVersion.ToString());
            IniFileUtil.WriteString(IniFileUtil.Section_Settings, LanKey.SETTINGS_UPDATE_LAST_CHECK_TIME, this.LastCheckVersionTime.ToString());

            // Reloading reads the values just written back through the same parsing and range
            // checks.
            this.LoadIniFileData();
        }
    }

}
