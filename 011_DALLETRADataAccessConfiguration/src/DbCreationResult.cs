namespace DALLETRA.DataAccessConfiguration
{
    /// <summary>
    /// What an attempt to create a configuration database gave: the connection string to the
    /// database and whether it was created.
    /// </summary>
    public sealed class DbCreationResult
    {
        public DbCreationResult(string connectionString, DbCreationStatus status)
        {
            ConnectionString = connectionString;
            Status = status;
        }

        /// <summary>
        /// The connection string to the database, whatever the status.
        /// </summary>
        public string ConnectionString { get; private set; }

        public DbCreationStatus Status { get; private set; }
    }
}
