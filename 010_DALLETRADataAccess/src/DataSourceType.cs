namespace DALLETRA.DataAccess
{
  public enum DataSourceType
  {
    // This value should never be returned from cfg' data.
    NotSpecified,

    /// <summary>
    /// Only Database and File are valid from configuration data.
    /// </summary>
    Database,
    File
  }
}
