using DALLETRA.TransformFramework.Server.Services;

namespace DALLETRA.FrameworkAdapter
{
	/// <summary>
	/// Receives an interactive run's output, interrupt and status notifications, relayed by the
	/// adapter that runs the project.
	/// </summary>
	public interface IProjectInteractionCallback : IOutputServiceCallback, IInterruptServiceCallback, IStatusServiceCallback
	{
	}
}
