/*
 * Names the keys for interface texts and ini settings. Only a member's name matters:
 * LanLoader.Load turns the member into key.ToString() and looks that string up. Renaming a member
 * therefore changes the key it looks up, and a name the file lacks is shown as the text itself.
 */
namespace PatrolClient.Utils
{
    /// <summary>
    /// Keys of the language strings file read by LanLoader; the ini keys read and written by
    /// IniFileUtil use the same names.
    /// </summary>
    public enum LanKey
    {
        #region 界面文字
        /// <summary>
        /// Interface strings. A member missing from the language file shows as its own name, e.g.
        /// MenuHelp displays "MenuHelp".
        /// </summary>
        Add,
        Edit,
        BatchAddReadEvent,
        Export_Event,
        InfoViewDefaultTitle,
        LOGIN_WINDOW,
        SYSTEM_ERROR,
        MenuQuery,
        MenuQueryReadPatrol,
        MenuQueryReadHit,
        MenuQueryRawData,
        MenuQueryResult,
        MenuQueryChart,
        MenuPatrolSetting,
        MenuPatrolSettingEvent,
        MenuPatrolSettingFrequence,
        MenuSystem,
        MenuSystemInit,
        MenuSystemDeviceTest,
        MenuSystemModifyPassword,
        MenuSystemLog,
        MenuHelp,
        MenuHelpAboutUs,
        PatrolDataReading,
        PatrolDataReadSuccess,
        PatrolDataReadFail,
        PatrolDataEmptyData,
        PatrolDataClearing,
        PatrolDataClearSuccess,
        PatrolDataClearFail,
        DeviceTestVerifyTimeSuccess,
        DeviceTestVerifyTimeFail,
        QueryComplete,
        QueryDateErrorBegin,
        QueryDateErrorEnd,
        QueryDateErrorDate,
        QueryDateTo,
        RouteSettingSendToDeviceConfirm,
        RouteSettingSendToDeviceConfirmExp,
        RouteSettingSendToDeviceSuccess,
        RouteSettingSendToDeviceFail,
        #endregion

        #region ini 文件键
        /// <summary>
        /// Ini and company keys. AppStatusViewModel and CompanyViewModel read COMPANY_COPYRIGHT and
        /// COMPANY_NAME from the company-info section by these names.
        /// </summary>
        LOGIN_USERNAME,
        SETTINGS_RECORD_QUERY_PERIOD_DAYS,
        SETTINGS_RESULT_QUERY_PERIOD_DAYS,
        SETTINGS_CHART_QUERY_PERIOD_DAYS,
        SETTINGS_AUTO_QUERY,
        SETTINGS_AUTO_UPDATE,
        SETTINGS_UPDATE_IGNORE_VERSION,
        SETTINGS_UPDATE_LAST_CHECK_TIME,
        APP_NAME,
        COMPANY_COPYRIGHT,
        COMPANY_NAME,
        COMPANY_ADDRESS,
        COMPANY_TEL,
        COMPANY_WEBSITE,
        #endregion
    }
}
