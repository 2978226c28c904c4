namespace DALLETRA.DataAccess
{
  /// <summary>
  /// None is the default, so an unset request runs without a transaction.
  /// </summary>
  public enum TransactionLevel
  {
    None, // No transaction used.
    DistributedOnly, // Fail if DTx not available.
    /// <summary>
    /// Falls back to separate per-connection transactions when a distributed one cannot be had.
    /// </summary>
    DistributedOrIndividual // Try DTx then individual Tx otherwise.
  }
}
