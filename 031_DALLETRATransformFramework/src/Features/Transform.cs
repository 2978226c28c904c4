/*
 * Abstract base for transforms: on top of the plugs its host base adds, every transform gets a
 * Reset plug, described to users by the class's FeatureConnectorDescription attribute.
 */
using System;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Server.Services;
using DALLETRA.TypeConversion;
using DALLETRA.Resources;
using DALLETRA.Events;


namespace DALLETRA.TransformFramework.Features
{
	/// <summary>
	/// Encapsulates a transform
	/// </summary>
    [Serializable()]
    [FeatureConnectorDescription(
        "Reset",
        typeof(TextResources),
        "FCD_Transform_Reset"
    )]
	public abstract class Transform : AbortableConnectorHost
    {

        #region Constructors

        protected Transform() : base() { }
        protected Transform(string name) : base(name) { }
        #endregion Constructors


        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            // Base plugs are added first; the Reset plug routes to the inherited Reset method and
            // uses default inclusions.
            AddPlug("Reset", new GenericEventHandler(Reset), default(Inclusions));
        }

    }

}
