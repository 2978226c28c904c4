/*
 * Reads a named attached property from a target object and reports the outcome. The target and the
 * property name arrive through base-class setters, and both overrides start a lookup after storing
 * their value. A lookup runs only when both are present, so whichever input arrives second causes
 * the first lookup, and each later change to either input looks up again. A found value goes to
 * Out; a miss fires NotFound.
 */
using System;

using DALLETRA.Common.Extensions;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.DataManipulation
{
	[Serializable]
	[Feature(ResourceType = typeof(Resources.TextResources),
		UserFacing = true,
		TemplateNameKey = "Template_AttachedPropertyGetter",
		DescriptionKey = "Description_AttachedPropertyGetter")]
	[FeatureConnectorDescription("Out", typeof(Resources.TextResources), "FCD_AttachedPropertyGetter_Out")]
	[FeatureConnectorDescription("NotFound", typeof(Resources.TextResources), "FCD_AttachedPropertyGetter_NotFound")]
	public class AttachedPropertyGetter<T> : AttachedPropertyCoordinator<T>
	{
		[NonSerialized]
		private ISocket m_outSocket;

		[NonSerialized]
		private ISocket m_notFoundSocket;

		public AttachedPropertyGetter()
		{
		}

		public AttachedPropertyGetter(string name)
			: base(name)
		{
		}

		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			this.AddSocket<T>("Out");
			this.AddSocket("NotFound");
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

		protected ISocket NotFoundSocket
		{
			get
			{
				if (m_notFoundSocket == null)
				{
					m_notFoundSocket = this.GetSocketByName("NotFound");
				}

				return m_notFoundSocket;
			}
		}

		protected override void SetPropertyName(string name)
		{
			base.SetPropertyName(name);
			// The base setter must run first so GetValue sees the new name.
			this.GetValue();
		}

		protected override void SetTarget(object target)
		{
			base.SetTarget(target);
			this.GetValue();
		}

		private void GetValue()
		{
			object target = this.Target;
			string name = this.PropertyName;

			// While the target is null or the name is blank, neither socket fires.
			if (target != null && !String.IsNullOrWhiteSpace(name))
			{
				T value;

				// The value is requested as T; a false result from the lookup fires NotFound,
				// which carries no data.
				if (target.TryGetValue(name, out value))
				{
					this.TriggerSocket(OutSocket, value);
				}
				else
				{
					this.TriggerSocket(this.NotFoundSocket);
				}
			}
		}
	}
}
