/*
 * Route chart control; its code-behind only loads the XAML markup.
 */
using System.Windows.Controls;

namespace PatrolClient.View
{
    public partial class RouteChart : UserControl
    {
        public RouteChart()
        {
            InitializeComponent();
        }
    }
}
