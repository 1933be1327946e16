/*
 * Gives each DeviceView its own new DeviceViewMoel, assigned before InitializeComponent so
 * bindings declared in XAML already find their source.
 */
using PatrolClient.ViewModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace PatrolClient.View
{
    /// <summary>
    /// Interaction logic for DeviceView.xaml
    /// </summary>
    public partial class DeviceView : ShowContentView
    {
        public DeviceView()
        {
            DataContext = new DeviceViewMoel();
            InitializeComponent();
        }
    }
}
