using System;
using System.Collections.Generic;
using System.Linq;

using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Resources;
using DALLETRA.TypeBrowser;
using DALLETRA.Units;

namespace DALLETRA.TransformFramework.Features.Routing
{
	/// <summary>
	/// 
	/// EnumDataRouter provides the ability to route data, in a single step, to one of a number
	/// of paths based on an enum value. This has the effect of executing a sub-graph of a larger
	/// feature, input-to-output, where which sub-graph is executed is determined by the enum value.
	/// 
	/// Dynamically creates sockets based on individual values of the specified enum. Data received
	/// at our In plug is routed to the socket named after the enum value last received at our Set
	/// plug.
	/// 
	/// </summary>
	[FeatureAttribute(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey="Template_EnumDataRouter", DescriptionKey="Description_EnumDataRouter")]
	[FeatureCategory(typeof(TextResources), "Category_Routing")]
	[FeatureConnectorDescription("Set", typeof(TextResources), "FCD_EnumDataRouter_Set")]
	[FeatureConnectorDescription("In", typeof(TextResources), "FCD_EnumDataRouter_In")]
	[GenericParameter("TEnum", typeof(TextResources), "GPD_EnumDataRouter_TEnum")]
	[GenericParameter("TData", typeof(TextResources), "GPD_EnumDataRouter_TData")]
	[EnumConstraint(new string[] { "TEnum" })]
	[Serializable]
	public class EnumDataRouter<TEnum, TData> : ConnectorHost
	{
		// Cleared on serialization, so after deserialization nothing is routed until a new value
		// arrives at Set.
		[NonSerialized]
		private string m_enumName;

		// Checked once per closed type, so a non-enum TEnum fails on first use of the type rather
		// than on every instance.
		static EnumDataRouter()
		{
			if (!typeof(TEnum).IsEnum)
			{
				throw new InvalidOperationException("The generic type parameter TEnum must be an enum type.");
			}
		}

		public EnumDataRouter()
		{
		}

		public EnumDataRouter(string name)
			:
			base(name)
		{
		}

		private Dictionary<TEnum, string> m_enumNames = new Dictionary<TEnum, string>();

		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			AddPlug<TEnum>("Set", SetEnum);
			AddPlug<TData>("In", In);
		}

		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();

			// Distinct drops repeated underlying values, so aliases of one value produce one
			// socket rather than a duplicate socket name.
			IEnumerable<TEnum> values = Enum.GetValues(typeof(TEnum)).Cast<TEnum>().Distinct();
			
			string name;
			foreach (TEnum value in values)
			{
				// For aliased values Enum.GetName returns one of the names, and only that name
				// gets a socket.
				name = Enum.GetName(typeof(TEnum), value);
				m_enumNames[value] = name;

				AddSocket<TData>(name);
			}
		}

		protected string EnumName
		{
			get { return m_enumName; }
			private set { m_enumName = value; }
		}

		protected virtual void SetEnum(TEnum value)
		{
			// A value not defined on the enum, such as a cast integer, is not in the map and the
			// indexer throws KeyNotFoundException.
			m_enumName = m_enumNames[value];
		}

		protected virtual void In(TData data)
		{
			// Read once into a local so a concurrent Set cannot change the target between the
			// check and the trigger.
			string enumName = m_enumName;
			// Data arriving before any Set, or after deserialization, is dropped silently.
			if (!string.IsNullOrEmpty(enumName))
			{
				TriggerSocket<TData>(enumName, data);
			}
		}
	}
}
