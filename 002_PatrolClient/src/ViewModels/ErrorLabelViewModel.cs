/*
 * Drives an error label. Setting Error recomputes ShowError, and ClearError resets Error to null.
 */
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using PatrolClient.Utils;

namespace PatrolClient.ViewModels
{
    public class ErrorLabelViewModel : BindableBase
    {
        public DelegateCommand ClearError { get; set; }

        public bool Collapsed { get; set; } = true;

        private string _Error;
        public string Error
        {
            get { return _Error; }
            set
            {
                SetProperty(ref _Error, value);
                // A null error hides the label, and Collapsed chooses between releasing its space
                // or keeping it. An empty string is not null and shows the label. Changing
                // Collapsed alone has no effect until Error is set again.
                ShowError = Error == null ? (Collapsed ? Visibility.Collapsed : Visibility.Hidden) : Visibility.Visible;
            }
        }

        private Visibility _ShowError;
        public Visibility ShowError
        {
            get { return _ShowError; }
            set { SetProperty(ref _ShowError, value); }
        }

        public ErrorLabelViewModel()
        {
            ClearError = new DelegateCommand(() => { Error = null; });
            // Setting Error here initialises ShowError, which is Collapsed by default.
            Error = null;
        }
    }
}
