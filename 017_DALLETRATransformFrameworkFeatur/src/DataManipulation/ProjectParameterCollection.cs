using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using DALLETRA.Common;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.DataManipulation
{
	/// <summary>
	/// Represents a collection of ProjectParameter.
	/// </summary>
	[Serializable]
	public sealed class ProjectParameterCollection
	{
		#region ParameterProxy

		/// <summary>
		/// Represents an association between a ProjectParameter and the
		/// value that should be used to override that project parameter.
		/// </summary>
		[Serializable]
		public sealed class ParameterProxy
		{
			#region ParameterProxy() (constructor)

			/// <summary>
			/// Initializes an instance of this class.
			/// </summary>
			/// <param name="parameter">The Project Parameter to associate with
			/// the proxy.</param>
			internal ParameterProxy(IProjectParameter parameter)
			{
				UnderlyingParameter = parameter;
			}

			#endregion

			#region UnderlyingParameter

			/// <summary>
			/// Represents the underlying project parameter that this proxy
			/// draws its metadata from.
			/// </summary>
			public IProjectParameter UnderlyingParameter
			{
				get;
				private set;
			}

			#endregion

			#region ParameterName

			/// <summary>
			/// Gets the name of the parameter.
			/// </summary>
			public string ParameterName
			{
				get { return UnderlyingParameter.ParameterName; }
			}

			#endregion

			#region ParameterDescription

			/// <summary>
			/// Gets the parameter description.
			/// </summary>
			public string ParameterDescription
			{
				get { return UnderlyingParameter.ParameterDescription; }
			}

			#endregion

			#region ParameterValue

			/// <summary>
			/// Gets the value of the parameter.
			/// </summary>
			/// <value>The value of the parameter.</value>
			public object ParameterValue
			{
				// The override applies only when it is enabled and a value has actually been
				// assigned. Otherwise the project parameter's current value is shown.
				get { return UseDefaultValue || !m_valueSet ? UnderlyingParameter.ParameterValue : m_value; }
				// Assigning a value also turns off UseDefaultValue, so the override becomes active
				// straight away.
				set { UseDefaultValue = false; m_valueSet = true; m_value = value; }
			}

			#endregion

			#region ParameterType

			/// <summary>
			/// Returns the underlying type of the parameter.
			/// </summary>
			public Type ParameterType
			{
				get { return UnderlyingParameter.ParameterType; }
			}

			#endregion

			#region UseDefaultValue

			/// <summary>
			/// Indicates whether to use the default value of the parameter,
			/// or to use the specified override.
			/// </summary>
			/// <value>
			/// <c>true</c> if the default value should be used;
			/// otherwise <c>false</c>.
			/// </value>
			/// <remarks>
			/// The default value is true.
			/// </remarks>
			public bool UseDefaultValue
			{
				get { return m_useDefaultValue; }
				set { m_useDefaultValue = value; }
			}

			#endregion

			#region Commit()

			/// <summary>
			/// Forces the proxy to write its value back to the underlying parameter.
			/// </summary>
			public void Commit()
			{
				// This writes back only an active override. A proxy that was never set leaves the
				// parameter untouched.
				if (!UseDefaultValue && m_valueSet)
					UnderlyingParameter.ParameterValue = m_value;
			}

			#endregion

			#region Clone()

			/// <summary>
			/// Creates a deep copy of the proxy.
			/// </summary>
			public ParameterProxy Clone()
			{
				ParameterProxy p = new ParameterProxy(UnderlyingParameter);
				p.UseDefaultValue = UseDefaultValue;
				// The value is copied as a reference, so a mutable override object is shared
				// between the original and the clone.
				p.m_valueSet = m_valueSet;
				p.m_value = m_value;
				return p;
			}

			#endregion

			#region Data members

			private bool m_valueSet;
			private object m_value;
			/// <summary>
			/// Proxies start out using the project's value.
			/// </summary>
			private bool m_useDefaultValue = true;

			#endregion
		}

		#endregion

		#region ProjectParameterCollection() (constructor)

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		/// <param name="feature">The feature containing the collection.</param>
		public ProjectParameterCollection(IFeature feature)
		{
			ArgumentValidator.CheckForNullReference(feature, "feature");
			m_feature = feature;
		}

		#endregion

		#region Feature

		/// <summary>
		/// Gets the feature.
		/// </summary>
		/// <value>The feature that this collection belongs to.</value>
		internal IFeature Feature
		{
			get
			{
				return m_feature;
			}
		}

		#endregion

		#region Parameters

		/// <summary>
		/// Gets the items in the collection.
		/// </summary>
		public ParameterProxy[] Parameters
		{
			get
			{
				return m_proxies;
			}
		}

		#endregion

		#region Refresh()

		/// <summary>
		/// Updates the project parameter proxies with the current state of the parent.
		/// </summary>
		public void Refresh()
		{
			IProjectParameter[] parentParameters = GetProjectParameters();

			// When there is no containing project, all proxies are dropped, along with any
			// overrides they held.
			if (parentParameters == null)
			{
				m_proxies = EmptyProxies;
				return;
			}

			// Except and Contains compare parameters by equality, so matching proxies keep their
			// overrides across a refresh.
			IEnumerable<IProjectParameter> parametersNotInMyList = parentParameters.Except(m_proxies.Select(p => p.UnderlyingParameter));

			//Get the existing proxies which also exist on the parent
			IEnumerable<ParameterProxy> stalePreexistingProxies = m_proxies.Where(p => parentParameters.Contains(p.UnderlyingParameter));

			//Create an array, the contents of which are all the proxies that have
			// preexisted.
			m_proxies = stalePreexistingProxies
				//Then concatenate that with all of the proxies I need to create.
				.Concat(
				//Create proxies for existing parameters on the parent.
				parametersNotInMyList
				.Select(p => new ParameterProxy(p))
				)
				//Order the array by parameter name.
				.OrderBy(p => p.ParameterName)
				//Convert the result to an array.
				.ToArray();
		}

		/// <summary>
		/// Gets the list of project parameters from the project that this feature
		/// is contained in, if there is one.
		/// </summary>
		/// <returns>
		/// The list of project parameters.
		/// </returns>
		private IProjectParameter[] GetProjectParameters()
		{
			IProject project = m_feature.GetContainingProject();
			return project == null ? null : project.GetProjectParameters().ToArray();
		}

		#endregion

		#region OnSerializing()

		/// <summary>
		/// Refreshes the collection on serialization.
		/// </summary>
		/// <param name="context">The context under which the serialization is being
		/// performed.</param>
		[OnSerializing]
		private void OnSerializing(StreamingContext context)
		{
			// Refreshing before serialization means that proxies for parameters removed from the
			// project are not written out.
			Refresh();
		}

		#endregion

		#region Commit()

		/// <summary>
		/// Forces the collection's component parameters to be updated from
		/// the collection.
		/// </summary>
		public void Commit()
		{
			// The field is read into a local once, so a concurrent Refresh that replaces the array
			// does not affect this loop.
			ParameterProxy[] proxies = m_proxies;
			if (proxies != null)
				foreach (var proxy in proxies)
					proxy.Commit();
		}

		#endregion

		#region ToString()

		/// <summary>
		/// Returns a string representation of the object.
		/// </summary>
		/// <returns>
		/// A string representation of the object.
		/// </returns>
		public override string ToString()
		{
			return TextResources.CollectionTextPlaceholder;
		}

		#endregion

		#region Data members

		private static readonly ParameterProxy[] EmptyProxies = new ParameterProxy[0];
		private IFeature m_feature;
		private ParameterProxy[] m_proxies = EmptyProxies;
		#endregion

		#region Clone()

		/// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		/// <returns>
		/// A deep copy of the collection.
		/// </returns>
		public ProjectParameterCollection Clone()
		{
			// The clone shares the feature but gets its own proxy copies, so changing overrides on
			// one does not alter the other.
			return new ProjectParameterCollection(m_feature)
			{
				m_proxies = m_proxies.Select(p => p.Clone()).ToArray()
			};
		}

		#endregion
	}
}
