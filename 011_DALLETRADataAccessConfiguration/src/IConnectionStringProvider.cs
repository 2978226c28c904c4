namespace DALLETRA.DataAccessConfiguration
{
    /// <summary>
    /// This is contract that the data access configuration layer uses to abstractly talk
    /// to the first provider - the one that gets background information needed to create the
    /// database.
    /// </summary>
    public interface IConnectionStringProvider
    {
        /// <summary>
        /// This method adjust the connection string represent a database so
        /// that it represent a database file that preferably does not
        /// already exist then returns the new connection string when it does.
        /// </summary>
        /// <param name="originalValue">
        /// The current connection string
        /// </param>
        /// <param name="caption">
        /// Any caption or title that the ui can adorn its dialog with. This
        /// can be null
        /// </param>
        ConnectionStringProviderResult GetConnectionString(string originalValue, string caption);
    }

    /// <summary>
    /// Describes the engine that will be used to create a database
    /// configuration table
    /// </summary>
    public enum JetVersion
    {
        /// <summary>
        /// This generates .accdb files
        /// </summary>
        ACE12,
        /// <summary>
        /// This will generate .mdb files
        /// </summary>
        Jet4
    }
}
