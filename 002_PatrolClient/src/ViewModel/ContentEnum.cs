/*
 * Numbers the screens the client can show. Main-menu values are written as a group number times
 * ten plus an offset, popup windows as 1000 plus an offset, and None (-1) means no screen.
 * AppContentItemVM pairs a screen value with its display name. At construction it decides from a
 * fixed list whether the station tree is shown beside that screen.
 */
using System;
using System.Collections.Generic;

namespace PatrolClient.ViewModel
{
    public enum ContentEnum
    {
        #region 设置
        SetUser = 0,
        SetGroup = 1,
        SetStation = 2,
        SetRoute = 2 * 10 + 1,
        SetDevice = 2 * 10 + 2,
        SetEvent = 2 * 10 + 3,
        SetDeviceType = 2 * 10 + 4,
        SetWorker = 2 * 10 + 5,
        SetPlan = 2 * 10 + 6,
        SetPlanDetail = 2 * 10 + 7,
        SetLine = 2 * 10 + 11,
        SetWarningEvent = 2 * 10 + 12,
        SetResultMap = 2 * 10 + 13,
        SetStationType = 2 * 10 + 21,
        #endregion 
        #region 查询
        QueryRecords = 3 * 10 + 1,
        QueryResults = 3 * 10 + 2,
        QueryAttachments = 3 * 10 + 3,
        QueryErrors = 3 * 10 + 4,
        QueryChart = 3 * 10 + 5,
        QueryReport = 3 * 10 + 6,
        ReadPatrol = 3 * 10 + 7,
        ReadHit = 3 * 10 + 8,
        QueryLocation = 3 * 10 + 9,
        #endregion
        #region 统计
        AnalysisResults = 4 * 10 + 1,
        AnalysisChart = 4 * 10 + 2,
        #endregion
        #region 公告
        BulletinList = 5 * 10 + 0,
        BulletinDetail = 5 * 10 + 1,
        BulletinTemplate = 5 * 10 + 2,
        #endregion
        #region 任务下发
        TaskOverview=6*10+1,
        #endregion
        #region 系统
        OperateLog = 9 * 10 + 1,
        #endregion
        #region 弹出窗口 (1000 及以上, 见 AppContentViewModel.POPUP_CONTENT_ENUM_START_INDEX)
        /// <summary>
        /// Popup values are 1000 plus 1 to 7, so Settings is 1001 and Reanalysis is 1007.
        /// </summary>
        Settings = 1000 + 1,
        SystemInit = 1000 + 2,
        ChangePassword = 1000 + 3,
        DeviceTest = 1000 + 4,
        AboutUs = 1000 + 5,
        Error = 1000 + 6,
        Reanalysis = 1000 + 7,
        #endregion


        /// <summary>
        /// -1 lies below every other value here, the lowest of which is SetUser at 0.
        /// </summary>
        None = -1
    }

    public class AppContentItemVM
    {
        public ContentEnum Type { get; set; }

        public string Name { get; set; }

        public bool ShowStationsView { get; set; }

        /// <summary>
        /// Only screens in this list get ShowStationsView true; a screen left out is shown without
        /// the station tree.
        /// </summary>
        private static readonly List<ContentEnum> showStationViewEnums =
            new List<ContentEnum> {
                ContentEnum.SetDevice,
                ContentEnum.SetRoute,
                ContentEnum.SetWorker,
                ContentEnum.SetEvent,
                ContentEnum.SetPlan,
                ContentEnum.SetPlanDetail,
                ContentEnum.QueryChart,
                ContentEnum.QueryRecords,
                ContentEnum.QueryResults,
                ContentEnum.QueryAttachments,
                ContentEnum.BulletinList,
                ContentEnum.BulletinDetail,
                ContentEnum.BulletinTemplate,
                ContentEnum.OperateLog, };

        public AppContentItemVM(ContentEnum type, string name)
        {

            this.Type = type;
            // A null name throws at construction, so every item has a name; an empty string is
            // still accepted.
            this.Name = name ?? throw new Exception("该界面缺少名称");
            // Worked out once, here: SetDevice gives true and SetUser gives false. The result does
            // not follow later assignments to Type.
            this.ShowStationsView = showStationViewEnums.Contains(type);
        }
    }
}
