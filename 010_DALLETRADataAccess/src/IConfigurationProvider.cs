namespace DALLETRA.DataAccess
{
  // Dynamic interface between the DataAccess library & config' info
  // sources (eg. reads the config stored as a file).
  public interface IConfigurationProvider
  {
    bool Initialised
    {
      get;
    }

    /// <summary>
    /// Results carry their own ConfigurationStatus, so lookup failures such as NoMatchFound come
    /// back without an exception.
    /// </summary>
    IDataInstructionInfo GetDataInstructionInfo( string instructionName );

    ISqlHeader GetSqlHeader( string instructionName, SqlOperationType operationType );

    /// <summary>
    /// failed is set separately because the returned array alone may not show that reading the
    /// configuration went wrong.
    /// </summary>
    IQueryInstructionInfo[] GetQueryInstructions( out bool failed );
  }
}
