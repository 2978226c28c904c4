namespace DALLETRA.DataAccess
{
  public interface IDataInstruction
  {
    /// <summary>
    /// Name of this instruction.</summary>
    string Name
    {
      get;
    }

    /// <summary>To service the request, data access software will issue
    /// Fill or Update commands to each data source.</summary>
    DataAction Action
    {
      get;
    }

    /// <summary>
    /// Names of one or more tables to act on. A Fill command will try
    /// to match the data in the table(s) referenced in its specified
    /// package (name) with the SQL query match used in a read
    /// statement.
    /// Tables can be referenced by name in subsequent actions. Use
    /// names in the new form "@fromVarName". So if you want to update
    /// from a previous fill, say, get the "data" table from one source
    /// and update another with it: "data", "@data".</summary>
    string[] TableNames
    {
      get;
    }

    // For a FILL action. Values must match those specified by
    // the FILL SQL expression in the corresponding file referenced
    // by the "package" name, otherwise an exception is thrown.
    object[] SelectParameterValues
    {
      get;
    }

    // For an UPDATE action. Values must match those specified by
    // the INSERT SQL expression in the corresponding file referenced
    // by the "package" name.
    object[] InsertParameterValues
    {
      get;
    }

    // For an UPDATE action. Values must match those specified by
    // the UPDATE SQL expression in the corresponding file referenced
    // by the "package" name.
    object[] UpdateParameterValues
    {
      get;
    }

    // For an UPDATE action. Values must match those specified by
    // the DELETE SQL expression in the corresponding file referenced
    // by the "package" name.
    object[] DeleteParameterValues
    {
      get;
    }
  }
}
