/*
 * Lists the logged-in user's bulletins and lets the user add, view or delete them. Rows come from
 * QueryDatas, which calls GetBulletin with false. Selecting a station narrows the displayed rows
 * to bulletins of related stations. Adding and viewing both open the detail screen, and a
 * successful delete reloads the whole list.
 */
using Microsoft.Practices.Prism.Commands;
using PatrolModel.Account;
using PatrolModel.Extension;
using PatrolModel.Notificaton;
using PatrolWebApi;
using PatrolWebApi.Invokers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PatrolClient.ViewModel.Notification
{
    public class BulletinsViewModel:BaseQueryDataViewModel<Bulletin>
    {
        public override IQueryStationInfo<Bulletin> Querier
        {
            // A new invoker is built on each access, so QueryDatas and DeleteBulletin each work
            // with their own instance.
            get { return new BulletinInvoker(); }
        }

        protected override PatrolWebApi.ApiResponse<System.Collections.Generic.IList<Bulletin>> QueryDatas()
        {
            return ((Querier as BulletinInvoker).GetBulletin(MainWindowViewModel.User.Id, false));
        }

        public DelegateCommand CAdd { get; set; }
        public DelegateCommand<Bulletin> CLookDetail { get; set; }

        public DelegateCommand<Bulletin> CDelete { get; set; }

        public BulletinsViewModel()
        {
            this.CAdd = new DelegateCommand(this.AddBulletin);
            this.CLookDetail = new DelegateCommand<Bulletin>(b => LookBulletinDetail(b));
            this.CDelete = new DelegateCommand<Bulletin>(b => DeleteBulletin(b));
            LoadDatas();

        }

        /// <summary>
        /// Filters against the shared AppStationsViewModel selection rather than the
        /// selectedStation argument. A bulletin is kept only when its StationId matches one of that
        /// station's related stations.
        /// </summary>
        public override void OnSelectedStationChanged(Station selectedStation)
        {
            var dat = from d in Datas
                      where AppStationsViewModel.Instance.SelectedStation.GetRelatedStations(false, true, true).Exists(st=>d.StationId==st.StationId)
                      select d;
            this.DisplayDatas = new System.Collections.ObjectModel.ObservableCollection<Bulletin>(dat);
        }

        private void AddBulletin()
        {
            // Passing null makes the detail view start in add mode.
            AppContentViewModel.Instance.ShowContent(ContentEnum.BulletinDetail, new BulletinDetailViewModel(null));
        }

        private void LookBulletinDetail(Bulletin bulletin)
        {
            AppContentViewModel.Instance.ShowContent(ContentEnum.BulletinDetail, new BulletinDetailViewModel(bulletin));
        }

        private async void DeleteBulletin(Bulletin bulletin)
        {
            // Deletion is keyed on the "ID" field with the bulletin's Id. On success the list is
            // fetched again rather than the row being removed locally.
            var result = await Task.Run(() => { return (this.Querier as BulletinInvoker).DeleteData("ID", bulletin.Id); });
            if (!result.IsSuccessful)
            {
                ShowMessageDialog("公告删除失败",result.Message);
            }
            else
            {
                LoadDatas();
            }
        }

        public override void Print(System.Windows.Controls.Control control)
        {
        }
    }
}
