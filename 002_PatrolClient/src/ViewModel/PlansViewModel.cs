/*
 * Lists patrol plans. Add and edit both open the plan detail content with a PlanDetailViewModel,
 * passing null for a new plan and the chosen plan for an edit. After each load, every plan with no
 * employee gets a placeholder, and its Station is looked up among the user's related stations. The
 * alarm popup receives a list of the loaded plans, and printing maps the grid rows to
 * PlanReportModel.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using PatrolClient.Print;
using PatrolClient.Utils;
using PatrolModel.Account;
using PatrolModel.Setting;
using PatrolWebApi;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Microsoft.Win32;
using DravaRo;
using DravaRo.Flows;
using PatrolModel.Extention;
using Newtonsoft.Json;
using PatrolModel.Extension;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;
using Stimulsoft.Report.Print;

namespace PatrolClient.ViewModel
{
    public class PlansViewModel : BasicSettingViewModel<Plan>
    {
        public override IQueryStationInfo<Plan> Querier
        {
            get { return new PlanInvoker(); }
        }
        public InteractionRequest<INotification> SetAlarmPopupRequest { get; set; }
        public DelegateCommand CSetAlarm { get; set; }

        public bool ShowSetAlarm { get; set; }

        public PlansViewModel() : base(new PlanInvoker(),"巡检计划")
        {
            // Replaces the base add command with one bound to this class's Add override.
            CAdd = new DelegateCommand<Plan>(Add);
            // Alarm setting is offered only when the user's station info has RFID set to true; a
            // null anywhere along the chain gives false. The value is worked out once, here.
            ShowSetAlarm = MainWindowViewModel.UserStation?.StationInfo?.RFID == true;
            SetAlarmPopupRequest = new InteractionRequest<INotification>();
            CSetAlarm = new DelegateCommand(SetAlarm);
            LoadDatas();
        }

        protected override void AfterLoadDatas(int responseStatus)
        {
            foreach (var plan in Datas)
            {
                if (plan.Employee == null)
                    plan.Employee = User.UndefineEmployee;
                // FirstOrDefault leaves Station null when the plan's station is not among the
                // related stations.
                plan.Station = MainWindowViewModel.UserStation.GetRelatedStations(false, true, true).FirstOrDefault(s => s.StationId == plan.StationId);
            }
            // The fixes above run before the base call, so the base logic sees Employee and
            // Station already filled in.
            base.AfterLoadDatas(responseStatus);
            CAdd.RaiseCanExecuteChanged();
        }
        protected override void Add(Plan initData)
        {
            AppContentViewModel.Instance.ShowContent(ContentEnum.SetPlanDetail,new PlanDetailViewModel(null));
        }

        protected override void Update(Plan plan)
        {
            AppContentViewModel.Instance.ShowContent(ContentEnum.SetPlanDetail, new PlanDetailViewModel(plan));
        }

        protected override (string, string) GetDeleteWarningText(Plan data)
        {
            return ($"确定要删除巡检计划:{data.Name}吗?", $"删除后数据不可恢复,并且会删除今天的排班表");
        }
        
        void SetAlarm()
        {
            // ToList hands the popup a separate list, so changes to that list do not change Datas.
            SetAlarmPopupRequest.Raise(new AlarmSettingViewModel(Datas.ToList()));
        }

        protected override string ExportFileName { get { return LanLoader.Load("Export_Frequence"); } }
        public override void Print(Control control)
        {
            // Each grid row is wrapped in a PlanReportModel, because the report is built from that
            // type and not from Plan itself.
            var plans = (control as GridViewDataControl).Items.Cast<Plan>().Select(plan => new PlanReportModel(plan)).ToList();
            StiReportUtil.ShowSimpleListReport<PlanReportModel>(
                "Plans.mrt", plans,
                LanLoader.Load("FrequencePrintTitle"),
                LanLoader.Load("FrequencePrintMessage", plans.Count));
           
        }
    }
}
