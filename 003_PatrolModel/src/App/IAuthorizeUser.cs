/*
 * Common identity contract for Admin, Agent and User, so CanAdd, CanEdit and CanDelete can accept
 * any of them and test the concrete type.
 */
using PatrolModel.Account;

namespace PatrolModel.App
{
    /// <summary>
    /// 需要执行权限功能的用户
    /// </summary>
    public interface IAuthorizeUser
    {
        /// <summary>
        /// 授权码
        /// </summary>
        string AuthorizeTicket { get; }
        long Id { get; }
        string Name { get; }

        UserType UserType { get; }

    }


}
