using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using PatrolClient.ViewModel.PatrolSetting.Routes;
using System.Windows;
using System.Windows.Controls;

namespace PatrolClient.View
{
    /// <summary>
    /// PlaceSortWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PlaceSortWindow : Window
    {
        public PlaceSortWindow(PatrolModel.Setting.Route route)
        {
            InitializeComponent();
            this.DataContext = new PlaceSortViewModel(route);
        }
    }
}
