/*
 * User information popup; BasePopupView supplies the overlay and close handling.
 */
namespace PatrolClient.View
{
    /// <summary>
    /// 用户信息 (UserInfoViewModel)
    /// </summary>
    public partial class UserInfoView : BasePopupView
    {
        public UserInfoView()
        {
            InitializeComponent();
        }
    }
}
