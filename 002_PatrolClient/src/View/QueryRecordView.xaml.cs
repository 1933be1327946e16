/*
 * Shows patrol records in a filterable grid and tags attachment rows during Excel export. Style
 * setup resets the row counter and the view model's attachment map. Each exported row then raises
 * the counter, and if it has attachments it gets a top-aligned style and is stored under its
 * index.
 */
using PatrolClient.ViewModel;
using PatrolModel.Records;
using System.Windows;
using System.Windows.Controls;
using static Telerik.Windows.Controls.GridViewExcelMLVisualExportParameters;

namespace PatrolClient.View
{
	public partial class QueryRecordView : ShowContentView
	{
		/// <summary>
		/// One-based index of the row being exported. It is reset each time export styles are
		/// initialized.
		/// </summary>
		int ExportingRowIndex = 0;
		QueryRecordViewModel ViewModel = new QueryRecordViewModel();
		public QueryRecordView()
		{
			InitializeComponent();
			this.DataContext = ViewModel;
		}

		private void ResetButtonClick(object sender, RoutedEventArgs e)
		{
			ExportView.FilterDescriptors.SuspendNotifications();
			foreach (var column in ExportView.Columns)
			{
				column.ClearFilters();
			}
			ExportView.FilterDescriptors.ResumeNotifications();
		}

		private void ExportView_InitializingExcelMLStyles(object sender, Telerik.Windows.Controls.GridView.ExcelMLStylesEventArgs e)
		{
			// Clearing here keeps entries from an earlier export out of this one's attachment map.
			ExportingRowIndex = 0;
			ViewModel.RowAttachments.Clear();
			Telerik.Windows.Controls.GridView.ExcelMLStyle hasAttStyle = new Telerik.Windows.Controls.GridView.ExcelMLStyle("hasAttStyle");
			hasAttStyle.Alignment.Vertical = Telerik.Windows.Controls.GridView.ExcelMLVerticalAlignment.Top;
			e.Styles.Add(hasAttStyle);
		}

		private void ExportView_ElementExporting(object sender, Telerik.Windows.Controls.GridViewElementExportingEventArgs e)
		{
			if (e.Element == Telerik.Windows.Controls.ExportElement.Row)
			{
				// The counter is raised before use, so the first exported row is 1. For example,
				// if the third row has attachments it is stored under key 3.
				ExportingRowIndex++;
				var rowValue = e.Value as PatrolRecord;
				if (rowValue != null)
				{
					if (rowValue.Attachments?.Count > 0)
					{
						(e.VisualParameters as Telerik.Windows.Controls.GridViewExcelMLVisualExportParameters).StyleId = "hasAttStyle";
						// Keys never repeat within one export, because the counter only grows and
						// the map was cleared at the start.
						ViewModel.RowAttachments.Add(ExportingRowIndex, rowValue.Attachments);
					}
				}
			}
		}
	}
}
