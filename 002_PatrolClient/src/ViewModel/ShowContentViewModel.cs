/*
 * Base for content views: provides a bindable error text and a close command that asks the shared
 * content host to close its view. Subclasses may override Close.
 */
using Microsoft.Practices.Prism.Commands;

namespace PatrolClient.ViewModel
{
    public abstract class ShowContentViewModel : ShowMetroDialogViewModel
    {
        private string error;
        public DelegateCommand CClose { get; set; }

        protected virtual void Close()
        {
            AppContentViewModel.Instance.CloseView();
        }

        public string Error
        {
            get { return error; }
            set { SetProperty(ref error, value); }
        }

        public ShowContentViewModel()
        {
            CClose = new DelegateCommand(Close);
        }
    }
}
