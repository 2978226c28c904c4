/*
 * Runs a function on each item of an incoming sequence and stops at the first item for which it
 * returns true. It then sends the whole sequence to either the True or the False socket, and sends
 * the boolean to Result. The three output sockets are registered in AddDefaultSockets and looked
 * up by name on first use. PerformEnumerableOperation overrides the base class hook that receives
 * the sequence.
 */
using System;
using System.Collections.Generic;

using DALLETRA.Common.Attributes;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Features.Collections;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Collections
{
	[Serializable]
	[Feature(ResourceType = typeof(Resources.TextResources),
		UserFacing = true,
		TemplateNameKey = "Template_EnumerableAny",
		DescriptionKey = "Description_EnumerableAny")]
	[FeatureConnectorDescription("True", typeof(Resources.TextResources), "FCD_EnumerableAny_True")]
	[FeatureConnectorDescription("Result", typeof(Resources.TextResources), "FCD_EnumerableAny_Result")]
	[FeatureConnectorDescription("False", typeof(Resources.TextResources), "FCD_EnumerableAny_False")]
	public class EnumerableAny<TIn> : EnumerableFunctionFeatureGroupBase<TIn, bool>
	{
		/// <summary>
		/// The socket caches are not serialized, so after deserialization they start as null and
		/// the properties below resolve them again by name.
		/// </summary>
		[NonSerialized]
		private ISocket m_trueSocket;

		[NonSerialized]
		private ISocket m_falseSocket;

		[NonSerialized]
		private ISocket m_resultSocket;

		public EnumerableAny()
		{
		}

		public EnumerableAny(string name)
			: base(name)
		{
		}

		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			this.AddSocket<IEnumerable<TIn>>("True");
			this.AddSocket<IEnumerable<TIn>>("False");
			this.AddSocket<bool>("Result");
		}

		protected ISocket TrueSocket
		{
			get
			{
				if (m_trueSocket == null)
				{
					m_trueSocket = this.GetSocketByName("True");
				}

				return m_trueSocket;
			}
		}

		protected ISocket FalseSocket
		{
			get
			{
				if (m_falseSocket == null)
				{
					m_falseSocket = this.GetSocketByName("False");
				}

				return m_falseSocket;
			}
		}

		protected ISocket ResultSocket
		{
			get
			{
				if (m_resultSocket == null)
				{
					m_resultSocket = this.GetSocketByName("Result");
				}

				return m_resultSocket;
			}
		}

		protected override void PerformEnumerableOperation(IEnumerable<TIn> list)
		{
			// Starting at false means an empty sequence invokes the function zero times, goes to
			// the False socket and sends false to Result.
			bool output = false;

			foreach (var item in list)
			{
				// Invoke function.
				output = this.InvokeFunction(item);

				// If output matches target result, leave loop.
				if (output)
					break;
			}

			// Depending on match status, trigger True or False.
			var targetSocket = output ? this.TrueSocket : this.FalseSocket;
			// The sequence is forwarded as it was received, including items after the match that
			// were never tested; True or False fires before Result.
			this.TriggerSocket<IEnumerable<TIn>>(targetSocket, list);

			// Always trigger Result
			this.TriggerSocket<bool>(this.ResultSocket, output);
		}
	}
}
