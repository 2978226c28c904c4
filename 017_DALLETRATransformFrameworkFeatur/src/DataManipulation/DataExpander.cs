/*
 * Splits an incoming T into its property values. Each readable public instance property without
 * index parameters gets a socket named after the property and typed to match it. The static
 * constructor collects these properties once per closed T. AddDefaultSockets then calls the
 * generic AddSocketInternal through reflection, because each socket type is only known at run
 * time. On the first SetData, per-instance acquirers are built, each holding its socket and a
 * compiled getter, and every input fires them in property order.
 */
using System;
using System.Reflection;
using System.Linq.Expressions;
using System.Linq;

using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Resources;
using DALLETRA.TypeBrowser;
using DALLETRA.Common;
using DALLETRA.Extensions;

namespace DALLETRA.TransformFramework.Features.DataManipulation
{
	[Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_DataExpander", DescriptionKey="Description_DataExpander")]
	[FeatureCategory(typeof(TextResources), "Category_DataManipulation")]
	[FeatureConnectorDescription("In", typeof(TextResources), "FCD_DataExpander_In")]
	[GenericParameter("T", typeof(TextResources), "GPD_DataExpander_T")]
	[Serializable]
	public class DataExpander<T> : ConnectorHost
	{
		/// <summary>
		/// Filtered property list shared by all instances of one closed DataExpander&lt;T&gt;.
		/// Socket creation and acquirer creation both walk it in the same order.
		/// </summary>
		private static readonly PropertyInfo[] s_socketInfos;
		private static readonly MethodInfo s_addSocketInternalMethod;

		static DataExpander()
		{
			// Non-public instance binding is needed because AddSocketInternal is private.
			s_addSocketInternalMethod = typeof(DataExpander<T>).GetMethod("AddSocketInternal", BindingFlags.NonPublic | BindingFlags.Instance);
			// Indexers are excluded because a getter of the form p => p.Prop cannot be built for a
			// property that needs arguments.
			s_socketInfos = typeof(T).GetPublicInstanceProperties()
				.Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
				.ToArray();
		}

		public DataExpander()
		{
		}

		public DataExpander(string name)
			:
			base(name)
		{
		}

		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			AddPlug<T>("In", SetData);
		}

		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();

			PropertyInfo[] infos = s_socketInfos;
			MethodInfo addMethod;
			for (int i = 0; (i < infos.Length); i++)
			{
				PropertyInfo info = infos[i];

				// Need to resolve a generic method:
				addMethod = s_addSocketInternalMethod.MakeGenericMethod(info.PropertyType);
				// A T with Name (string) and Age (int) ends up with a string socket "Name" and an
				// int socket "Age".
				addMethod.Invoke(this, new object[] { info.Name });
			}
		}

		private void AddSocketInternal<U>(string name)
		{
			AddSocket<U>(name);
		}

		protected virtual void SetData(T data)
		{
			// A null input sends nothing out of any socket. For a value-type T this branch is
			// never taken.
			if (data == null)
			{
				return;
			}

			PropertyAcquirer[] propertyAcquirers = GetPropertyAcquirers();
			for (int i = 0, length = propertyAcquirers.Length; (i < length); i++)
			{
				propertyAcquirers[i].TriggerSocket(this, data);
			}
		}

		[NonSerialized]
		private volatile PropertyAcquirer[] m_propertyAcquirers;

		/// <summary>
		/// Built lazily, so each acquirer looks up its socket by name after AddDefaultSockets has
		/// added it.
		/// </summary>
		private PropertyAcquirer[] GetPropertyAcquirers()
		{
			if (m_propertyAcquirers == null)
			{
				lock (SyncLock)
				{
					if (m_propertyAcquirers == null)
					{
						int length = s_socketInfos.Length;
						PropertyAcquirer[] acquirers = new PropertyAcquirer[length];
						for (int i = 0; (i < length); i++)
						{
							acquirers[i] = PropertyAcquirer.Create(this, s_socketInfos[i]);
						}
						// The field is assigned only after the whole array is filled, so a thread
						// that reads it without the lock never sees empty slots.
						m_propertyAcquirers = acquirers;
					}
				}
			}

			return m_propertyAcquirers;
		}

		private abstract class PropertyAcquirer
		{
			public static PropertyAcquirer Create(DataExpander<T> host, PropertyInfo info)
			{
				// The nested generic type's parameters are the outer T plus the property type, so
				// both must be supplied.
				Type acquirerType = typeof(DataExpander<>.PropertyAcquirer<>).MakeGenericType(typeof(T), info.PropertyType);
				// The arguments (host, info) match the only constructor of
				// PropertyAcquirer<TProp>.
				return (PropertyAcquirer)Activator.CreateInstance(acquirerType, host, info);
			}

			public abstract void TriggerSocket(DataExpander<T> host, T target);
		}

		private sealed class PropertyAcquirer<TProp> : PropertyAcquirer
		{
			private ISocket m_socket;
			private Func<T, TProp> m_func;

			public PropertyAcquirer(DataExpander<T> host, PropertyInfo info)
			{
				m_socket = host.GetSocketByName(info.Name);

				ParameterExpression parameter = Expression.Parameter(typeof(T));
				// The compiled lambda target => target.Property reads each value with a typed
				// delegate instead of reflection on every input.
				m_func = Expression.Lambda<Func<T, TProp>>(Expression.Property(parameter, info), parameter).Compile();
			}

			public override void TriggerSocket(DataExpander<T> host, T target)
			{
				TProp prop = m_func(target);
				host.TriggerSocket<TProp>(m_socket, prop);
			}
		}
	}
}
