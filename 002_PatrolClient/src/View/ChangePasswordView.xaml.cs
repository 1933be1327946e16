namespace PatrolClient.View
{
    /// <summary>
    /// ChangePasswordView.xaml 的交互逻辑: the password boxes are bound through PasswordBoxHelper, so
    /// a new view model (the popup action shows the same view each time) empties them.
    /// </summary>
    public partial class ChangePasswordView : BasePopupView
    {
        public ChangePasswordView()
        {
            InitializeComponent();
        }
    }
}
