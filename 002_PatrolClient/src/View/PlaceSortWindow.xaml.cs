/*
 * Lets the user reorder a route's patrol places in a list box; the view model built from the route
 * owns the Places collection that the up and down buttons rearrange.
 */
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

        /// <summary>
        /// 将选中的巡检点上移或下移一位
        /// </summary>
        private void Move(int offset)
        {
            var places = (this.DataContext as PlaceSortViewModel).Places;
            int index = lbPlaces.SelectedIndex;
            // Ignores the click when nothing is selected or the move would leave the list: with
            // index 0 and offset -1 the target is -1, so nothing happens.
            if (index < 0 || index + offset < 0 || index + offset >= places.Count) return;
            places.Move(index, index + offset);
            // Reselects the moved item so repeated clicks keep moving the same place.
            lbPlaces.SelectedIndex = index + offset;
        }

        private void MoveUp_Click(object sender, RoutedEventArgs e) => Move(-1);

        private void MoveDown_Click(object sender, RoutedEventArgs e) => Move(1);
    }
}
