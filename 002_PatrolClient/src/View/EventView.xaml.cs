/*
 * Content view for events; it sets its EventViewModel data context before InitializeComponent, so
 * the context is present while the XAML loads.
 */
using PatrolClient.ViewModel;
using System.Windows.Controls;

namespace PatrolClient.View
{
	/// <summary>
	/// EventView.xaml 的交互逻辑
	/// </summary>
	public partial class EventView : ShowContentView
  {
        public EventView()
                {
                    DataContext = new EventViewModel();
                    InitializeComponent();
                   
                }
  }
}
