/*
 * Code-behind for the station tree, bound to the single shared AppStationsViewModel instance.
 */
using PatrolClient.ViewModel;
using PatrolModel.Patrols;
using PatrolModel.Plans;
using PatrolModel.Traces;
using Telerik.Windows.Controls;

namespace PatrolClient.View
{
	public partial class AppStationsView : ShowContentView
	{
		public AppStationsView()
		{
			InitializeComponent();
			this.DataContext = AppStationsViewModel.Instance;
		}
	}
}
