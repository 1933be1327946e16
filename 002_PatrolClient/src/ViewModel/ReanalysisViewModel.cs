/*
 * Asks the server to reanalyse the user's station data for a chosen date range, which runs by
 * default from the start of today up to now. Confirming closes the popup first and then shows a
 * confirmation dialog. Unless that dialog is answered negatively, the request is sent and its
 * outcome is shown in a message dialog.
 */
using System;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.Prism.Commands;
using PatrolClient.Utils;
using PatrolModel.Extension;
using PatrolWebApi;

namespace PatrolClient.ViewModel
{
    class ReanalysisViewModel : AbstractPopupViewModel
    {
        public DateQueryInfo DateQueryInfo { get; set; }

        private readonly AdminInvoker _adminInvoker = new AdminInvoker();

        public ReanalysisViewModel()
        {
            Title = "重新分析";
            CConfirm = new DelegateCommand(Reanalysis, CanExecute);
            DateQueryInfo = new DateQueryInfo(DateTime.Now.SetBeginOfDay(), DateTime.Now, () => CConfirm.RaiseCanExecuteChanged());
        }

        public async void Reanalysis()
        {
            Finish();
            // Any result other than Negative lets the request go ahead.
            if (await ShowConfirmDialog(LanLoader.Load("ReanalysisRequestTitle"), LanLoader.Load("ReanalysisRequestMessage", DateQueryInfo.GetQueryTime())) != MessageDialogResult.Negative)
            {
                // Begin and End are read with .Value, which relies on CanExecute having accepted
                // the range.
                var response = _adminInvoker.Reanalysis(MainWindowViewModel.UserStation.StationId, DateQueryInfo.Begin.Value, DateQueryInfo.End.Value);
                if (response.IsSuccessful)
                {
                    ShowMessageDialog(LanLoader.Load("ReanalysisSuccess"), null);
                }
                else
                {
                    ShowMessageDialog(LanLoader.Load("ReanalysisFailed"), response.Message);
                }
            }
        }

        private bool CanExecute()
        {
            if (DateQueryInfo.CanQuery(out var error))
            {
                ErrorInfo = null;
                return true;
            }
            ErrorInfo = error;
            return false;
        }
    }
}
