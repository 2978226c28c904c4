namespace DALLETRA.DataAccess
{
  /// <summary>
  /// When Status is not Ok, the other members should not be relied on.
  /// </summary>
  public interface IDataInstructionInfo : IConfigurationQueryStatus
  {
    /// <summary>The nature of the data provider.</summary>
    DataSourceType Type
    {
      get;
    }

    /// <summary>Fully qualified type name for the concrete database
    /// or file data adapter class. Mandatory when Type is Database or
    /// File (irrelevant when NotSpecified).</summary>
    string FullTypeName
    {
      get;
    }

    /// <summary>Data embedded in a configuration provider to assist
    /// the data object owning that config' provider to perform its
    /// task(s). Interpretation of this data is left to the config'
    /// provider.</summary>
    string InitialisationData
    {
      get;
    }
  }
}
