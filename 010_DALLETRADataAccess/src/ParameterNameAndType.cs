/*
 * Immutable pairing of a parameter name with its DbType. A default instance has a null name and
 * the zero DbType value.
 */
using System.Data;

namespace DALLETRA.DataAccess
{
  public struct ParameterNameAndType
  {
    private string m_name;
    private DbType m_type;

    public ParameterNameAndType( string name, DbType type )
    {
      this.m_name = name;
      this.m_type = type;
      return;
    }

    public string Name
    {
      get
      {
        return this.m_name;
      }
    }

    public DbType Type
    {
      get
      {
        return this.m_type;
      }
    }
  }
}
