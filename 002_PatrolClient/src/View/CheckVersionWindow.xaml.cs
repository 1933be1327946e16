/*
 * Metro-styled window that builds a new CheckVersionViewModel for itself, passing it the element
 * named window.
 */
using System.Windows.Media.Animation;

namespace PatrolClient.View
{
    public partial class CheckVersionWindow : MahApps.Metro.Controls.MetroWindow
    {
        public CheckVersionWindow()
        {
            InitializeComponent();
            DataContext = new ViewModel.CheckVersionViewModel(window);
        }
    }
}
