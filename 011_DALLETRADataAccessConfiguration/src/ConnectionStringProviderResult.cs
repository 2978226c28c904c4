namespace DALLETRA.DataAccessConfiguration
{
    /// <summary>
    /// What <see cref="IConnectionStringProvider.GetConnectionString"/> gave: whether the user
    /// accepted a connection string, and that string.
    /// </summary>
    public sealed class ConnectionStringProviderResult
    {
        public ConnectionStringProviderResult(bool accepted, string connectionString)
        {
            Accepted = accepted;
            ConnectionString = connectionString;
        }

        /// <summary>
        /// False when the user cancelled; ConnectionString is then not to be used.
        /// </summary>
        public bool Accepted { get; private set; }

        public string ConnectionString { get; private set; }
    }
}
