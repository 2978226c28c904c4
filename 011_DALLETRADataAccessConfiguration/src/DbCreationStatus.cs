namespace DALLETRA.DataAccessConfiguration
{
    /// <summary>
    /// Describes the outcome of trying to create a database using the <see
    /// cref="MsJetConfigurationHelper.Create"/> method.
    /// </summary>
    public enum DbCreationStatus 
    {
        /// <summary>
        /// There was no error creating the database.
        /// </summary>
        Ok,
		
        /// <summary>
        /// The database file already exists
        /// </summary>
        DatabaseAlreadyExists,
        
        /// <summary>
        /// We don't know what happened.
        /// </summary>
        Unknown
    }
}
