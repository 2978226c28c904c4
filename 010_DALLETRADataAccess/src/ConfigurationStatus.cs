namespace DALLETRA.DataAccess
{
  /// <summary>
  /// Ok is the default value, so an unset status reads as success.
  /// </summary>
  public enum ConfigurationStatus
  {
    // No error.
    Ok,

    // General error.
    Error,

    // Number of fields in cfg' does not match parameters in
    // instruction.
    FieldCountMismatch,

    // Field in cfg' does not match data type at instruction call.
    FieldDataTypeMismatch,

    // If there are more than one potential matches found.
    DuplicateEntries,

    // No matching entry found.
    NoMatchFound
  }
}
