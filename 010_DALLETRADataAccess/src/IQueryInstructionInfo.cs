/*
 * Names a query instruction and lists the names and database types of its parameters.
 */
namespace DALLETRA.DataAccess
{
  public interface IQueryInstructionInfo
  {
    string Name
    {
      get;
    }

    ParameterNameAndType[] Parameters
    {
      get;
    }
  }
}
