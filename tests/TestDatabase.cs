using System;
using System.Configuration;
using System.IO;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.Tests
{
    /// <summary>
    /// Points connection string JalteVikEntities at a new SQLite file in a fresh temporary folder
    /// and makes the database there. Classes using it share the process-wide config, so they run
    /// in the collection "Database", one test at a time.
    /// </summary>
    public sealed class TestDatabase : IDisposable
    {
        public TestDatabase()
        {
            Folder = Path.Combine(Path.GetTempPath(), "jaltevik-db-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.ConnectionStrings.ConnectionStrings.Remove("JalteVikEntities");
            config.ConnectionStrings.ConnectionStrings.Add(new ConnectionStringSettings("JalteVikEntities", "Data Source=" + Path.Combine(Folder, "jaltevik.db")));
            config.Save();
            ConfigurationManager.RefreshSection("connectionStrings");
            JalteVikEntities.CreateDatabaseIfNew();
        }

        public string Folder { get; private set; }

        public void Dispose()
        {
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            // A record thread that was just stopped may still be closing its file.
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    Directory.Delete(Folder, true);
                    return;
                }
                catch (IOException) when (attempt < 30)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }
    }
}
