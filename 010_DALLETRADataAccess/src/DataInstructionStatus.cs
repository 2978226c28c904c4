/*
 * Pairs an instruction with its InstructionStatus, with public setters that code in this assembly
 * can assign.
 */
namespace DALLETRA.DataAccess
{
  internal sealed class DataInstructionStatus : IDataInstructionStatus
  {
    public DataInstructionStatus()
    {
    }

    #region IDataInstructionStatus member(s)

    public IDataInstruction Instruction
    {
      get;
      set;
    }

    public InstructionStatus Status
    {
      get;
      set;
    }

    #endregion
  }
}
