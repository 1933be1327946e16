/*
 * Base for Prism interaction popups. Setting Notification shows the main window overlay. Setting
 * FinishInteraction gives the popup view model a close action that ends the interaction and hides
 * the overlay.
 */
using MahApps.Metro.Controls;
using PatrolClient.ViewModel;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System.Windows;

namespace PatrolClient.View
{
	public class BasePopupView : ShowMetroDialogView, IInteractionRequestAware
	{
		public AbstractPopupViewModel ViewModel { get; set; }
		public System.Action _FinishInteraction { get; set; }

		public System.Action FinishInteraction
		{
			get { return _FinishInteraction; }
			set
			{
				_FinishInteraction = value;
				// Notification must already hold an AbstractPopupViewModel when this setter runs,
				// or the next line has no view model to use.
				ViewModel = _Notification as AbstractPopupViewModel;
				ViewModel.Close = FinishInteraction;
				// This handler is added after the assignment, so one close call both finishes the
				// interaction and removes the overlay.
				ViewModel.Close += () =>
				{
					MainWindow.Instance.HideOverlay();
				};
			}
		}

		public INotification _Notification { get; set; }
		public INotification Notification
		{
			get { return _Notification; }
			set
			{
				_Notification = value;
				MainWindow.Instance.ShowOverlay();
			}
		}
	}
}
