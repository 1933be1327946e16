/*
 * Validates an Agent field by field, returning on the first failure with the field label prefixed
 * to VerifyString's message. Code is the only optional field, but when it is present it must be
 * 4–8 characters. Account is limited to 2–16 characters and Password to 6–16. Company, Linkman,
 * Province, City, Telephone and Address only have to be non-empty and have no length limits.
 */
using PatrolModel.Account;

namespace PatrolModel.Verify
{
    public class AgentVerifier : BaseParameterVerifier<Agent>
    {
        public override bool VerifyPara(Agent agent, out string error)
        {
            if (agent == null)
            {
                error = "参数不能为空";
                return false;
            }
            string errorInfo;
            // Passing canbeNull as true lets an empty or null Code succeed immediately. A present
            // Code of three characters still fails with "代理商编号不能少于4个字符".
            if (!VerifyString(agent.Code, out errorInfo, true, 4, 8))
            {
                error = "代理商编号" + errorInfo;
                return false;
            }
            if (!VerifyString(agent.Account, out errorInfo, false, 2, 16))
            {
                error = "代理商账号" + errorInfo;
                return false;
            }
            if (!VerifyString(agent.Password, out errorInfo, false, 6, 16))
            {
                error = "代理商密码" + errorInfo;
                return false;
            }
            // With no length arguments, this check rejects only null or empty text.
            if (!VerifyString(agent.Company, out errorInfo))
            {
                error = "代理商公司" + errorInfo;
                return false;
            }
            if (!VerifyString(agent.Linkman, out errorInfo))
            {
                error = "代理商联系人" + errorInfo;
                return false;

            }
            if (!VerifyString(agent.Province, out errorInfo))
            {
                error = "代理商省份" + errorInfo;
                return false;
            }
            if (!VerifyString(agent.City, out errorInfo))
            {
                error = "代理商城市" + errorInfo;
                return false;
            }
            if (!VerifyString(agent.Telephone, out errorInfo))
            {
                error = "代理商电话" + errorInfo;
                return false;
            }
            if (!VerifyString(agent.Address, out errorInfo))
            {
                error = "代理商地址" + errorInfo;
                return false;
            }
            error = null;
            return true;
        }
    }
}
