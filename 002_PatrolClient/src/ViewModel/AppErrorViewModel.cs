/*
 * Backs an error popup that shows the passed text; confirming runs the inherited Cancel, while
 * closing shuts down the whole application.
 */
using PatrolClient.Utils;
using Microsoft.Practices.Prism.Commands;
using System.Windows;

namespace PatrolClient.ViewModel
{
    class AppErrorViewModel : AbstractPopupViewModel
    {
        public AppErrorViewModel(string errorInfo)
        {
            Title = "系统错误...";
            ErrorInfo = errorInfo;

            CConfirm = new DelegateCommand(Cancel);
            CClose = new DelegateCommand(ShutdownApplication);
        }

        private void ShutdownApplication()
        {
            Application.Current.Shutdown();
        }

    }
}
