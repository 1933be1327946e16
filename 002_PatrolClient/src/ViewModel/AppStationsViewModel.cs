/*
 * Keeps one shared view model for the station tree. After the base class loads the data, the first
 * loaded station becomes both the selection and the user's station. Every station in its tree gets
 * its parent object from the related stations, and the expiry warning, menu and shortcuts are
 * refreshed. Setting SelectedStation re-evaluates the add, update and delete commands and notifies
 * StationChangeListener. Add and Update pass the base class a station built from a clone of the
 * selection, and delete reloads the data after the service call succeeds.
 */
using Microsoft.Practices.Prism.Commands;
using PatrolModel;
using PatrolModel.Account;
using PatrolModel.Extension;
using PatrolWebApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PatrolClient.ViewModel
{
    class AppStationsViewModel : BasicSettingViewModel<Station>
    {        
        /// <summary>
        /// The getter creates the instance on first read. After the setter stores null, the next
        /// read builds a new one.
        /// </summary>
        public static AppStationsViewModel Instance
        {
            get
            {
                instance = instance ?? new AppStationsViewModel();
                return instance;
            }
            set
            {
                instance = value;
            }
        }

        #region Comparing

        /// <summary>
        /// The base class compares stations against the logged-in user's station, which
        /// AfterLoadDatas assigns.
        /// </summary>
        protected override long SelectedStationId => MainWindowViewModel.UserStation.StationId;

        /// <summary>
        /// A new invoker is created on every read of this property.
        /// </summary>
        public override IQueryStationInfo<Station> Querier => new StationInvoker();

        #endregion Comparing

        public ISelectedStationChangedListener StationChangeListener;
        private StationInvoker StationInvoker = new StationInvoker();
        private static AppStationsViewModel instance;
        private Visibility _IsEditable;
        private Station _SelectedStation;

        private AppStationsViewModel() : base(new StationInvoker(), "站点")
        {
            IsEditable = Visibility.Collapsed;

            // A child can be added only while the selection's Level is below its MaxLevel, so
            // Level 2 of MaxLevel 3 still allows one. Update and delete are never enabled for the
            // user's own station. The command parameter is ignored by all three checks.
            CAdd = new DelegateCommand<Station>(Add, s => SelectedStation != null && SelectedStation.Level < SelectedStation.MaxLevel);
            CUpdate = new DelegateCommand<Station>(Update, s => SelectedStation != null && SelectedStation.StationId != MainWindowViewModel.UserStation.StationId);
            CDelete = new DelegateCommand<Station>(DeleteStation, s => SelectedStation != null && SelectedStation.StationId != MainWindowViewModel.UserStation.StationId);
        }

        public Visibility IsEditable
        {
            get
            {
                return _IsEditable;
            }
            set
            {
                SetProperty(ref _IsEditable, value);
            }
        }

        public Station SelectedStation
        {
            get
            {
                return _SelectedStation;
            }
            set
            {
                SetProperty(ref _SelectedStation, value);

                // CanExecute depends on the selection, so the buttons must re-query it each time
                // the selection changes.
                CAdd.RaiseCanExecuteChanged();
                CUpdate.RaiseCanExecuteChanged();
                CDelete.RaiseCanExecuteChanged();

                //刷新
                StationChangeListener?.OnSelectedStationChanged(_SelectedStation);
            }
        }

        protected override void AfterLoadDatas(int responseStatus)
        {
            base.AfterLoadDatas(responseStatus);
            // A failed load (the base class shows its error) or an empty one keeps the user's station as it was.
            if (!(Datas?.Count > 0))
            {
                return;
            }
            // Datas[0] is treated as the user's own station. Assigning it also fires the setter,
            // which refreshes the commands and notifies the listener.
            SelectedStation = MainWindowViewModel.UserStation = Datas?[0];
            AttachParentStation(SelectedStation, Datas?[0].GetRelatedStations(false, true));

            // The warning shows for anything under 30 days, including an already past date, which
            // gives negative days. Otherwise any earlier tip is cleared.
            if ((SelectedStation.StationInfo.ExpiredDate - DateTime.Now).TotalDays < 30)
            {
                AppStatusViewModel.Instance.CompanyVM.NotifyExpiration(SelectedStation.StationInfo.CreateDate, SelectedStation.StationInfo.ExpiredDate, SelectedStation.StationInfo.PaymentTelephone);
            }
            else
            {
                AppStatusViewModel.Instance.CompanyVM.ExpirationTips = null;
            }

            // Invoke runs the menu and shortcut refresh synchronously on the UI dispatcher's
            // thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                AppMenuViewModel.Instance.LoadMenu(MainWindowViewModel.User);
                AppShortcutViewModel.Instance.UpdateShortcut(MainWindowViewModel.UserStation?.StationInfo);
            });
        }

        /// <summary>
        /// Walks the tree depth-first and sets each ParentStation to the matching entry in
        /// allStations. A station whose ParentStationId matches nothing gets null.
        /// </summary>
        void AttachParentStation(Station station, List<Station> allStations)
        {
            station.ParentStation = allStations.FirstOrDefault(s => s.StationId == station.ParentStationId);
            if (station.ChildStations != null)
            {
                foreach (Station s in station.ChildStations)
                {
                    AttachParentStation(s, allStations);
                }
            }
        }

        protected override void Add(Station initData)
        {
            // The new station copies agent, code and parent id from the selection and sits one
            // level below it. Selecting a Level 1 station therefore yields a Level 2 child with
            // the same MaxLevel.
            Station parentStation = SelectedStation.Clone() as Station;
            initData = new Station
            {
                AgentId = parentStation.AgentId,
                Code = parentStation.Code,
                ParentStation = parentStation,
                ParentStationId = parentStation.StationId,
                Level = SelectedStation.Level + 1,
                MaxLevel = SelectedStation.MaxLevel
            };
            base.Add(initData);
        }

        protected override void Update(Station oldData)
        {
            // The incoming argument is replaced by a clone of the selection. A missing parent
            // object is looked up among the selection's related stations.
            oldData = SelectedStation.Clone() as Station;
            if (oldData.ParentStation == null)
            {
                oldData.ParentStation = SelectedStation.GetRelatedStations(true, false).FirstOrDefault(s => s.StationId == oldData.ParentStationId);
            }
            base.Update(oldData);
        }

        #region 新增删除修改

        

        private void DeleteStation(Station station)
        {
            station = SelectedStation;
            string confirmStationName = ShowMetroDialogViewModel.DialogCoordinator.ShowModalInputExternal(MainWindowViewModel.Instance, $"确定要删除站点: {station.Name}?", $"该站点下的所有数据将被清空!\n确认删除请输入该站点名称: {station.Name}");
            // A null answer returns silently. A name that differs shows an error and deletes
            // nothing.
            if (confirmStationName == null)
            {
                return;
            }

            if (confirmStationName != station.Name)
            {
                ShowMessageDialog.Invoke("删除失败", "请输入要删除的站点名称");
                return;
            }

            if (confirmStationName == station.Name)
            {
                var result = StationInvoker.DeleteData(station.KeyName, station.StationId.ToString());
                if (result.IsSuccessful)
                {
                    // Reloading runs AfterLoadDatas again, so the selection returns to the first
                    // loaded station.
                    LoadDatas();
                }
                else
                {
                    ShowMessageDialog.Invoke("删除失败", result.Message);
                }
            }
        }

        #endregion

        protected override (string, string) GetDeleteWarningText(Station data)
        {
            return ($"确定要删除站点: {data.Name}?", "该站点下的所有数据将被清空!");
        }

        /// <summary>
        /// The station tree has no list report, so there is nothing to print.
        /// </summary>
        public override void Print(Control control)
        {
        }

        /// <summary>
        /// Left empty, so this view model takes no action on station-change notifications.
        /// </summary>
        public override void OnSelectedStationChanged(Station selectedStation)
        {

        }
    }
}
