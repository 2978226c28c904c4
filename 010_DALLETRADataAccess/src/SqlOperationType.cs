/*
 * Names the four kinds of SQL statement, and GetSqlHeader takes one of them to pick a statement.
 */
namespace DALLETRA.DataAccess
{
  public enum SqlOperationType
  {
    Select,
    Insert,
    Update,
    Delete
  }
}
