using System.Data;

namespace DALLETRA.DataAccess
{
  public interface IDataRequestResult
  {
    DataSet DataSet
    {
      get;
    }

    /// <summary>
    /// True if the entire request succeeded, otherwise false.</summary>
    bool Completed
    {
      get;
    }

    /// <summary>
    /// One entry per instruction, in request order.
    /// </summary>
    IDataInstructionStatus[] Statuses
    {
      get;
    }
  }
}
