/*
 * Content view for plans; after loading its XAML the constructor binds a new PlansViewModel as its
 * data context.
 */
using PatrolClient.ViewModel;
using System.Windows.Controls;

namespace PatrolClient.View
{
	/// <summary>
	/// PlanView.xaml 的交互逻辑
	/// </summary>
	public partial class PlanView : ShowContentView
  {
        public PlanView()
                {
                    InitializeComponent();
                    DataContext = new PlansViewModel();
                    
                }
    }
}
