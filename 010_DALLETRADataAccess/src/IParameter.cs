using System.Data;

using DALLETRA.Extensions;

namespace DALLETRA.DataAccess
{
  public interface IParameter
  {
    string Name
    {
      get;
    }

    DbType Type
    {
      get;
    }

    // True if a stored procedure OUT or INOUT parameter, else false.
    bool IsOut
    {
      get;
    }

    /// <summary>
    /// Only meaningful when IsOut is true.
    /// </summary>
    int OutParamMaxSize
    {
      get;
    }

    string SourceColumn
    {
      get;
    }

    /// <summary>
    /// Says where the parameter value comes from: the client, a column's original or current value,
    /// or nowhere.
    /// </summary>
    ParameterValueSource ValueSource
    {
      get;
    }
  }
}
