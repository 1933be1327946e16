/*
 * Shows MahApps Metro dialogs for the main window's view model through a static
 * IDialogCoordinator, which must be assigned before either delegate is used. Message dialogs are
 * queued to the UI dispatcher and not awaited, so callers on any thread return at once. The
 * confirm dialog is called directly, and its task is returned for the caller to await.
 */
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace PatrolClient.ViewModel
{
    public class ShowMetroDialogViewModel : BindableBase
    {
        public static IDialogCoordinator DialogCoordinator { get; set; }


        public Action<string, string> ShowMessageDialog
        {
            get
            {
                return (title, message) =>
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        DialogCoordinator?.ShowMessageAsync(MainWindowViewModel.Instance, title, message);
                    }));
                };
            }
        }
        public Func<String, String, Task<MessageDialogResult>> ShowConfirmDialog
        {
            get
            {
                return (title, message) =>
                {
                    // When DialogCoordinator is unassigned, this expression yields null rather
                    // than a task.
                    return DialogCoordinator?.ShowMessageAsync(MainWindowViewModel.Instance, title, message, MessageDialogStyle.AffirmativeAndNegative, new MetroDialogSettings()
                    {
                        AffirmativeButtonText = "确定",
                        NegativeButtonText = "取消",
                    });
                };
            }
        }

      

    }
}
