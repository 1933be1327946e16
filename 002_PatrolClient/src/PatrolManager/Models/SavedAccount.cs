/*
 * Holds a remembered login and wraps SavedAccountDAO with the rules for storing it. Initial must
 * create the table before the other calls. Save drops the password unless it should be kept, then
 * updates or inserts by account.
 */
using System.Collections.Generic;

namespace PatrolManager.Models
{
    public class SavedAccount
    {
        public string Code { get; set; }
        public string Account { get; set; }
        public string Password { get; set; }
        public bool SavePassword { get; set; }
    }

    internal class SavedAccountBLL : ISavedAccountService
    {
        public static void Initial()
        {
            var dao = new SavedAccountDAO();
            dao.CreateTableIfNotExists();
        }

        public SavedAccountDAO DAO = new SavedAccountDAO();

        public List<SavedAccount> GetSavedAccounts()
        {
            var (count, list) = DAO.GetAllSavedAccount();
            if (count > 0)
            {
                return list;
            }
            // A failed query gives a null list with count 0, so callers always receive a non-null
            // list.
            return new List<SavedAccount>();
        }

        public bool Save(SavedAccount user)
        {
            // On update this null is written too, so unticking SavePassword erases a previously
            // stored password.
            if (!user.SavePassword)
                user.Password = null;
            if (DAO.GetUser(user.Account).ok)
            {
                return DAO.UpdateUser(user);
            }
            else
            {
                return DAO.AddUser(user);
            }
        }

        public bool Delete(SavedAccount user)
        {
            return DAO.DelUser(user);
        }
    }
}
