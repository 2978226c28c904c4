using System;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using DALLETRA.Common;
using DALLETRA.Filters;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using MEFedMVVM.ViewModelLocator;

namespace DALLETRA.ViewModel.Services
{
	using Resources = DALLETRA.Resources.TextResources;

	/// <summary>
	/// A concrete type source that provides the view model types that look after .NET primitive types.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[ExportService(ServiceType.Runtime, typeof(ICategorisedTypeSource))]
	internal sealed class PrimitiveTypeSource : CategorisedTypeSource
	{
		#region Construction

		/// <summary>
		/// Constructs a new instance of PrimitiveTypeSource.
		/// </summary>
		/// <param name="assemblySource">The assembly source.</param>
		/// <param name="mediator">The mediator shared with view models.</param>
		/// <param name="cache">The cache that allows matching of messages through callbacks.</param>
		/// <exception cref="ArgumentNullException"><paramref name="mediator"/> is <see langword="null"/>.</exception>
		[ImportingConstructor]
		public PrimitiveTypeSource(IAssemblySource assemblySource, IMediator mediator, IMostRecentMessageCache cache)
			: base(assemblySource, mediator, cache)
		{
			// The view models are built during construction, so the palette is complete as soon as
			// this shared instance is created.
			CreateAndAddViewModels();
		}
		#endregion

		#region Create and add ViewModels

		/// <summary>
		/// Creates the ViewModels for each of the .NET primitive types and registers their presence.
		/// </summary>
		private void CreateAndAddViewModels()
		{
			// These are the built-in .NET primitive types plus decimal, object and string; each
			// one gets one view model through the base class.
			var viewModelTypes = new[]
			{
			typeof(bool), typeof(byte), typeof(sbyte), typeof(char),
			typeof(decimal), typeof(double), typeof(float), typeof(int), typeof(uint), 
			typeof(long), typeof(ulong), typeof(object), typeof(short), 
			typeof(ushort), typeof(string)
		};

			foreach (var viewModelType in viewModelTypes)
			{
				CreateAndAddViewModel(viewModelType);
			}
		}
		#endregion

		/// <inheritdoc/>
		public override string CategoryName
		{
			get { return Resources.PrimitiveTypeSourceCategoryName; }
		}

		/// <value><inheritdoc/>Primitive types are hard coded to have 0 as their sequence number.</value>
		public override int SequenceNumber
		{
			get
			{
				// A sequence of 0 orders this category ahead of sources with higher numbers, such
				// as attributed sources at 500.
				return 0;
			}
		}

		/// <inheritdoc/>
		/// <remarks>This view model source does not comprise of any type block additions.</remarks>
		protected override void AddItems(Type type)
		{
		}
	}
}
