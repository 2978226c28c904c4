/*
 * Emits a random double on the Out socket each time the random base class asks for a number, using
 * the generator that the base class passes in.
 */
using System;
using System.Timers;

using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Features;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Units;

namespace DALLETRA.TransformFramework.Features
{
	[Serializable]
	[Feature(ResourceType = typeof(Resources.TextResources),
		UserFacing = true,
		TemplateNameKey = "Template_RandomFloat",
		DescriptionKey = "Description_RandomFloat")]
	[FeatureConnectorDescription("Out", typeof(Resources.TextResources), "FCD_RandomFloat_Out")]
	public class RandomFloat : RandomBase
	{
		[NonSerialized]
		private ISocket m_outSocket;

		public RandomFloat()
		{
		}

		public RandomFloat(string name)
			: base(name)
		{
		}

		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			// The socket carries a double, matching NextDouble's range of 0.0 inclusive to 1.0
			// exclusive.
			this.AddSocket<double>("Out");
		}

		protected ISocket OutSocket
		{
			get
			{
				if (m_outSocket == null)
				{
					m_outSocket = this.GetSocketByName("Out");
				}

				return m_outSocket;
			}
		}

		protected override void OutputRandomNumber(Random random)
		{
			double number;
			// The generator is shared by concurrent Get calls and is not thread safe.
			lock (random)
				number = random.NextDouble();
			// The socket is triggered after the lock is released, so downstream handlers do not
			// hold up other callers that share the generator.
			this.TriggerSocket(this.OutSocket, number);
		}
	}
}
