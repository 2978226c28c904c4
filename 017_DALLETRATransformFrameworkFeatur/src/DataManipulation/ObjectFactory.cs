using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TypeBrowser;
using System.Reflection;
using System.Collections.Specialized;
using DALLETRA.Extensions;
using System.Linq.Expressions;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.DataManipulation
{
	/// <summary>
	/// A feature which creates instances of <typeparamref name="T"/>.
	/// </summary>
	/// <typeparam name="T">
	/// The <see cref="Type"/> to instantiate.
	/// </typeparam>
	[Feature( ResourceType = typeof( TextResources ), UserFacing = true, TemplateNameKey = "Template_ObjectFactory", DescriptionKey = "Description_ObjectFactory" )]
	[ObjectFactoryGenericParameterConstraints]
	[FeatureCategory( typeof( TextResources ), "Category_DataManipulation" )]
	[FeatureConnectorDescription( "Output", typeof( TextResources ), "FCD_ObjectFactory_Output" )]
	[GenericParameter( "T", typeof( TextResources ), "GPD_ObjectFactory_T" )]
	[Serializable]
	public class ObjectFactory<T> : OperationInvoker
	{
		#region Fields (3)

		/// <summary>
		/// Both tables are static, so each closed ObjectFactory&lt;T&gt; type builds them once in
		/// the static constructor and every instance shares them.
		/// </summary>
		private static OrderedDictionary s_constructors;
		/// <summary>
		/// Keys here must equal the keys of s_constructors, because Invoke looks up the compiled
		/// delegate by the operation name listed from s_constructors.
		/// </summary>
		private static Dictionary<String, Func<object[], T>> s_constructorFuncs;
		[NonSerialized]
		private ISocket m_outputSocket;

		#endregion Fields 

		#region Constructors (3)

		static ObjectFactory()
		{
			// A type with no safe public constructor throws in the static constructor, which
			// surfaces as a TypeInitializationException whenever this closed type is first used.
			ObtainPublicConstructors();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectFactory&lt;T&gt;"/> class.
		/// </summary>
		public ObjectFactory()
			: base()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="ObjectFactory&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="name">
		/// A <see cref="String"/> containing the name of this instance.
		/// </param>
		public ObjectFactory( String name )
			: base( name )
		{ }

		#endregion Constructors 

		#region Properties (1)
		/// <summary>
		/// Gets the socket which is triggered when a new instance is created.
		/// </summary>
		/// <value>The socket.</value>
		protected ISocket OutputSocket
		{
			get
			{
				if ( m_outputSocket == null )
					m_outputSocket = GetSocketByName( "Output" );
				return m_outputSocket;
			}
		}


		#endregion Properties 

		#region Methods (8)
		private static IEnumerable<ArgInfo> CreateArgInfos( ParameterInfo[] infos )
		{
			foreach ( var info in infos )
				yield return new ArgInfo { Name = info.Name, Type = info.ParameterType };
		}

		/// <summary>
		/// Compiles a delegate that unpacks an object array into typed constructor arguments, so
		/// each call avoids reflection; e.g. a (String, Int32) constructor becomes args =&gt; new
		/// T((String)args[0], (Int32)args[1]).
		/// </summary>
		private static Func<object[], T> GetConstructorFunc( ConstructorInfo ci, ParameterInfo[] pis )
		{
			int count = pis.Length;
			var constructorParams = new Expression[ count ];
			var argArray = Expression.Parameter( typeof( object[] ) );
			for ( int i = 0; i < pis.Length; i++ )
			{
				var argType = pis[ i ].ParameterType;
				var arrayIndex = Expression.ArrayIndex( argArray, Expression.Constant( i ) );
				// Expression.Convert unboxes value types and casts reference types; a wrong type
				// or a null for a value-type parameter throws when the delegate is called.
				constructorParams[ i ] = Expression.Convert( arrayIndex, argType );
			}
			var callConstructor = Expression.New( ci, constructorParams );
			var lambda = Expression.Lambda<Func<object[], T>>( callConstructor, argArray );
			return lambda.Compile();
		}

		/// <summary>
		/// Called to allow the derived class to add sockets.
		/// </summary>
		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();

			AddSocket<T>( "Output" );
		}

		/// <summary>
		/// Gets the latest operation descriptions.
		/// </summary>
		/// <returns>Latest operation descriptions.</returns>
		protected override Tuple<String, ArgInfo[]>[] GetLatestOperations()
		{
			// OrderedDictionary keeps insertion order, so operations are listed in the same order
			// as the constructors were found.
			return s_constructors.Cast<DictionaryEntry>().Select( e =>
			{
				var ctorName = (String) e.Key;
				var ctor = (ConstructorInfo) e.Value;
				var args = CreateArgInfos( ctor.GetParameters() ).ToArray();
				return new Tuple<String, ArgInfo[]>( ctorName, args );
			} ).ToArray();
		}

		/// <summary>
		/// Called when this instance is instantiated.
		/// </summary>
		protected override void Instantiate()
		{
			base.Instantiate();
			// Refresh runs at once so the list of constructor operations is available as soon as
			// the instance exists.
			Refresh( RefreshStrategy.Reset );
		}


		/// <summary>
		/// Invokes the named constructor operation.
		/// </summary>
		/// <param name="operationName">
		/// The name of the constructor operation to invoke.
		/// </param>
		/// <param name="settings">
		/// Represents the current state of this operation's parameters.
		/// </param>
		protected override void Invoke( String operationName, ParameterSetting[] settings )
		{
			var constructorFunc = s_constructorFuncs[ operationName ];
			T instance;
			try
			{
				// Setting values are passed in array order, so settings must line up one-to-one
				// with the constructor's parameter order.
				instance = constructorFunc( settings.Select( s => s.Value ).ToArray() );
			}
			catch ( Exception ex )
			{
				Throw( String.Format( TextResources.ErrMsg_ObjectFactoryCreateFailed, typeof( T ).FullName ), ex, true );
				// On failure default(T) is still sent out Output, e.g. null for reference types.
				instance = default( T );
			}
			TriggerSocket( OutputSocket, instance );
		}

		private static void ObtainPublicConstructors()
		{
			var type = typeof( T );
			var constructors = type.GetSafePublicConstuctors();
			CheckForAtLeastOnePublicConstructor( constructors, type );
			s_constructors = new OrderedDictionary( constructors.Length );
			s_constructorFuncs = new Dictionary<String, Func<object[], T>>( constructors.Length );

			int n = 0;
			foreach ( var ctor in constructors )
			{
				var pis = ctor.GetParameters();
				// Numbering starts at 1 and counts every constructor, including the default one,
				// so a parameterised constructor after the default one is named with 2.
				n++;
				var name = pis.Length == 0
					? TextResources.ObjectFactory_DefaultConstructor
					: String.Format( TextResources.ObjectFactory_ConstructorN, n );

				// OrderedDictionary.Add throws on a duplicate key, so every generated name must be
				// distinct.
				s_constructors.Add( name, ctor );
				s_constructorFuncs[ name ] = GetConstructorFunc( ctor, pis );
			}
		}

		private static void CheckForAtLeastOnePublicConstructor( ConstructorInfo[] infos, Type type )
		{
			if ( infos.Length == 0 )
				throw new InvalidOperationException( String.Format( "Type '{0}' has no safe public constructors.", type.AssemblyQualifiedName ) );
		}

		/// <summary>
		/// Gets a name which describes the operation invoked by the plug.
		/// </summary>
		protected override String InvokePlugUserName
		{
			get { return "Create"; }
		}

		#endregion Methods 
	}
}
