/*
 * Opens a read-write SQLite connection at the path, creating the file if missing, with full-mutex
 * and shared-cache flags.
 */
namespace IxdeTia.Data
{
    public class AppDataContext : SQLite.SQLiteConnection
    {
        public AppDataContext(string databasePath) : base(databasePath,
            SQLite.SQLiteOpenFlags.ReadWrite | SQLite.SQLiteOpenFlags.Create | SQLite.SQLiteOpenFlags.FullMutex | SQLite.SQLiteOpenFlags.SharedCache, true)
        {
        }
    }

}
