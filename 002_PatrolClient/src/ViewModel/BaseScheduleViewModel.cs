/*
 * Base for schedule screens that list plans: export is turned off, and the save and reset commands
 * are wired up. Derived classes decide how saving works and when it is allowed.
 */
using Microsoft.Practices.Prism.Commands;
using PatrolModel.Setting;
using PatrolWebApi;
using System.Windows;
using System.Windows.Controls;

namespace PatrolClient.ViewModel
{
    public abstract class BaseScheduleViewModel : BaseQueryDataViewModel<Plan>
    {
        public override bool CanExport => false;

        public override IQueryStationInfo<Plan> Querier { get => new PlanInvoker(); }
        public DelegateCommand CSave { get; set; }
        public DelegateCommand CReset { get; set; }

        protected PlanInvoker PlanInvoker = new PlanInvoker();

        public BaseScheduleViewModel() : base()
        {
            CSave = new DelegateCommand(Save, CanSave);
            // Reset just reloads the plans through the querier, dropping unsaved edits shown in
            // the list.
            CReset = new DelegateCommand(LoadDatas);
        }

        public abstract void Save();
        public abstract bool CanSave();
    }
}
