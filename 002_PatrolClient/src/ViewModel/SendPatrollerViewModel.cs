/*
 * Shows the given users as checkable rows in a popup and, on confirm, writes the checked ones to
 * the patrol device over the serial port. The send clears the device's worker data, sets the
 * worker count, then writes one info command per checked user, awaiting and checking each reply
 * before the next. Select-all, per-row checks and the port-state callback keep the SelectAll flag
 * and the confirm command's enabled state in step.
 */
using DravaRo;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using PatrolClient.Utils;
using PatrolModel.Account;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace PatrolClient.ViewModel
{
    public class SendPatrollerViewModel : AbstractPopupViewModel, ISerialPortStateChangedListener
    {
        public DelegateCommand CItemCheck { get; set; }
        public DelegateCommand CSelectAll { get; set; }

        /// <summary>
        /// A null list leaves Users empty; each row starts unchecked and takes its name and card
        /// from the user.
        /// </summary>
        public SendPatrollerViewModel(List<User> users)
        {
            Title = "发送巡检员";
            ShowProgress = Visibility.Collapsed;
            Users = new ObservableCollection<UserItem>();
            if(users != null)
            {
                foreach (var user in users)
                {
                    Users.Add(new UserItem
                    {
                        Name = user.Name,
                        Selected = false,
                        Card = user.UserInfo.Card
                    });
                }
            }

            CItemCheck = new DelegateCommand(OnAddItemCheck);
            CSelectAll = new DelegateCommand(OnSelectAll);
            // Confirm is enabled only while at least one row is checked, the port is not writing
            // and no send is in progress, so every change to these must re-raise
            // CanExecuteChanged.
            CConfirm = new DelegateCommand(SendWorker, () => Users.Count(u => u.Selected) > 0
                && !SerialPortManager.Instance.IsWritting && ShowProgress != Visibility.Visible);
        }

        private void OnSelectAll()
        {
            SelectAll = !SelectAll;
        }

        /// <summary>
        /// The first failed reply ends the sequence and its result text becomes the error; on
        /// success it calls Finish and returns without hiding progress.
        /// </summary>
        async void SendWorker()
        {
            ErrorInfo = null;
            // Showing progress before re-evaluating disables confirm, so a second click cannot
            // start an overlapping send.
            ShowProgress = Visibility.Visible;
            CConfirm.RaiseCanExecuteChanged();
            string errorStr = null;

            //  清空巡检器巡检员信息
            var flow = await SerialPortUtil.Write(new ClearWorkerInfo());
            if(flow.Check())
            {
                var users = Users.ToList();
                users = users.FindAll(u => u.Selected);
                //  设置巡检员数量
                var flow1 = await SerialPortUtil.Write(new SetWorkerCount(users.Count));
                if(flow1.Check())
                {
                    // The device index is the position among checked users, not among all rows:
                    // with rows A, B, C and only B and C checked, the count is 2, B is sent as 0
                    // and C as 1.
                    for(var i = 0; i < users.Count; i++)
                    {
                        var user = users[i];
                        var flow2 = await SerialPortUtil.Write(new SetWorkerInfo(i, user.Card, user.Name));
                        if(!flow2.Check())
                        {
                            errorStr = flow2.Result.ToLanString();
                            break;
                        }
                    }

                    if(errorStr == null)
                    {
                        Finish();
                        AppStatusViewModel.Instance.ShowInfo(LanLoader.Load("WorkerSendToDeviceSuccess"), 3);
                        return;
                    }
                }
                else
                {
                    errorStr = flow1.Result.ToLanString();
                }
            }
            else
            {
                errorStr = flow.Result.ToLanString();
            }

            // Reached only on failure: hide progress, wrap the reply text into the localized
            // failure message and let confirm be enabled again.
            ShowProgress = Visibility.Collapsed;
            ErrorInfo = LanLoader.Load("WorkerSendToDeviceFailed", errorStr);
            CConfirm.RaiseCanExecuteChanged();
        }

        private ObservableCollection<UserItem> _Users;

        public ObservableCollection<UserItem> Users
        {
            get => _Users;
            set
            {
                SetProperty(ref _Users, value);
            }
        }

        public bool SelectAll
        {
            get => selectAll;
            set
            {
                SetProperty(ref selectAll, value);
                foreach (var userItem in Users)
                {
                    userItem.Selected = value;
                }
                CConfirm.RaiseCanExecuteChanged();
            }
        }

        private Visibility _ShowProgress;

        public Visibility ShowProgress
        {
            get => _ShowProgress;
            set
            {
                SetProperty(ref _ShowProgress, value);
            }
        }

        /// <summary>
        /// Writes the backing field rather than the setter, so syncing the flag does not push a
        /// value back into every row; the notification is raised by hand. With no rows, All returns
        /// true and the flag reads as checked.
        /// </summary>
        private void OnAddItemCheck()
        {
            selectAll = Users.All(item => item.Selected);
            OnPropertyChanged(nameof(SelectAll));
            CConfirm.RaiseCanExecuteChanged();
        }

        bool selectAll = false;

        public void onPortWrittingStateChanged(bool isWrite)
        {
            CConfirm.RaiseCanExecuteChanged();
        }

        public class UserItem : BindableBase
        {
            private bool _Selected;
            private string name;
            private string _Card;

            public bool Selected
            {
                get => _Selected;
                set
                {
                    SetProperty(ref _Selected, value);
                }
            }

            public string Name
            {
                get => name;
                set
                {
                    SetProperty(ref name, value);
                }
            }

            public string Card
            {
                get => _Card;
                set
                {
                    SetProperty(ref _Card, value);
                }
            }
        }
    }
}
