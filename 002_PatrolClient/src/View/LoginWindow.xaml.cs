/*
 * Sign-in window bound to the shared LoginWindowViewModel. It starts focus at the first empty
 * field, accepts only digits as company code, blocks clipboard commands on the password and ends
 * the application when it closes last.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using PatrolClient.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PatrolClient.View
{
	public partial class LoginWindow : MetroWindow
	{
		public static bool AutoLogin { get; set; }

		public LoginWindow()
		{
			InitializeComponent();
			this.DataContext = LoginWindowViewModel.Instance;

			// Focus goes to the user name if it is empty, else to the password if that is empty,
			// else to the login button.
			if (string.IsNullOrEmpty(CbUsername.Text))
				CbUsername.Focus();
			else if (string.IsNullOrEmpty(PasswordBox.Password))
				PasswordBox.Focus();
			else
				LoginBtn.Focus();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
		}

		private void MetroWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// A count of one or less means no other window is still open, so closing this one
			// shuts the application down.
			if (Application.Current.Windows.Count <= 1)
				Application.Current.Shutdown();
		}

		private void TbCompanyCode_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// Marking the input handled drops the character, so only digits reach the company code
			// box.
			if (Char.IsNumber(Convert.ToChar(e.Text)))
				e.Handled = false;
			else
				e.Handled = true;
			base.OnPreviewTextInput(e);
			(sender as Telerik.Windows.Controls.RadWatermarkTextBox).Text = (sender as Telerik.Windows.Controls.RadWatermarkTextBox).Text.Trim();
		}

		private void PasswordBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (e.Command == ApplicationCommands.Copy || e.Command == ApplicationCommands.Cut || e.Command == ApplicationCommands.Paste)
				e.Handled = true;
		}
	}
}
