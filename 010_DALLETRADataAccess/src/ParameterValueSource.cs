/*
 * Choices for where an IParameter's value comes from. Client is first, so it is the default.
 */
namespace DALLETRA.DataAccess
{
  public enum ParameterValueSource
  {
    Client,
    Original,
    Current,
    None
  }
}
