/*
 * Supplies a database file name through an override and exposes one lazily created, shared
 * instance of this SQLiteHelper subclass.
 */
using PatrolClient.Model;

namespace PatrolClient.Settings
{
    class ConstantSQLiteHelper : SQLiteHelper
    {
        private static ConstantSQLiteHelper instance;
        public override string DATABASE_FILE_NAME => "AppSetting.db";

        public static ConstantSQLiteHelper Instance
        {
            get
            {
                // The first read creates the helper, and every later read returns that same
                // object.
                if (instance == null)
                {
                    instance = new ConstantSQLiteHelper();
                }
                return instance;
            }
        }
    }
}
