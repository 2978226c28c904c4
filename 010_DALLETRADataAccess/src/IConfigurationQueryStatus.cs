/*
 * Shared status member through which configuration lookups, such as instruction info and SQL
 * headers, report a ConfigurationStatus.
 */
namespace DALLETRA.DataAccess
{
  public interface IConfigurationQueryStatus
  {
    ConfigurationStatus Status
    {
      get;
    }
  }
}
