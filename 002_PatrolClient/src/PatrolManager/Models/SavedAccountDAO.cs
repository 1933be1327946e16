/*
 * Reads and writes saved logins in the SQLite table T_SavedAccount through the shared
 * ConstantSQLiteHelper instance, with Account as the primary key. CreateTableIfNotExists has to
 * run before any other query. Write methods report success only when exactly one row changed, and
 * every read row is mapped to SavedAccount by InitUser.
 */
using System;
using System.Collections.Generic;
using System.Data;
using PatrolClient.Settings;
using System.Data.SQLite;

namespace PatrolManager.Models
{
    public class SavedAccountDAO
    {
        const string LOG = nameof(SavedAccountDAO);

        public void CreateTableIfNotExists()
        {
            string sql = "CREATE TABLE IF NOT EXISTS T_SavedAccount" +
                "(" +
                    "Code varchar(16) not null," +
                    "Account varchar(16) primary key," +
                    "Password varchar(12) ," +
                    "SavePassword boolean not null" +
                ")";
            ConstantSQLiteHelper.Instance.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Returns (0, null) when the query fails and (0, empty list) when the table is empty; the
        /// count is just the list length.
        /// </summary>
        public (int count, List<SavedAccount>) GetAllSavedAccount()
        {
            string sql = "select * from T_SavedAccount";
            if (ConstantSQLiteHelper.Instance.ExecuteDataSet(sql, null, out DataSet ds))
            {
                List<SavedAccount> list = new List<SavedAccount>();
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    list.Add(InitUser(row));
                }
                return (list.Count, list);
            }
            return (0, null);
        }

        public (bool ok, SavedAccount user) GetUser(string account)
        {
            string sql = "select * from T_SavedAccount where Account=@un";
            // Only the first row is returned; Account is the primary key, so there is at most one.
            if (ConstantSQLiteHelper.Instance.ExecuteDataSet(sql, new object[] { account }, out DataSet ds))
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    return (true, InitUser(row));
                }
            }
            else
            {
                return (false, null);
            }
            return (false, null);
        }

        public bool AddUser(SavedAccount user)
        {
            string sql = "insert into T_SavedAccount(Code,Account,Password,SavePassword) values(@CODE,@Account,@PASSWORD,@Save);";
            // Values follow the order of the parameters in the SQL. Inserting an account that
            // already exists violates the primary key, which is why Save checks GetUser first.
            return ConstantSQLiteHelper.Instance.ExecuteNonQuery(sql, user.Code, user.Account, user.Password, user.SavePassword) == 1;
        }

        public bool DelUser(SavedAccount user)
        {
            string sql = "delete from T_SavedAccount where Account=@Account";
            return ConstantSQLiteHelper.Instance.ExecuteNonQuery(sql, user.Account) == 1;
        }

        public bool UpdateUser(SavedAccount user)
        {
            string sql = "update T_SavedAccount set Code=@code,Password=@pwd,SavePassword=@save where Account=@name";
            // Account goes last because @name, in the where clause, comes after the set list; the
            // values must keep the parameters' order in the SQL.
            return ConstantSQLiteHelper.Instance.ExecuteNonQuery(sql, user.Code, user.Password, user.SavePassword, user.Account) == 1;
        }

        static SavedAccount InitUser(DataRow row)
        {
            var user = new SavedAccount()
            {
                Code = row["Code"].ToString(),
                Account = row["Account"].ToString(),
                SavePassword = Convert.ToBoolean(row["SavePassword"]),
            };
            // A stored password is read only when the row's save flag is set; otherwise Password
            // stays null.
            if (user.SavePassword)
            {
                user.Password = row["Password"].ToString();
            }
            return user;
        }
    }
}
