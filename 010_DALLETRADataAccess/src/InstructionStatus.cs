/*
 * Outcome codes for a single data instruction, covering configuration, transaction, provider,
 * parameter and table-name problems. NotSpecified is first, so it is the default value.
 */
namespace DALLETRA.DataAccess
{
  public enum InstructionStatus
  {
    NotSpecified,
    ConfigurationProviderNotInitialised,
    ConfigurationProblem,
    DistributedTransactionUnavailable,
    NoDbProviderFactory,
    NoFileDataAdapter,
    ParameterMismatch,
    ParameterFormatMismatch,
    ParameterDefinitionProblem,
    Error,
    TableNameAmbiguity,
    TableNameWithNoDataSet,
    MissingTable,
    MissingTableName,
    NoUpdateCommandsFound
  }
}
