namespace DALLETRA.FrameworkToolkit.Wpf.Services.Contracts
{
	public interface IWebPageViewerManager : IWindowManager
	{
		/// <summary>
		/// Shows this instance.
		/// </summary>
		/// <param name="source">Interface from which the browser will get its Source property.</param>
		/// <remarks>The method that triggers the event declared by the sender must be the
		/// only method that sets the source property.</remarks>
		void Show(IUriSource source);
	}
}
