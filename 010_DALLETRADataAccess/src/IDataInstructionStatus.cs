/*
 * Read-only view of one instruction paired with the status recorded for it.
 */
namespace DALLETRA.DataAccess
{
  public interface IDataInstructionStatus
  {
    IDataInstruction Instruction
    {
      get;
    }

    InstructionStatus Status
    {
      get;
    }
  }
}
