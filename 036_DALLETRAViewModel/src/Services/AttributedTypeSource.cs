using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
	/// <summary>
	/// A generic attributed type source that chooses types appropriately through 
	/// dynamic status checking.
	/// </summary>
	internal sealed class AttributedTypeSource : CategorisedTypeSource
	{
		private string m_categoryName;

		/// <summary>
		/// Constructs a new instance of AttributedTypeSource.
		/// </summary>
		/// <param name="categoryName">Name of the category.</param>
		/// <param name="assemblySource">The assembly Source.</param>
		/// <param name="mediator">The mediator shared with view models.</param>
		/// <param name="cache">The cache that allows matching of messages through callbacks.</param>
		public AttributedTypeSource(string categoryName, IAssemblySource assemblySource, IMediator mediator, IMostRecentMessageCache cache)
			: base(assemblySource, mediator, cache)
    {
			// The category name is stored as given, so a null or duplicate name is not checked
			// here.
			m_categoryName = categoryName;
		}

		/// <summary>
		/// Gets the name of the category that constrains the
		/// view model types.
		/// </summary>
		/// <value>The category name given at construction.</value>
		public override string CategoryName
		{
			get { return m_categoryName; }
		}

		/// <summary> 
		/// Attributed type sources are sequenced with the number 500.
		/// </summary>
		/// <value>The 'sequence number' that classifies this category.</value>
		public override int SequenceNumber
		{
			get
			{
				// Sequence 500 places attributed categories after primitive types, which use 0.
				return 500;
			}
		}

		/// <summary>
		/// Adds no additional items for the specified type.
		/// </summary>
		/// <param name="type">The specified transformation step.</param>
		protected override void AddItems(System.Type type)
		{
		}
	}
}
