/*
 * Binds seven weekday checkboxes and a select-all box to a plan's weekly schedule. Each day setter
 * writes straight into Plan.ScheduleWeekly and raises SelectAll, whose value is computed from the
 * seven days. Setting SelectAll pushes its value into every day. A plan without a schedule gets a
 * new one with all days selected.
 */
using Microsoft.Practices.Prism.Mvvm;
using PatrolModel.Setting;

namespace PatrolClient.ViewModel
{
    public class ScheduleWeeklyViewModel : BindableBase
    {
        public Plan Plan { get; set; }
        private bool selectAll;
        public bool SelectAll
        {
            // The selectAll field is used only by SetProperty for change notification; the getter
            // always derives its value from the days.
            get => Mon && Tue && Wed && Thu && Fri && Sat && Sun;
            set
            {
                SetProperty(ref selectAll, value);
                Mon = value;
                Tue = value;
                Wed = value;
                Thu = value;
                Fri = value;
                Sat = value;
                Sun = value;
            }
        }

        public ScheduleWeeklyViewModel(Plan plan)
        {
            Plan = plan;
            var sch = Plan.ScheduleWeekly;
            if (sch != null)
            {
                Mon = sch.Monday;
                Tue = sch.Tuesday;
                Wed = sch.Wednesday;
                Thu = sch.Thursday;
                Fri = sch.Friday;
                Sat = sch.Saturday;
                Sun = sch.Sunday;
            }
            else
            {
                // The schedule must exist before any day is set, since every day setter writes
                // into it. PlanId keeps a positive plan id and uses 0 otherwise.
                Plan.ScheduleWeekly = new ScheduleWeekly { PlanId = Plan.Id > 0 ? Plan.Id : 0 };
                // Selecting all turns on each day, so a new schedule runs every day.
                SelectAll = true;
            }
        }

        private bool mon;
        public bool Mon
        {
            get => mon;
            set
            {
                // Mon to Sun follow the same pattern: store the flag, refresh SelectAll, then copy
                // the flag to the plan's schedule.
                SetProperty(ref mon, value);
                OnPropertyChanged("SelectAll");
                Plan.ScheduleWeekly.Monday = value;
            }
        }
        private bool tue;
        public bool Tue
        {
            get => tue;
            set
            {
                SetProperty(ref tue, value);
                OnPropertyChanged("SelectAll");
                Plan.ScheduleWeekly.Tuesday = value;
            }
        }
        private bool wed;
        public bool Wed
        {
            get => wed;
            set
            {
                SetProperty(ref wed, value);
                OnPropertyChanged("SelectAll");
                Plan.ScheduleWeekly.Wednesday = value;
            }
        }
        private bool thu;
        public bool Thu
        {
            get => thu;
            set
            {
                SetProperty(ref thu, value);
                OnPropertyChanged("SelectAll");
                Plan.ScheduleWeekly.Thursday = value;
            }
        }
        private bool fri;
        public bool Fri
        {
            get => fri;
            set
            {
                SetProperty(ref fri, value);
                OnPropertyChanged("SelectAll");
                Plan.ScheduleWeekly.Friday = value;
            }
        }
        private bool sat;
        public bool Sat
        {
            get => sat;
            set
            {
                SetProperty(ref sat, value);
                OnPropertyChanged("SelectAll");
                Plan.ScheduleWeekly.Saturday = value;
            }
        }
        private bool sun;
        public bool Sun
        {
            get => sun;
            set
            {
                // Raising SelectAll here clears the select-all box as soon as any day, Sunday
                // included, is unticked.
                SetProperty(ref sun, value);
                OnPropertyChanged("SelectAll");
                Plan.ScheduleWeekly.Sunday = value;
            }
        }
    }
}
