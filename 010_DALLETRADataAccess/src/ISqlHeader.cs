namespace DALLETRA.DataAccess
{
  /// <summary>
  /// Status tells whether the lookup for this header found exactly one match; check it before
  /// reading Text or Parameters.
  /// </summary>
  public interface ISqlHeader : IConfigurationQueryStatus
  {
    // True if the SQL is held by stored procedure in the database.
    bool IsStoredProcedure
    {
      get;
    }

    // Either the full text of the SQL statement or the name
    // of the stored procedure.
    string Text
    {
      get;
    }

    // Parameters. If this is an SP-referencing instance, the
    // parameters to the SP (determined by the data file). Otherwise,
    // parameters in the SQL ("variables") along with the variables'
    // data types.
    IParameter[] Parameters
    {
      get;
    }
  }
}
