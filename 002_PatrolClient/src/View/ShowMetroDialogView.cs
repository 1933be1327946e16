/*
 * UserControl subclass with only an empty parameterless constructor and no behaviour of its own.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System.Windows;
using System.Windows.Controls;

namespace PatrolClient.View
{
	public class ShowMetroDialogView : UserControl
	{
		public ShowMetroDialogView()
		{
		}
	}
}
