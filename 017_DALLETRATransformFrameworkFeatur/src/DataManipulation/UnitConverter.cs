using System;
using System.Linq;
using System.Text;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TypeBrowser;
using DALLETRA.Units;

namespace DALLETRA.TransformFramework.Features.DataManipulation
{
	/// <summary>
	/// A feature which converts data of base-type <typeparamref name="TBaseUnit"/> from one unit type to another.
	/// </summary>
	/// <typeparam name="TFrom">
	/// <see cref="Type"/> being converted.
	/// </typeparam>
	/// <typeparam name="TTo">
	/// <see cref="Type"/> of converted data.
	/// </typeparam>
	/// <typeparam name="TBaseUnit">
	/// The base-type of <typeparamref name="TFrom"/> and <typeparamref name="TTo"/>.
	/// </typeparam>
	[Feature( ResourceType = typeof( TextResources ), UserFacing = true, TemplateNameKey = "Template_UnitConverter", DescriptionKey = "Description_UnitConverter" )]
	[GenericParameter( "TBaseUnit", typeof( TextResources ), "GPD_UnitConverter_TBaseUnit" )]
	[Serializable]
	public class UnitConverter<TBaseUnit, TFrom, TTo>
		: ConverterBase<TFrom, TTo>
		where TBaseUnit : Unit<TBaseUnit>
		where TFrom : Unit<TBaseUnit>
		where TTo : Unit<TBaseUnit>, new()
	{
		#region Constructors (2)

		/// <summary>
		/// Initializes a new instance of the <see cref="UnitConverter&lt;TBaseUnit, TFrom, TTo&gt;"/> class.
		/// </summary>
		public UnitConverter()
			: base()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="UnitConverter&lt;TBaseUnit, TFrom, TTo&gt;"/> class.
		/// </summary>
		/// <param name="name">
		/// A <see cref="String"/> containing the name of this instance.
		/// </param>
		public UnitConverter( String name )
			: base( name )
		{ }
		#endregion Constructors 

		#region Properties (1)
		/// <summary>
		/// Gets a value indicating whether conversions have become 
		/// impossible for some reason.
		/// </summary>
		/// <value>
		/// If <strong>true</strong>, conversions have become impossible; otherwise, <strong>false</strong>.
		/// </value>
		public override Boolean ConversionsImpossible
		{
			// Unit conversion within one base unit is always treated as possible, so this
			// converter never reports itself as blocked.
			get { return false; }
		}

		#endregion Properties 

		#region Methods (1)
		/// <summary>
		/// Converts the specified <typeparamref name="TFrom"/> to a <typeparamref name="TTo"/>.
		/// </summary>
		/// <param name="data">
		/// The data to convert.
		/// </param>
		protected override void Convert( TFrom data )
		{
			// TTo must have a parameterless constructor (the new() constraint) for Convert<TTo> to
			// build the result unit.
			TTo convertedData = data.Convert<TTo>();
			// Only the Out socket is triggered here; this override never triggers the Failed
			// socket.
			TriggerSocket( OutSocket, convertedData );
		}

		#endregion Methods 
	}
}
