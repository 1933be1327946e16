using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace PatrolClient.Model
{
    /// <summary>
    /// One open connection to the SQLite file named by DATABASE_FILE_NAME beside the program.
    /// Values are bound to the statement's @names by position: the first distinct @name takes the
    /// first value, and so on, whatever the names are.
    /// </summary>
    public abstract class SQLiteHelper
    {
        public abstract string DATABASE_FILE_NAME { get; }

        /// <summary>
        /// The helper created last, i.e. the database the client is using.
        /// </summary>
        public static SQLiteHelper Instance { get; private set; }

        private SQLiteConnection connection;

        protected SQLiteHelper()
        {
            Instance = this;
        }

        private SQLiteConnection Connection
        {
            get
            {
                if (connection == null)
                {
                    string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DATABASE_FILE_NAME);
                    connection = new SQLiteConnection($"Data Source={file}");
                    connection.Open();
                }
                return connection;
            }
        }

        private SQLiteCommand CreateCommand(string sql, object[] args)
        {
            var command = new SQLiteCommand(sql, Connection);
            if (args != null)
            {
                var names = Regex.Matches(sql, @"@\w+").Cast<Match>().Select(m => m.Value).Distinct().ToList();
                for (int i = 0; i < args.Length && i < names.Count; i++)
                {
                    command.Parameters.AddWithValue(names[i], args[i] ?? DBNull.Value);
                }
            }
            return command;
        }

        /// <summary>
        /// Returns the number of rows changed.
        /// </summary>
        public int ExecuteNonQuery(string sql, params object[] args)
        {
            lock (this)
            {
                using (var command = CreateCommand(sql, args))
                {
                    return command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Fills ds with the query's rows; false (and a null ds) when the statement fails.
        /// </summary>
        public bool ExecuteDataSet(string sql, object[] args, out DataSet ds)
        {
            lock (this)
            {
                ds = new DataSet();
                try
                {
                    using (var command = CreateCommand(sql, args))
                    using (var adapter = new SQLiteDataAdapter(command))
                    {
                        adapter.Fill(ds);
                    }
                    return true;
                }
                catch (SQLiteException ex)
                {
                    Utils.DBug.w(ex);
                    ds = null;
                    return false;
                }
            }
        }

        public void CloseDatabase()
        {
            lock (this)
            {
                connection?.Close();
                connection = null;
            }
        }
    }
}
