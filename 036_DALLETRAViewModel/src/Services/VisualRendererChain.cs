using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Media;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Visuals;

namespace DALLETRA.ViewModel.Services
{
	/// <summary>
	/// The renderer the canvas asks for: it hands each view model to the highest-ranked chained
	/// renderer that can process it.
	/// </summary>
	[ExportService(ServiceType.Both, typeof(IVisualRenderer))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	internal sealed class VisualRendererChain : IVisualRenderer
	{
		// The chained renderers, found using MEF.
		[ImportMany(AllowRecomposition = true)]
		public IChainedVisualRenderer[] Renderers { get; set; }

		public Visual Create(VisualViewModel viewModel)
		{
			IChainedVisualRenderer renderer = (Renderers ?? new IChainedVisualRenderer[0])
				.OrderByDescending(r => r.Rank)
				.FirstOrDefault(r => r.CanProcess(viewModel));
			if (renderer == null)
			{
				throw new InvalidOperationException(string.Format("No renderer can process the VisualViewModel '{0}'", viewModel.GetType().FullName));
			}
			return renderer.Create(viewModel);
		}
	}
}
