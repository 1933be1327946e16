/*
 * Validates a User. The account must be 2–16 characters, the password at least 6 with no upper
 * limit, and the name 1–8. For the Patroller role only, the card on UserInfo must also pass
 * VerifyCard under its default RFID rule. The first failure is returned.
 */
using PatrolModel.Account;
using PatrolModel.Setting;

namespace PatrolModel.Verify
{
    public class UserVerifier: BaseParameterVerifier<User>
    {
        public override bool VerifyPara(User user, out string error)
        {
            if (user == null)
            {
                error = "参数不能为空";
                return false;
            }
            if (!VerifyString(user.Account, out string errorInfo, false, 2, 16))
            {
                error = "账号" + errorInfo;
                return false;
            }
            if (!VerifyString(user.Password, out errorInfo, false, 6))
            {
                error = "密码" + errorInfo;
                return false;
            }
            if (!VerifyString(user.Name, out errorInfo, false, 1, 8))
            {
                error = "姓名" + errorInfo;
                return false;
            }
            if (user.RoleType == Account.Role.Patroller)
            {
                // A null UserInfo gives a null card, which fails with VerifyCard's empty-card
                // message rather than throwing.
                if (!VerifyCard(user.UserInfo?.Card, out error))
                {
                    return false;
                }

            }
            error = null;
            return true;
        }
    }
}
