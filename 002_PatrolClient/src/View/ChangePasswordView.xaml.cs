using PatrolClient.ViewModel;
using System.Windows;

namespace PatrolClient.View
{
    /// <summary>
    /// ChangePasswordView.xaml 的交互逻辑: a PasswordBox can't be bound, so each change is copied
    /// into the view model; the boxes are emptied for every new view model, because the popup
    /// action shows the same view each time.
    /// </summary>
    public partial class ChangePasswordView : BasePopupView
    {
        public ChangePasswordView()
        {
            InitializeComponent();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CurrentPasswordBox.Clear();
            NewPasswordBox1.Clear();
            NewPasswordBox2.Clear();
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is ModifyPasswordViewModel vm)
            {
                vm.CurrentPassword = CurrentPasswordBox.Password;
                vm.NewPassword1 = NewPasswordBox1.Password;
                vm.NewPassword2 = NewPasswordBox2.Password;
            }
        }
    }
}
