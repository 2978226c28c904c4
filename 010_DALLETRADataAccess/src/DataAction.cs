namespace DALLETRA.DataAccess
{
  public enum DataAction
  {
    /// <summary>
    /// Fill passes the DataSet in; Update only sends its changes back.
    /// </summary>
    Fill,   // Only a fill allows a DataSet to be passed to data sources, so
    Update  // only an update can add entries to an extant data set.
  }
}
