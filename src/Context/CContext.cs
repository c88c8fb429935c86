namespace SELDAREX_Context
{
    using SELDAREX_Database;

    public static class CContext
    {
        /// <summary>
        /// The folder that holds DefaultParameters.xml.
        /// </summary>
        public static string ConfigPath { get; private set; }

        public static CDatabase Database { get; private set; }

        public static CControllers Controllers { get; private set; }

        /// <summary>
        /// Starts the back end: opens (or creates) the database and creates the controllers.
        /// </summary>
        /// <param name="configPath">The folder that holds DefaultParameters.xml.</param>
        /// <param name="connectionString">The SQLite connection string, e.g. "Data Source=backend.db".</param>
        public static void Start(string configPath, string connectionString)
        {
            ConfigPath = configPath;
            Database = new CDatabase(connectionString);
            Controllers = new CControllers();
        }
    }
}
