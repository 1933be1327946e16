/*
 * Generic add-or-edit popup view model that holds one data object and sends it through a web API
 * invoker. The constructor's isAdd flag picks the title, the confirm button text and whether
 * confirming posts or puts the data. On success the popup is finished; on failure the server's
 * message becomes the error text.
 */
using PatrolClient.Utils;
using Microsoft.Practices.Prism.Commands;
using PatrolWebApi;
using System;
using System.Windows;

namespace PatrolClient.ViewModel
{
    public class BasePopupInfoViewModel<T>: AbstractPopupInfoViewModel where T : class
    {
        private T _Data;
        public T Data
        {
            get { return _Data; }
            set { SetProperty(ref _Data, value, () => Data); }
        }

        public ApiBaseInvoker<T> DAO { get; set; }

        public String DataTypeName { get; set; }

        public BasePopupInfoViewModel(bool isAdd, T data, ApiBaseInvoker<T> dao, string dataTypeName)
        {
            Data = data;
            DAO = dao;
            DataTypeName = dataTypeName;
            if (isAdd)
            {
                Title = "新增" + DataTypeName;
                ConfirmButtonText = LanLoader.Load(LanKey.Add);
                CConfirm = new DelegateCommand(() => { AddInfo(); });
            }
            else
            {
                Title = "编辑" + DataTypeName;
                ConfirmButtonText = LanLoader.Load(LanKey.Edit);
                CConfirm = new DelegateCommand(() => { UpdateInfo(); });
            }
        }

        public override Boolean AddInfo()
        {
            ApiResponse<T> response = DAO.PostData(Data);
            if(response.IsSuccessful)
            {
                // A successful post replaces Data with the returned content, so the caller gets
                // any values the server filled in; the put path keeps the local object.
                Data = response.Content;
                Finish();
                return true;
            }
            else
            {
                // The popup stays open and Data is left as it was.
                ErrorInfo = response.Message;
                return false;
            }
        }

        public override Boolean UpdateInfo()
        {
            ApiResponse<T> response = DAO.PutData(Data);
            if (response.IsSuccessful)
            {
                Finish();
                return true;
            }
            else
            {
                ErrorInfo = response.Message;
                return false;
            }
        }
    }
}
