/*
 * Validates an Admin account field by field and stops at the first failure. The account must be
 * 2–16 characters, the password 6–16 and the name 1–8, and none may be null or empty. The error is
 * the field label followed by VerifyString's message, for example "账号不能少于2个字符" when the account is
 * one character long.
 */
using PatrolModel.Account;

namespace PatrolModel.Verify
{
    public class AdminVerifier : BaseParameterVerifier<Admin>
    {
        public override bool VerifyPara(Admin admin, out string error)
        {
            if (admin == null)
            {
                error = "参数不能为空";
                return false;
            }
            string errorInfo;
            if (!VerifyString(admin.Account, out errorInfo, false, 2, 16))
            {
                error = "账号" + errorInfo;
                return false;
            }
            if (!VerifyString(admin.Password, out errorInfo, false, 6, 16))
            {
                error = "密码" + errorInfo;
                return false;
            }
            if (!VerifyString(admin.Name, out errorInfo, false, 1, 8))
            {
                error = "姓名" + errorInfo;
                return false;
            }
            error = null;
            return true;
        }
    }
}
