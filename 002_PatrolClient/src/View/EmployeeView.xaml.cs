/*
 * Content view for employees; after loading its XAML it binds a new EmployeesViewModel as its data
 * context.
 */
using PatrolClient.Utils;
using PatrolClient.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace PatrolClient.View
{
	/// <summary>
	/// EmployeeView.xaml 的交互逻辑
	/// </summary>
	public partial class EmployeeView : ShowContentView
  {
        public EmployeeView()
        {
            InitializeComponent();
            DataContext = new EmployeesViewModel();
        }


    }
}
