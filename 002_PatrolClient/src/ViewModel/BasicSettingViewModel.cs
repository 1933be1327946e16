/*
 * Provides a generic base view model for settings pages that list records of type T and add, edit
 * or delete them through an ApiBaseInvoker<T>. Add and Update open a BasePopupInfoViewModel<T>
 * through DetailInfoPopupRequest, and the list is reloaded with LoadDatas when the popup closes
 * without being cancelled. Delete asks the subclass for warning text, confirms it in a dialog,
 * calls the invoker and reloads on success. Adding is allowed only while a final station is
 * selected, so that rule is re-checked after each load and each station change.
 */
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using PatrolModel.App;
using PatrolWebApi;
using System;
using System.Windows;

namespace PatrolClient.ViewModel
{
    /// <summary>
    /// T must be cloneable so that edits happen on a copy, and IData supplies the KeyName and
    /// KeyValue used to delete a record.
    /// </summary>
    public abstract class BasicSettingViewModel<T> : BaseQueryDataViewModel<T> where T : class, ICloneable, IData
    {
        /// <summary>
        /// 数据接口
        /// </summary>
        public ApiBaseInvoker<T> Invoker { get; set; }
        /// <summary>
        /// 数据名
        /// </summary>
        public string DataTypeName { get; set; }
        #region 基本命令
        /// <summary>
        /// 添加
        /// </summary>
        public DelegateCommand<T> CAdd { get; set; }
        /// <summary>
        /// 修改
        /// </summary>
        public DelegateCommand<T> CUpdate { get; set; }
        /// <summary>
        /// 删除
        /// </summary>
        public DelegateCommand<T> CDelete { get; set; }
        #endregion
        /// <summary>
        /// 删除前的警告提示内容，返回 Title, Text
        /// </summary>
        protected abstract (string Title, string Text) GetDeleteWarningText(T data);
        #region 帮助界面
        /// <summary>
        /// 详情弹出请求
        /// </summary>
        public InteractionRequest<INotification> DetailInfoPopupRequest { get; private set; }
        #endregion
        #region 构造函数
        public BasicSettingViewModel(ApiBaseInvoker<T> invoker, string dataTypeName)
        {
            Invoker = invoker;
            DataTypeName = dataTypeName;
            // The property pattern is false when no station is selected, so adding needs a
            // selected station whose IsFinalStation is true; the command parameter is ignored by
            // this check.
            CAdd = new DelegateCommand<T>(Add, data => AppStationsViewModel.Instance.SelectedStation is { IsFinalStation: true });
            CUpdate = new DelegateCommand<T>(Update);
            CDelete = new DelegateCommand<T>(Delete);
            DetailInfoPopupRequest = new InteractionRequest<INotification>();
        }
        #endregion
        protected override void AfterLoadDatas(int responseStatus)
        {
            base.AfterLoadDatas(responseStatus);
            // Re-checks the add rule once loading finishes, so the add button reflects the current
            // station.
            CAdd.RaiseCanExecuteChanged();
        }
        #region 准备弹出窗
        /// <summary>
        /// 刷新数据
        /// </summary>
        protected virtual void ReloadDatas(INotification ntf)
        {
            // Only a popup closed with IsCancel false triggers a reload; a cancelled popup or a
            // notification of another type leaves the list unchanged.
            if (ntf is AbstractPopupInfoViewModel { IsCancel: false })
            {
                LoadDatas();
            }
        }
        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="initData">初始化数据</param>
        protected virtual void Add(T initData)
        {
            var viewModel = new BasePopupInfoViewModel<T>(true, initData, Invoker, DataTypeName);
            DetailInfoPopupRequest.Raise(viewModel, notification =>
            {
                ReloadDatas(notification);
            });
        }
        /// <summary>
        /// 更新
        /// </summary>
        protected virtual void Update(T oldData)
        {
            // The popup edits a clone, so the row in the list keeps its old values when the edit
            // is cancelled and only changes through the reload after a save.
            var viewModel = new BasePopupInfoViewModel<T>(false, oldData.Clone() as T, Invoker, DataTypeName);
            DetailInfoPopupRequest.Raise(viewModel, notification =>
            {
                ReloadDatas(notification);
            });
        }
        #endregion
        /// <summary>
        /// 删除
        /// </summary>
        protected virtual async void Delete(T dataToDel)
        {
            var (Title, Text) = GetDeleteWarningText(dataToDel);
            MessageDialogResult messageDialogResult = await ShowConfirmDialog(Title, Text);
            // Only a Negative result stops here; any other dialog result goes on to delete.
            if (messageDialogResult == MessageDialogResult.Negative) return;
            // Deletes by the record's key name and value; on success the list is reloaded,
            // otherwise the server's message is shown.
            var response = Invoker.DeleteData(dataToDel.KeyName, dataToDel.KeyValue);
            if (response.IsSuccessful)
            {
                LoadDatas();
            }
            else
            {
                ShowMessageDialog("删除失败", response.Message);
            }
        }
        /// <summary>
        /// 选中站点发生改变
        /// </summary>
        /// <param name="selectedStation"></param>
        public override void OnSelectedStationChanged(PatrolModel.Account.Station selectedStation)
        {
            base.OnSelectedStationChanged(selectedStation);
            CAdd.RaiseCanExecuteChanged();
            CUpdate.RaiseCanExecuteChanged();
            CDelete.RaiseCanExecuteChanged();
        }
    }
}
