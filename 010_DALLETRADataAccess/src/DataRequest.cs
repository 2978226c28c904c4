/*
 * Collects instructions in the order they are added, alongside the DataSet and transaction level
 * that travel with them as one request.
 */
using System.Collections.Generic;
using System.Data;
using DALLETRA.Common;

namespace DALLETRA.DataAccess
{
  public sealed class DataRequest : IDataRequest
  {
    private List< IDataInstruction > m_instructions = new List< IDataInstruction >();
    
    #region Public Method(s)

    public void Add( IDataInstruction instruction )
    {
      ArgumentValidator.CheckForNullReference( instruction, "instruction" );

      this.m_instructions.Add( instruction );

      return;
    }

    public void Clear()
    {
      this.m_instructions.Clear();
      return;
    }

    #endregion

    #region IDataRequest Members

    public DataSet DataSet
    {
      get;
      set;
    }

    /// <summary>
    /// Each call returns a new array copy, so changing the returned array does not alter the
    /// request's own list.
    /// </summary>
    public IDataInstruction[] Instructions
    {
      get
      {
        return this.m_instructions.ToArray();
      }
    }

    public TransactionLevel TransactionRequirement
    {
      get;
      set;
    }

    #endregion
  }
}
