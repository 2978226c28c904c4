/*
 * Turns a string value into its hashed string form.
 */
namespace DALLETRA.DataAccess
{
  public interface IHashAlgorithm
  {
    string ComputeHash( string value );
  }
}
