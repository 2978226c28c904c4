/*
 * Feature whose "Set" plug commits a collection of project parameter values. Instantiate creates a
 * collection tied to this feature. The ParameterCollection setter accepts a replacement only if
 * that collection belongs to this same feature.
 */
using System;

using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Resources;
using DALLETRA.Common.Attributes;

namespace DALLETRA.TransformFramework.Features.DataManipulation
{
	[Serializable]
	[Feature(
		ResourceType = typeof(TextResources),
		UserFacing = true,
		TemplateNameKey = "Template_ParameterInitialiser",
		DescriptionKey = "Description_ParameterInitialiser")]
	[FeatureCategory(typeof(TextResources), "Category_DataManipulation")]
	[FeatureConnectorDescription("Set", typeof(TextResources), "FCD_ParameterInitialiser_Set")]
	public class ParameterInitialiser : ConnectorHost
	{
		private ProjectParameterCollection m_parameterCollection;

		public ParameterInitialiser()
		{ }

		public ParameterInitialiser(string name)
			: base(name)
		{ }

		protected override void Instantiate()
		{
			base.Instantiate();
			// The collection is given this feature as its owner, which the setter later checks.
			m_parameterCollection = new ProjectParameterCollection(this);
		}

		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			// Firing the "Set" plug calls SetParameterValues, which commits the collection;
			// subclasses can override it.
			AddPlug("Set", SetParameterValues);
		}

		protected virtual void SetParameterValues()
		{
			m_parameterCollection.Commit();
		}

		[LocalizedDescription(typeof(TextResources), "LD_ParameterInitialiser_ParameterCollection")]
		[System.ComponentModel.DisplayName("Parameters")]
		public ProjectParameterCollection ParameterCollection
		{
			get
			{
				return m_parameterCollection;
			}
			set
			{
				// A null collection is rejected by the validator. A collection owned by a
				// different feature throws InvalidOperationException, so the collection always
				// belongs to this feature.
				Common.ArgumentValidator.CheckForNullReference(value, "value");
				if (value.Feature != this)
				{
					throw new InvalidOperationException();
				}

				m_parameterCollection = value;
			}
		}
	}
}
