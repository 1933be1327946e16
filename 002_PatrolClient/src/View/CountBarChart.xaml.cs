/*
 * Chart user control whose code-behind only loads its XAML markup.
 */
using System.Windows.Controls;

namespace PatrolClient.View
{
    public partial class CountBarChart : UserControl
    {
        public CountBarChart()
        {
            InitializeComponent();
        }
    }
}
