using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using PatrolClient.ViewModels;
using System;
using System.Threading.Tasks;

namespace PatrolClient.ViewModel
{
    /// <summary>
    /// Base of the popup view models raised through InteractionRequest: the notification itself
    /// (Title, Content), the confirm and close commands, the error line, and the window actions that
    /// PopupWindowAction and BasePopupView fill in (Show, Hide, Close). IsCancel stays true unless
    /// the popup ends through Finish.
    /// </summary>
    public abstract class AbstractPopupViewModel : ShowMetroDialogViewModel, INotification
    {
        private string _Title;
        private object _Content;
        private string _ConfirmButtonText = "确定";
        private DelegateCommand _CConfirm;
        private DelegateCommand _CClose;

        public string Title { get => _Title; set => SetProperty(ref _Title, value); }

        public object Content { get => _Content; set => SetProperty(ref _Content, value); }

        public string ConfirmButtonText { get => _ConfirmButtonText; set => SetProperty(ref _ConfirmButtonText, value); }

        public DelegateCommand CConfirm { get => _CConfirm; set => SetProperty(ref _CConfirm, value); }

        public DelegateCommand CClose { get => _CClose; set => SetProperty(ref _CClose, value); }

        public ErrorLabelViewModel ErrorLabelViewModel { get; } = new ErrorLabelViewModel();

        public string ErrorInfo
        {
            get => ErrorLabelViewModel.Error;
            set
            {
                ErrorLabelViewModel.Error = value;
                OnPropertyChanged(nameof(ErrorInfo));
            }
        }

        public bool IsCancel { get; private set; } = true;

        /// <summary>
        /// Closes the popup window; BasePopupView sets it (and adds the overlay's removal).
        /// </summary>
        public Action Close { get; set; }

        public Action Show { get; set; }

        public Action Hide { get; set; }

        protected AbstractPopupViewModel()
        {
            CClose = new DelegateCommand(Cancel);
        }

        /// <summary>
        /// Ends the popup as done: the request's callback sees IsCancel false.
        /// </summary>
        public void Finish()
        {
            IsCancel = false;
            Close?.Invoke();
        }

        public void Cancel()
        {
            IsCancel = true;
            Close?.Invoke();
        }

        public async void HideErrorWithDelay(int seconds)
        {
            await Task.Delay(seconds * 1000);
            ErrorInfo = null;
        }
    }
}
