/*
 * Lets the user pick a station and date range, lists that station's patrollers ranked by how many
 * location records they have, and replays the selected patroller's track on a map page hosted in a
 * WebBrowser. Construction loads the map page and the related stations. Query then fetches the
 * patrollers and their per-user record counts. Selecting a patroller fetches that patroller's
 * records, converts their coordinates and pushes them to the page through script calls. The
 * playback commands call page script functions and track started and playing state, so a second
 * Start resumes rather than restarts.
 */
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using PatrolClient.Utils;
using PatrolModel.Extension;
using PatrolWebApi;
using PatrolWebApi.Dto;
using PatrolWebApi.Dto.Location;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Threading.Tasks;

namespace PatrolClient.ViewModel
{
    public class QueryLocationViewModel : ShowContentViewModel
    {

        /// <summary>
        /// Starts true from its field initializer and is first cleared when the map page reports
        /// completion through the scripting helper.
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public DateQueryInfo DateQueryInfo
        {
            get => _DateQueryInfo;
            set => SetProperty(ref _DateQueryInfo, value);
        }

        public PatrolModel.Account.Station SelectedStation
        {
            get => _SelectedStation;
            set => SetProperty(ref _SelectedStation, value);
        }

        public ObservableCollection<PatrolModel.Account.Station> Stations { get; set; } = new ObservableCollection<PatrolModel.Account.Station>();

        public ObservableCollection<PatrollerItemVM> Patrollers
        {
            get => _patrollers;
            set => SetProperty(ref _patrollers, value);
        }

        public PatrollerItemVM SelectedPatroller
        {
            get => _selectedPatroller;
            // Every assignment triggers a record fetch and redraw. This includes null, for example
            // after Query replaces Patrollers, in which case the map is only cleared.
            set
            {
                SetProperty(ref _selectedPatroller, value);
                GetLocationRecords();

            }
        }

        public bool ShowAnimationPanel
        {
            get => _ShowAnimationPanel;
            set => SetProperty(ref _ShowAnimationPanel, value);
        }

        public DelegateCommand CStart { get; set; }
        public DelegateCommand CPause { get; set; }
        public DelegateCommand CStop { get; set; }

        public bool IsPlaying
        {
            get => _IsPlaying;
            set => SetProperty(ref _IsPlaying, value);
        }

        /// <summary>
        /// Each assignment is forwarded to the page's setAnimationSpeed function. The initial value
        /// of 200 is not pushed until the first set.
        /// </summary>
        public double AnimationSpeed
        {
            get => _animationSpeed;
            set
            {
                SetProperty(ref _animationSpeed, value);
                browser.InvokeScript("setAnimationSpeed", value);
            }
        }

        public DelegateCommand CQuery { get; set; }

        private ObservableCollection<PatrollerItemVM> _patrollers = new ObservableCollection<PatrollerItemVM>();

        private readonly LocationRecordInvoker LocationRecordInvoker = new LocationRecordInvoker();
        /// <summary>
        /// _IsStarted separates a first start from a resume after pause. It is only reset by
        /// StopAnimation.
        /// </summary>
        private bool _IsStarted, _IsPlaying, _isLoading = true;

        private double _animationSpeed = 200;

        private List<LocationRecordDto> LocationRecords = new List<LocationRecordDto>();

        private DateQueryInfo _DateQueryInfo;

        private readonly System.Windows.Controls.WebBrowser browser;


        public QueryLocationViewModel(WebBrowser webBrowser)
        {
            browser = webBrowser;

            // The default range runs from the start of this month to the end of today, and the
            // callback re-evaluates CQuery when the dates change. CQuery does not exist yet at
            // this point, which is why the call is null-conditional.
            DateQueryInfo = new DateQueryInfo(DateTime.Now.SetBeginOfMonth().SetBeginOfDay(), DateTime.Now.SetEndOfDay(), () => CQuery?.RaiseCanExecuteChanged());

            // Runs before the commands are created. It also overwrites Begin, so the month-start
            // default above does not survive.
            Initial();

            CQuery = new DelegateCommand(Query);
            CStart = new DelegateCommand(StartAnimation);
            CPause = new DelegateCommand(PauseAnimation);
            CStop = new DelegateCommand(StopAnimation);
        }

        private PatrolModel.Account.Station _SelectedStation;
        private PatrollerItemVM _selectedPatroller;
        private bool _ShowAnimationPanel;


        /// <summary>
        /// Stops any playback first so the cleared map is not still animating. It then reloads
        /// patrollers off the UI thread, attaches the record counts and sorts by them. On a
        /// patroller load failure the view closes and the method returns without clearing
        /// IsLoading.
        /// </summary>
        private async void Query()
        {
            if (IsPlaying)
            {
                StopAnimation();
            }
            IsLoading = true;

            Patrollers.Clear();

            ClearMapLocations();

            var usersResponse = await Task.Run(() => new UserInvoker().QueryPatrollers(SelectedStation.StationId, false));
            if (usersResponse.IsSuccessful)
            {
                Patrollers.AddRange(usersResponse.Content.Select(s => new PatrollerItemVM()
                {
                    Patroller = s
                }));
            }
            else
            {
                ShowMessageDialog("巡检员数据载入失败", "请检查网络连接");
                Close();
                return;
            }

            // Unlike the patroller fetch, this call runs synchronously on the calling thread.
            var Response = LocationRecordInvoker.GetCount(DateQueryInfo.Begin.Value, DateQueryInfo.End.Value, SelectedStation.StationId);
            switch (Response.Status)
            {
                case ApiResponseStatus.SUCCESSFUL:
                    {
                        foreach (var item in Response.Content)
                        {
                            // Counts are matched by user id. Counts for users not in the list are
                            // dropped, and patrollers without a count keep 0.
                            var p = Patrollers.FirstOrDefault(u => u.Patroller.Id == item.UserId);
                            if (p != null)
                            {
                                p.RecordCount = item.RecordCount;
                            }
                        }

                        // Builds a new collection instead of sorting in place so the Patrollers
                        // setter raises a change notification. For example, counts 3, 10, 0 become
                        // 10, 3, 0.
                        Patrollers = new ObservableCollection<PatrollerItemVM>(Patrollers.OrderByDescending(p => p.RecordCount));
                        break;
                    }
                // No data leaves every count at 0 and the list in server order.
                case ApiResponseStatus.NONE_DATA:
                    break;
                default:
                    ShowMessageDialog("轨迹记录查询失败,请重试", Response.Message);
                    break;
            }

            IsLoading = false;
        }

        private async void GetLocationRecords()
        {
            ClearMapLocations();

            // Only a selection with a positive count is fetched. A null selection or a zero count
            // leaves the map cleared.
            if (SelectedPatroller?.RecordCount > 0)
            {
                IsLoading = true;

                var Response = LocationRecordInvoker.Query(DateQueryInfo.Begin.Value, DateQueryInfo.End.Value, SelectedPatroller.Patroller.Id);

                switch (Response.Status)
                {
                    case ApiResponseStatus.SUCCESSFUL:
                        IsLoading = false;
                        // Records are filtered again to the selected range and sorted by time, so
                        // the animation plays in chronological order.
                        AddMapLocations(Response.Content.Where(d => d.Time >= DateQueryInfo.Begin.Value && d.Time <= DateQueryInfo.End.Value).OrderBy(l => l.Time).ToList());
                        break;
                    case ApiResponseStatus.NONE_DATA:
                        await ShowConfirmDialog("查询完成", "未找到符合条件的轨迹记录");
                        break;
                    default:
                        ShowMessageDialog("轨迹记录查询失败", Response.Message);
                        break;
                }
                IsLoading = false;
            }
        }

        /// <summary>
        /// Converts each record from WGS-84 to GCJ-02 in place, mutating the passed DTOs. It then
        /// sends each record to the page's addLocation in list order, and initAnimate runs only
        /// after all points are added.
        /// </summary>
        private void AddMapLocations(List<LocationRecordDto> locationRecordDtos)
        {
            LocationRecords.Clear();

            locationRecordDtos.ForEach(f =>
            {
                var gps = GPSConverter.WGS84_to_GCJ02((double)f.Latitude, (double)f.Longitude);
                f.Longitude = ((decimal)gps.GetLng());
                f.Latitude = ((decimal)gps.GetLat());
            });

            LocationRecords.AddRange(locationRecordDtos);

            ShowAnimationPanel = true;

            foreach (var record in LocationRecords)
            {
                browser.InvokeScript("addLocation",
                    record.Id,
                    record.Time,
                    record.UserName,
                    record.PlanName,
                    record.RouteName,
                    record.Longitude,
                    record.Latitude,
                    record.Speed);
            }

            browser.InvokeScript("initAnimate");
         }

        /// <summary>
        /// Resets the local record list, hides the playback panel and removes the page's markers so
        /// the view and the map stay in step.
        /// </summary>
        private void ClearMapLocations()
        {
            LocationRecords.Clear();
            ShowAnimationPanel = false;
            browser.InvokeScript("clearLocations");
        }

        public async void Initial()
        {
            // Overrides the constructor's month-start default with exactly 90 days before now,
            // keeping the current time of day rather than the start of the day.
            DateQueryInfo.Begin = DateTime.Now.AddDays(-90);

            browser.NavigateToString(Resource.HtmlRes.LocationRecordsMap);
            // Exposes the helper to the page's script. The page calls back through
            // MapCompleteAction once the map is ready, which clears the initial loading state.
            browser.ObjectForScripting = new ScriptingHelper()
            {
                MapCompleteAction = () =>
                {
                    IsLoading = false;
                }
            };

            var response = await Task.Run(() => new StationInvoker().QueryRelatedStations(MainWindowViewModel.UserStation.StationId, false, true, true));

            if (response.IsSuccessful)
            {
                Stations.AddRange(response.Content.ToList());

                // The first related station becomes the default selection that Query uses.
                SelectedStation = Stations[0];
            }
            else
            {
                ShowMessageDialog("站点数据载入失败", "请检查网络连接");
                Close();
            }

        }

        /// <summary>
        /// The first call starts the animation and later calls resume it, until StopAnimation
        /// resets _IsStarted.
        /// </summary>
        private void StartAnimation()
        {
            if (!_IsStarted)
            {
                browser.InvokeScript("startAnimation");
            }
            else
            {
                browser.InvokeScript("resumeAnimation");
            }

            _IsStarted = IsPlaying = true;
        }

        private void PauseAnimation()
        {
            browser.InvokeScript("pauseAnimation");

            IsPlaying = false;
        }

        /// <summary>
        /// Clearing _IsStarted makes the next Start begin from the first point instead of resuming.
        /// Query relies on this when it stops playback before reloading.
        /// </summary>
        private void StopAnimation()
        {
            browser.InvokeScript("stopAnimation");

            _IsStarted = IsPlaying = false;
        }

        /// <summary>
        /// Row model for the patroller list. RecordCount raises change notifications so counts
        /// assigned after loading appear in the bound list.
        /// </summary>
        public class PatrollerItemVM : BindableBase
        {
            public PatrolModel.Account.User Patroller { get; set; }
            public long RecordCount
            {
                get => _RecordCount;
                set => SetProperty(ref _RecordCount, value);
            }

            private long _RecordCount;
        }

    }
}
