/*
 * Backs a popup for adding or editing a user. It offers the stations and roles the user may be
 * given, shows or hides card entry by role and by the station's RFID setting, and reads a card or
 * device id from the serial port into the user's card field. The constructor loads stations first,
 * and builds the roles, both read commands and the serial-port listener registration only when at
 * least one station is found. On save, the chosen role and station are copied into User and
 * assigned to Data, checked by UserVerifier, and only then passed to the base add or update.
 */
using DravaRo;
using log4net;
using Microsoft.Practices.Prism.Commands;
using PatrolClient.Utils;
using PatrolModel;
using PatrolModel.Account;
using PatrolModel.Extension;
using PatrolModel.Verify;
using PatrolWebApi;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PatrolClient.ViewModel
{
    public class UserInfoViewModel : BasePopupInfoViewModel<User>, ISerialPortStateChangedListener
    {
        private Visibility _ShowCard;
        public Visibility ShowCard
        {
            get { return _ShowCard; }
            set { SetProperty(ref _ShowCard, value, "ShowCard"); }
        }

        private bool _RoleSelectable;        
        public bool RoleSelectable
        {
            get { return _RoleSelectable; }
            set { SetProperty(ref _RoleSelectable, value, "RoleSelectable"); }
        }
        
        private bool _UsernameEnable;
        public bool UsernameEnable
        {
            get { return _UsernameEnable; }
            set { SetProperty(ref _UsernameEnable, value, "UsernameEnable"); }
        }

        private List<Role> _Roles;
        public List<Role> Roles
        {
            get { return _Roles; }
            set { SetProperty(ref _Roles, value, "Roles"); }
        }

        private Role _Role;
        public Role SelectRole 
        { 
            get { return _Role; }
            // Each assignment recomputes ShowCard: the card field is visible only for a patroller
            // whose logged-in station reports RFID true, and a null station or station info hides
            // it. When a patroller's station reports RFID explicitly false, a fixed card value is
            // written into User.UserInfo.Card; a null station leaves the card unchanged.
            set 
            {                
                SetProperty(ref _Role, value, "SelectRole"); 
                if (_Role.Type == Role.Patroller)
                {
                    if (MainWindowViewModel.UserStation?.StationInfo?.RFID == true)
                    {
                        ShowCard = Visibility.Visible;
                    }
                    else
                    {
                        ShowCard = Visibility.Collapsed;
                    }
                }
                else
                {
                    ShowCard = Visibility.Collapsed;
                }

                if (_Role.Type == Role.Patroller)
                {
                    if (MainWindowViewModel.UserStation?.StationInfo?.RFID == false)
                    {
                        User.UserInfo.Card = "0000000000";                        
                    }
                }
            }
        }

        private List<Station> _Stations;
        public List<Station> Stations
        {
            get { return _Stations; }
            set { SetProperty(ref _Stations, value, "Stations"); }
        }

        private Station _SelectedStation;
        public Station SelectedStation
        {
            get { return _SelectedStation; }
            set { SetProperty(ref _SelectedStation, value, "SelectedStation"); }
        }

        private User _User;
        public User User
        {
            get { return _User; }
            set { SetProperty(ref _User, value, "User"); }
        }

        public DelegateCommand CReadDeviceId { get; set; }

        public DelegateCommand CReadCard { get; set; }

        private UserVerifier UserVerifier = new UserVerifier();

        /// <summary>
        /// User is assigned before LoadStations because its station lookup reads User.StationId,
        /// and SelectedStation starts as user.Station so it remains the choice when no loaded
        /// station matches.
        /// </summary>
        public UserInfoViewModel(User user, bool isAdd,  string title) : base(isAdd, user, new UserInvoker(), title)
        {
            User = user;
            SelectedStation = user.Station;            
            UsernameEnable = true;
            if (LoadStations())
            {
                LoadRoles(isAdd, !user.IsManager);
                // Both read commands stay disabled while SerialPortManager reports a write in
                // progress; onPortWrittingStateChanged makes the UI re-check this.
                CReadDeviceId = new DelegateCommand(ReadDeviceId, () => { return !SerialPortManager.Instance.IsWritting; });
                CReadCard = new DelegateCommand(SingleReadCard, () => { return !SerialPortManager.Instance.IsWritting; });
                SerialPortManager.Instance.AddListener(this);
            }
        }

        private async void ReadDeviceId()
        {
            // The card is cleared before the await, so a failed read leaves it null while the
            // error text shows for three seconds.
            User.UserInfo.Card = null;
            var writeFlow = await SerialPortUtil.Write(new GetDeviceID());
            if (writeFlow.Check(-1))
            {
                User.UserInfo.Card = (writeFlow as GetDeviceID).DeviceID;
            }
            else
            {
                ErrorInfo = "机号读取失败:" + writeFlow.ResultText;
                HideErrorWithDelay(3);
            }
        }

        private async void SingleReadCard()
        {            
            // Same flow as ReadDeviceId, but it takes Card from a single-read response instead of
            // the device id.
            User.UserInfo.Card = null;
            var writeFlow = await SerialPortUtil.Write(new GetSingleRead());
            if (writeFlow.Check(-1))
            {
                User.UserInfo.Card = (writeFlow as GetSingleRead).Card;
            }
            else
            {
                ErrorInfo = "钮号读取失败:" + writeFlow.ResultText;
                HideErrorWithDelay(3);
            }
        }

        /// <summary>
        /// isPatroller comes from !user.IsManager. The ShowCard set here can be overridden straight
        /// away by the SelectRole setter; for example, adding a non-manager gives Roles =
        /// [Patroller], and visibility then follows the station's RFID flag.
        /// </summary>
        private void LoadRoles(bool isAddUser, bool isPatroller)
        {
            ShowCard = isPatroller ? Visibility.Visible : Visibility.Collapsed;
            if (isAddUser)         
            {
                this.RoleSelectable = false;
                Roles = new List<Role> { isPatroller ? new Role(Role.Patroller) : new Role(Role.Manager) };
                SelectRole = Roles[0];
            }
            else
            {
                // Users cannot change their own role: the list is selectable only when the edited
                // user is not the logged-in MainWindowViewModel.User.
                this.RoleSelectable = !(User.Id == MainWindowViewModel.User.Id);
                Roles = new List<Role> { new Role(Role.SystemManager), new Role(Role.Manager) };
                // Patroller is offered only when the user's station is a final station or the user
                // already holds that role; SelectRole is then the entry matching the stored
                // RoleType.
                if (User.Station.IsFinalStation || User.RoleType == Role.Patroller)
                {
                    Roles.Add(new Role(Role.Patroller));
                }
                SelectRole = Roles.Find(r => r.Type == User.RoleType);
            }           
        }

        private bool LoadStations()
        {
            Stations = MainWindowViewModel.UserStation.GetRelatedStations(false, true, true);
            // A station matching the user's StationId replaces the initial selection; the method
            // returns true only when the related-station list is non-empty.
            SelectedStation = Stations.Find(s => s.StationId == User.StationId) ?? SelectedStation;
            return Stations.Count > 0;
        }

        private void UpdateStatus()
        {
            
        }

        private void UpdateUserFromUI()
        {            
            User.RoleType = SelectRole.Type;
            // Only Manager and Patroller take the selected station's id; any other role, such as
            // SystemManager, keeps its existing StationId.
            switch (User.RoleType)
            {
                case Role.Manager:
                    {
                        User.StationId = SelectedStation.StationId;
                        break;
                    }
                case Role.Patroller:
                    {
                        User.StationId = SelectedStation.StationId;
                        break;
                    }
                default:
                    break;
            }
            Data = User;
        }
        

        /// <summary>
        /// When verification fails, the message goes to ErrorLabelViewModel.Error and false is
        /// returned without calling the base add; UpdateInfo follows the same order.
        /// </summary>
        public override bool AddInfo()
        {
            UpdateUserFromUI();
            string err;
            if (!UserVerifier.VerifyPara(Data, out err))
            {
                ErrorLabelViewModel.Error = err;
                return false;
            }
            return base.AddInfo();
        }

        public override bool UpdateInfo()
        {
            UpdateUserFromUI();
            string err;
            if (!UserVerifier.VerifyPara(Data, out err))
            {
                ErrorLabelViewModel.Error = err;
                return false;
            }
            return base.UpdateInfo();
        }

        /// <summary>
        /// Called by SerialPortManager once this instance is registered as a listener; it only asks
        /// both commands to re-evaluate their can-execute checks.
        /// </summary>
        public void onPortWrittingStateChanged(bool isWrite)
        {
            CReadCard.RaiseCanExecuteChanged();
            CReadDeviceId.RaiseCanExecuteChanged();
        }
    }
}
