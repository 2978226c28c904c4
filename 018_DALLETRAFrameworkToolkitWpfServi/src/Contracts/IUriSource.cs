using System;

namespace DALLETRA.FrameworkToolkit.Wpf.Services.Contracts
{
	/// <summary>
	/// Represents a web browser source.
	/// </summary>
	public interface IUriSource
	{
		#region Properties

		/// <summary>
		/// Gets the URI to the source of a webpage.
		/// </summary>
		Uri Source { get; }

		#endregion

		#region Events

		/// <summary>
		/// Raised after Source changes; listeners read Source again instead of relying on event
		/// data.
		/// </summary>
		event EventHandler SourceChanged;

		#endregion
	}
}
