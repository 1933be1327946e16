/*
 * Shows query results in a grid bound to its own new QueryResultViewModel, with a button that
 * clears every column filter.
 */
using PatrolClient.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace PatrolClient.View
{
	public partial class QueryResultView : ShowContentView
	{
		public QueryResultView()
		{
			InitializeComponent();
			this.DataContext = new QueryResultViewModel();
		}

		private void ResetButtonClick(object sender, RoutedEventArgs e)
		{
			// Notifications are held back while each column is cleared, so the grid refilters once
			// instead of once per column.
			ExportView.FilterDescriptors.SuspendNotifications();
			foreach (var column in ExportView.Columns)
			{
				column.ClearFilters();
			}
			ExportView.FilterDescriptors.ResumeNotifications();
		}
	}
}
