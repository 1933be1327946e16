/*
 * Code-behind for a user control whose XAML bindings resolve against the single shared
 * AppContentViewModel instance, set after InitializeComponent.
 */
using PatrolClient.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace PatrolClient.View
{
    /// <summary>
    /// Interaction logic for AppContentView.xaml
    /// </summary>
    public partial class AppContentView : UserControl
    {
        public AppContentView()
        {
            InitializeComponent();
            DataContext = AppContentViewModel.Instance;
        }
    }
}
