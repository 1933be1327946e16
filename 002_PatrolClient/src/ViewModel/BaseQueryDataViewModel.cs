/*
 * Base for views that load a list for a station and show a station-filtered subset. LoadDatas runs
 * on a worker task. BeforeLoadDatas clears both lists on the UI thread, QueryDatas fetches for the
 * user's station and optional date range, and the response status decides what Datas becomes.
 * AfterLoadDatas then rebuilds DisplayDatas from the current station selection and, on success,
 * refreshes the export commands. CanExport depends only on DisplayDatas.
 */
using PatrolClient.Utils;
using PatrolModel.App;
using PatrolModel.Extension;
using PatrolWebApi;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using PatrolClient.ViewModels;
using PatrolModel.Account;

namespace PatrolClient.ViewModel
{
    public abstract class BaseQueryDataViewModel<T> : ExportableContentViewModel, ISelectedStationChangedListener
        where T : class
    {
        public DelegateCommand CRefresh { get; set; }

        private DateQueryInfo _DateQueryInfo;
        public DateQueryInfo DateQueryInfo
        {
            get { return _DateQueryInfo; }
            set { SetProperty(ref _DateQueryInfo, value); }
        }

        private bool _IsLoading;
        public bool IsLoading
        {
            get { return _IsLoading; }
            set { SetProperty(ref _IsLoading, value); }
        }

        private ObservableCollection<T> _Datas;
        public ObservableCollection<T> Datas
        {
            get { return _Datas; }
            set { SetProperty(ref _Datas, value); }
        }

        /// <summary>
        /// Starts as an empty collection, so CanExport and Clear work before the first load.
        /// </summary>
        private ObservableCollection<T> _DisplayDatas = new ObservableCollection<T>();
        public ObservableCollection<T> DisplayDatas
        {
            get { return _DisplayDatas; }
            set { SetProperty(ref _DisplayDatas, value); }
        }

        public BaseQueryDataViewModel()
        {
            CRefresh = new DelegateCommand(LoadDatas);
        }

        public virtual void LoadDatas()
        {
            // Fire-and-forget: callers return at once, and IsLoading signals progress to bindings.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    IsLoading = true;

                    // Returning false skips the query and AfterLoadDatas, but the finally block
                    // still resets IsLoading.
                    if (!BeforeLoadDatas())
                        return;

                    ApiResponse<IList<T>> response = QueryDatas();

                    switch (response.Status)
                    {
                        case ApiResponseStatus.NONE_DATA:
                            // No data yields an empty list. Error statuses leave Datas as
                            // BeforeLoadDatas left it, which is cleared by default.
                            Datas = new ObservableCollection<T>();
                            break;
                        case ApiResponseStatus.SUCCESSFUL:
                            Datas = new ObservableCollection<T>(response.Content);
                            break;
                        default:
                            Error = response.Message;
                            AppStatusViewModel.Instance.ShowError("载入失败:" + Error, 6, false);
                            break;
                    }
                    // Runs for every status, so the display filter is reapplied even after a
                    // failed load.
                    AfterLoadDatas(response.Status);
                }
                catch (Exception e)
                {
                    // Exceptions are only logged; the user sees no error for them.
                    LoggerFactory.Create("BaseQueryDataViewModel").Error(e);
                }
                finally
                {
                    IsLoading = false;
                }
            });
        }

        protected virtual ApiResponse<IList<T>> QueryDatas()
        {
            // A null DateQueryInfo passes null for both bounds.
            DateTime? begin = DateQueryInfo?.Begin;
            DateTime? end = DateQueryInfo?.End;

            return Querier.QueryDatasByStationId(MainWindowViewModel.UserStation.StationId, begin, end);
        }

        public abstract IQueryStationInfo<T> Querier { get; }

        protected virtual long SelectedStationId
        {
            get { return AppStationsViewModel.Instance.SelectedStation.StationId; }
        }
        protected long CurrentStationId
        {
            get { return MainWindowViewModel.UserStation.StationId; }
        }

        protected virtual bool BeforeLoadDatas()
        {
            // Clearing happens on the UI thread because the collections are bound to controls.
            // Invoke blocks the worker until the clear finishes, so the query never overlaps it.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                Datas?.Clear();
                DisplayDatas?.Clear();
            }));
            return true;
        }

        protected virtual void AfterLoadDatas(int responseStatus)
        {
            OnSelectedStationChanged(AppStationsViewModel.Instance.SelectedStation);

            if (responseStatus == ApiResponseStatus.SUCCESSFUL)
                UpdateExportStatus();
        }

        public virtual void OnSelectedStationChanged(Station selectedStation)
        {
            // Filtering happens only when the first item implements IStationData. Otherwise
            // DisplayDatas keeps its current contents.
            if (Datas?.Count > 0 && Datas[0] is IStationData)
            {
                // The filter uses the app-wide selected station, not the selectedStation argument.
                // It keeps items whose StationId matches any station returned by
                // GetRelatedStations for that selection.
                var query = (Datas as IEnumerable<IStationData>)
                           .Where(d => AppStationsViewModel.Instance.SelectedStation.GetRelatedStations(false, true, true)
                                                                .Exists(st => st.StationId == d.StationId))
                           .Select(d => d as T);
                DisplayDatas = new ObservableCollection<T>(query);
            }
        }

        public override bool CanExport { get { return DisplayDatas?.Count > 0; } }
    }
}
