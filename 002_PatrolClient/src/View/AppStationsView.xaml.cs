/*
 * Code-behind for the station tree, bound to the single shared AppStationsViewModel instance.
 */
using PatrolClient.ViewModel;
using Telerik.Windows.Controls;

namespace PatrolClient.View
{
	public partial class AppStationsView : ShowContentView
	{
		public AppStationsView()
		{
			InitializeComponent();
			this.DataContext = AppStationsViewModel.Instance;
			// Screen switches drop this panel for a new one; dropping its view model too ends its
			// popup trigger, so the shared view model's station popup opens only once.
			Unloaded += (s, e) => DataContext = null;
		}

		private void ExportView_SelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
		{
			if (e.NewValue is PatrolModel.Account.Station station)
			{
				AppStationsViewModel.Instance.SelectedStation = station;
			}
		}
	}
}
