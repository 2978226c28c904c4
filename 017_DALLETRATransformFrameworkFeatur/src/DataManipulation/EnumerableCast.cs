/*
 * Converts a non-generic sequence received at "In" into an IEnumerable<T> and sends it out of
 * "Out". Casting is forced to finish before anything is sent, so a bad element sends the original
 * sequence out of "Failed" instead. A null input also goes to "Failed", as null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using DALLETRA.TransformFramework;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Resources;
using DALLETRA.TypeBrowser;
using DALLETRA.Units;

namespace DALLETRA.TransformFramework.Features.DataManipulation
{
	/// <summary>
	/// EnumerableCast is relatively self explanatory...
	/// 
	/// The sequence received at "In" is cast to T and sent out of "Out". If the cast fails, or
	/// the sequence is null, the original sequence is sent out of "Failed" instead.
	/// </summary>
	[FeatureAttribute(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_EnumerableCast", DescriptionKey="Description_EnumerableCast")]
	[FeatureCategory(typeof(TextResources), "Category_DataManipulation")]
	[FeatureConnectorDescription("In", typeof(TextResources), "FCD_EnumerableCast_In")]
	[FeatureConnectorDescription("Out", typeof(TextResources), "FCD_EnumerableCast_Out")]
	[FeatureConnectorDescription("Failed", typeof(TextResources), "FCD_EnumerableCast_Failed")]
	[GenericParameter("T", typeof(TextResources), "GPD_EnumerableCast_T")]
	[Serializable]
	public class EnumerableCast<T> : ConnectorHost
	{
		/// <summary>
		/// Both sockets are cached on first use and are NonSerialized, so they are looked up by
		/// name again after deserialization.
		/// </summary>
		[NonSerialized]
		private ISocket m_outSocket;
		[NonSerialized]
		private ISocket m_failedSocket;

		public EnumerableCast()
		{
		}

		public EnumerableCast(string name)
			:
			base(name)
		{
		}

		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			this.AddPlug<IEnumerable>("In", Cast);
		}

		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			this.AddSocket<IEnumerable<T>>("Out");
			this.AddSocket<IEnumerable>("Failed");
		}

		protected ISocket OutSocket
		{
			get { return m_outSocket ?? (m_outSocket = GetSocketByName("Out")); }
		}

		protected ISocket FailedSocket
		{
			get { return m_failedSocket ?? (m_failedSocket = GetSocketByName("Failed")); }
		}

		protected virtual void Cast(IEnumerable value)
		{
			if (value != null)
			{
				try
				{
					// Cast<T> is lazy, so ToArray forces every element through the cast here,
					// inside the try. Casting [1, "a"] to int throws InvalidCastException at "a",
					// and nothing goes out of "Out". Cast<T> allows only reference and unboxing
					// conversions, so boxed ints cast to long also fail.
					IEnumerable<T> castValue = value.Cast<T>().ToArray().AsEnumerable<T>();
					TriggerSocket<IEnumerable<T>>(OutSocket, castValue);
					return;
				}
				catch (InvalidCastException)
				{
				}
			}

			// Only InvalidCastException is caught, and other exceptions from enumerating the input
			// propagate out of Cast.
			TriggerSocket<IEnumerable>(FailedSocket, value);
		}
	}
}
