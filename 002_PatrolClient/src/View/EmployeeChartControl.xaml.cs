/*
 * Per-employee chart control; its code-behind only loads the XAML.
 */
using System.Windows.Controls;

namespace PatrolClient.View
{
    public partial class EmployeeChartControl : UserControl
    {
        public EmployeeChartControl()
        {
            InitializeComponent();
        }
    }
}
