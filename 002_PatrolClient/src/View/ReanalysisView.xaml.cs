/*
 * Popup view for reanalysis that puts keyboard focus on the start date picker once its XAML is
 * loaded.
 */
using PatrolClient.ViewModel;
using System.Windows.Controls;

namespace PatrolClient.View
{
	/// <summary>
	/// ReanalysisView.xaml 的交互逻辑
	/// </summary>
	public partial class ReanalysisView : BasePopupView
  {
    public ReanalysisView()
    {
      InitializeComponent();
      this.StartDatePicker.Focus();
    }
  }
}
