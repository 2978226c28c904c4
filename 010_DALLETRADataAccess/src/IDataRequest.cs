using System.Data;

namespace DALLETRA.DataAccess
{
  public interface IDataRequest
  {
    DataSet DataSet
    {
      get;
    }

    // These instructions are to be executed in order.
    IDataInstruction[] Instructions
    {
      get;
    }

    /// <summary>
    /// Decides whether the request runs in a distributed transaction, individual transactions, or
    /// none.
    /// </summary>
    TransactionLevel TransactionRequirement
    {
      get;
    }
  }
}
