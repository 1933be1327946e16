/*
 * Code-behind for a status user control whose bindings resolve against the single shared
 * AppStatusViewModel instance, set after InitializeComponent.
 */
using PatrolClient.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace PatrolClient.View
{
    /// <summary>
    /// Interaction logic for AppStatusControl.xaml
    /// </summary>
    public partial class AppStatusControl : UserControl
    {
        public AppStatusControl()
        {
            InitializeComponent();
            DataContext = AppStatusViewModel.Instance;
        }
    }
}
