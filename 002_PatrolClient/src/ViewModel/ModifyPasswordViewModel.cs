/*
 * Collects the current password and a new password typed twice, checks them locally, then asks the
 * server to change the user's password. The checks run in a fixed order and stop at the first
 * failure, putting its message in ErrorInfo. The remote call is made only when all checks pass,
 * and the popup closes only when it succeeds.
 */
using Microsoft.Practices.Prism.Commands;
using PatrolWebApi;

namespace PatrolClient.ViewModel
{
    class ModifyPasswordViewModel : AbstractPopupViewModel
    {
        private string _CurrentPassword;

        private string _NewPassword1;

        private string _NewPassword2;

        public string CurrentPassword { get => _CurrentPassword; set => SetProperty(ref _CurrentPassword, value); }
        public string NewPassword1 { get => _NewPassword1; set => SetProperty(ref _NewPassword1, value); }
        public string NewPassword2 { get => _NewPassword2; set => SetProperty(ref _NewPassword2, value); }

        public ModifyPasswordViewModel()
        {
            Title = "修改密码";
            ConfirmButtonText = "确定";
            CConfirm = new DelegateCommand(ChangePassword);
        }

        private void ChangePassword()
        {
            if (string.IsNullOrEmpty(CurrentPassword))
            {
                ErrorInfo = "请输入原始密码";
                return;
            }
            if (string.IsNullOrEmpty(NewPassword1))
            {
                ErrorInfo = "请输入新密码";
                return;
            }
            if (string.IsNullOrEmpty(NewPassword2))
            {
                ErrorInfo = "请再次输入新密码";
                return;
            }
            // This is an ordinal, case-sensitive comparison, and both values are already known to
            // be non-empty here.
            if (!NewPassword1.Equals(NewPassword2))
            {
                ErrorInfo = "输入的新密码不相同";
                return;
            }

            // Length counts UTF-16 characters, so "abc12" (5) is rejected and "abc123" (6) is
            // accepted.
            if (NewPassword1.Length < 6)
            {
                ErrorInfo = "新密码至少为6位";
                return;
            }

            // On failure the message returned by the server is shown and the popup stays open for
            // another try.
            if (new UserInvoker().ChangePassword(MainWindowViewModel.User.Id, CurrentPassword, NewPassword1, out var message))
            {
                AppStatusViewModel.Instance.ShowInfo("密码修改成功", 3, false);
                Finish();
            }
            else
            {
                ErrorInfo = message;
                return;
            }
        }
    }
}
