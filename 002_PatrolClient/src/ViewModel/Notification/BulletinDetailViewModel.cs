/*
 * Backs the bulletin detail screen, which either shows an existing bulletin or builds and
 * publishes a new one. The constructor picks the mode from whether a bulletin is passed. Given
 * one, it fills the fields from that bulletin. Given null, it starts a blank bulletin for the
 * logged-in user and loads stations and templates from the server. Choosing a template replaces
 * the editable form entries with that template's entries. Save copies the fields back into
 * Bulletin, checks them with the verifier and posts them, and both a successful save and Close
 * return to the bulletin list.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using PatrolModel.Account;
using PatrolModel.Notificaton;
using PatrolModel.Verify;
using PatrolWebApi;
using PatrolWebApi.Invokers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PatrolClient.ViewModel.Notification
{
    public class BulletinDetailViewModel: ShowContentViewModel
    {
        /// <summary>
        /// One invoker serves both the template query in LoadServerDatas and the post in Save.
        /// </summary>
        private readonly BulletinInvoker Invoker = new BulletinInvoker();
        private readonly BulletinVerifier Verifier = new BulletinVerifier();

        /// <summary>
        /// Set only when the constructor receives null, that is, when a new bulletin is being
        /// published.
        /// </summary>
        public bool IsAddMode { get; set; }
        public string Title { get; set; }
        private bool _IsLoading;
        public bool IsLoading
        {
            get { return _IsLoading; }
            set { this.SetProperty(ref _IsLoading, value); }
        }

        /// <summary>
        /// The object Save fills in and posts; in add mode it starts with only Publisher and
        /// IsTemplate set.
        /// </summary>
        public Bulletin Bulletin { get; set; }

        private List<Bulletin> _Templates;
        /// <summary>
        /// 可供选择的模板
        /// </summary>
        public List<Bulletin> Templates
        {
            get { return _Templates; }
            set { this.SetProperty(ref this._Templates, value); }
        }

        private Bulletin _SelectedTemplate;
        public Bulletin SelectedTemplate
        {
            get { return _SelectedTemplate; }
            set
            {
                this.SetProperty(ref this._SelectedTemplate, value);
                // Picking a template replaces the entries being edited with a new list of the
                // template's entries, so edits made before switching are lost; a null selection
                // sets FormInfos to null.
                this.FormInfos = value?.FormInfos.ToList();
            }
        }

        private List<Station> _Stations;
        public List<Station> Stations
        {
            get { return _Stations; }
            set { this.SetProperty(ref this._Stations, value); }
        }

        private Station _SelectedStation;
        public Station SelectedStation
        {
            get { return _SelectedStation; }
            set { this.SetProperty(ref this._SelectedStation, value); }
        }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { this.SetProperty(ref this._Name, value); }
        }

        private List<FormInfo> _FormInfos;
        public List<FormInfo> FormInfos
        {
            get { return _FormInfos; }
            set { this.SetProperty(ref this._FormInfos, value); }
        }

        public DelegateCommand CSave { get; set; }



        public BulletinDetailViewModel(Bulletin bulletin)
        {
            if (bulletin != null)
            {
                this.Title = "查看公告";
                // Viewing mode reuses the bulletin itself as the selected template, whose setter
                // already copies its entries into FormInfos.
                this.Bulletin = this.SelectedTemplate = bulletin;
                // The station list holds just the bulletin's own station so the selector can show
                // it.
                this.Stations = new List<Station>() { bulletin.Station };
                this.SelectedStation = this.Stations[0];
                this.Name = bulletin.Name;
                this.FormInfos = bulletin.FormInfos.ToList();
            }
            else
            {
                this.IsAddMode = true;
                this.Title = "发布公告";
                this.Bulletin = new Bulletin
                {
                    Publisher = MainWindowViewModel.User.Name,
                    IsTemplate = false
                };
                // Not awaited: the constructor returns at once, and Stations and Templates fill in
                // later.
                this.LoadServerDatas();
            }
            this.CSave = new DelegateCommand(this.Save);
            CClose = new DelegateCommand(Close);
        }

        public async void LoadServerDatas()
        {
            long currentStationId = MainWindowViewModel.UserStation.StationId;
            // Task.Run keeps the blocking web call off the calling thread; the stations offered
            // are those related to the user's own station.
            var result = await Task.Run(() => { return new StationInvoker().QueryRelatedStations(currentStationId, true, true, true); });
            if (result.IsSuccessful)
            {
                this.Stations = result.Content.ToList();
                this.SelectedStation = this.Stations[0];
            }
            else
            {
                this.ShowMessageDialog("站点列表载入失败", "现在无法发布公告,请稍后重试");
                this.Close();
                // Stops here so no templates are requested for a screen that is already closing.
                return;
            }

            // The detail view calls GetBulletin with true and uses the result as Templates; the
            // bulletin list calls the same method with false.
            var bulletinResult = await Task.Run(() => { return this.Invoker.GetBulletin(MainWindowViewModel.User.Id,true); });
            if (bulletinResult.IsSuccessful)
            {
                this.Templates = bulletinResult.Content.ToList();
                // Selecting the first template also fills FormInfos through the SelectedTemplate
                // setter; with no templates, FormInfos becomes null.
                this.SelectedTemplate = this.Templates.FirstOrDefault();
            }
            else
            {
                this.ShowMessageDialog("公告模板载入失败", "现在无法发布公告,请稍后重试");
                this.Close();
            }
        }

        private async void Save()
        {
            Bulletin.Name = this.Name;
            Bulletin.StationId = SelectedStation.StationId;
            // The publish time is stamped on each save attempt, not when the screen opens.
            Bulletin.Time = DateTime.Now;
            this.Bulletin.FormInfos= this.FormInfos;
            string err;
            // Verification runs after the fields are copied, so it checks what the user entered;
            // on failure nothing is posted and err is shown.
            if (!Verifier.VerifyPara(Bulletin,out err))
            {
                ShowMessageDialog("发布失败", err);
                return;
            }
            var result = await Task.Run(() => { return this.Invoker.PostData(Bulletin); });
            if (result.IsSuccessful)
            {
                ShowMessageDialog("发布成功", "");
                AppContentViewModel.Instance.ShowContent(ContentEnum.BulletinList, null);
            }
            else
            {
                ShowMessageDialog("发布失败", result.Message);
            }
        }

        /// <summary>
        /// Every close of this screen, including closes after a failed load, goes back to the
        /// bulletin list.
        /// </summary>
        protected override void Close()
        {
            base.Close();
            AppContentViewModel.Instance.ShowContent(ContentEnum.BulletinList, null);
        }
    }
}
