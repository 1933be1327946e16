/*
 * Window that lists the attachments of either a patrol record or a patrol result. It builds its
 * view model from whichever one it was given and closes on Escape.
 */
using System.Windows;
using System.Windows.Controls;

namespace PatrolClient.View.Custom
{
	/// <summary>
	/// AttachmentsWindow.xaml 的交互逻辑
	/// </summary>
	public partial class AttachmentsWindow : Window
	{
    public AttachmentsWindow(PatrolModel.Records.PatrolRecord patrolRecord)
    {
			this.InitializeComponent();
      this.DataContext = ViewModel.Custom.AttachmentsWindowViewModel.InitFromRecord(patrolRecord);
      this.KeyDown += new System.Windows.Input.KeyEventHandler(this.EscKeydown);
    }

    public AttachmentsWindow(PatrolModel.Records.PatrolResult patrolResult)
    {
      this.InitializeComponent();
      this.DataContext = ViewModel.Custom.AttachmentsWindowViewModel.InitFromResult(patrolResult);
      this.KeyDown += new System.Windows.Input.KeyEventHandler(this.EscKeydown);
    }

    private void EscKeydown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      if (e.Key == System.Windows.Input.Key.Escape)
      {
        this.Close();
      }
      // Every key press is marked handled, not only Escape, so key events stop routing at this
      // handler.
      e.Handled = true;
    }
  }
}
