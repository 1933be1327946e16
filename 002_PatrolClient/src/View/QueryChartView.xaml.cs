/*
 * Query chart view whose print and export buttons act on whatever control its ContentControl
 * hosts. For an employee chart or a route chart, each button first selects the chart's first tab.
 * It then takes the grid shown on that tab and prints it or exports it to Excel. Any other content
 * is left untouched.
 */
using PatrolClient.ViewModel;
using System.Windows;

namespace PatrolClient.View
{
	/// <summary>
	/// QueryChartView.xaml 的交互逻辑
	/// </summary>
	public partial class QueryChartView : ShowContentView

  {
        public QueryChartView()
                {
                    InitializeComponent();
                    DataContext = new QueryChartViewModel();
                   
                }

        private void Print_Button_Click(object sender, RoutedEventArgs e)
        {
            EmployeeChartControl employeeChartControl = this.ContentControl.Content as EmployeeChartControl;
            if (employeeChartControl != null)
            {
                // The grid is read from SelectedItem, so the selection is moved to tab 0 first;
                // the code expects tab 0 to hold the grid.
                if (employeeChartControl.TabControl.SelectedIndex != 0)
                {
                    employeeChartControl.TabControl.SelectedIndex = 0;
                }
                EmployeeGridView grid = (employeeChartControl.TabControl.SelectedItem as Telerik.Windows.Controls.RadTabItem).Content as EmployeeGridView;
                grid.PrintView();
            }

            // This check runs after the employee branch without an else, and each branch only acts
            // when the cast succeeds.
            RouteChart routeChart = this.ContentControl.Content as RouteChart;

            if (routeChart != null)
            {
                {
                    if (routeChart.TabControl.SelectedIndex != 0)
                    {
                        routeChart.TabControl.SelectedIndex = 0;
                    }
                    // Same sequence as the employee case: with tab 0 selected, its content is cast
                    // to the route grid and printed.
                    RouteGridControl grid = (routeChart.TabControl.SelectedItem as Telerik.Windows.Controls.RadTabItem).Content as RouteGridControl;
                    grid.PrintView();
                }



            }

        }


        private void Export_Button_Click(object sender, RoutedEventArgs e)
        {
            // Uses type tests before casting, then follows the same select-tab-0-then-act steps as
            // printing, but calls ExportExcel.
            if (ContentControl.Content is EmployeeChartControl)
            {
                EmployeeChartControl employeeChartControl = this.ContentControl.Content as EmployeeChartControl;
                if (employeeChartControl.TabControl.SelectedIndex != 0)
                {
                    employeeChartControl.TabControl.SelectedIndex = 0;
                }
                EmployeeGridView grid = (employeeChartControl.TabControl.SelectedItem as Telerik.Windows.Controls.RadTabItem).Content as EmployeeGridView;
                grid.ExportExcel();
            }

            if (ContentControl.Content is RouteChart)
            {
                RouteChart routeChart = this.ContentControl.Content as RouteChart;

                if (routeChart != null)
                {
                    {
                        if (routeChart.TabControl.SelectedIndex != 0)
                        {
                            routeChart.TabControl.SelectedIndex = 0;
                        }
                        RouteGridControl grid = (routeChart.TabControl.SelectedItem as Telerik.Windows.Controls.RadTabItem).Content as RouteGridControl;
                        grid.ExportExcel();
                    }



                }
            }





        }
    }
}
