using System;
using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Events;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Synchronisation
{
    /// <summary>
    ///   Basic switch base that provides IsClosed property and Open/Close/Toggle plugs to control this state.
    /// </summary>
    [FeatureCategory(typeof(TextResources), "Category_Synchronisation")]
    [FeatureConnectorDescription("Open", typeof(TextResources), "FCD_SwitchBase_Open")]
    [FeatureConnectorDescription("Close", typeof(TextResources), "FCD_SwitchBase_Close")]
    [FeatureConnectorDescription("Toggle", typeof(TextResources), "FCD_SwitchBase_Toggle")]
    [Serializable]
    public abstract class SwitchBase : ConnectorHost
    {
        #region Construction

        /// <summary>
        ///   Creates a new switch instance
        /// </summary>
        protected SwitchBase()
            : base()
        {
        }

        /// <summary>
        ///   Creates a new switch instance
        /// </summary>
        /// <param name="name"> 
        ///   The name of this switch instance 
        /// </param>
        protected SwitchBase(string name)
            : base(name)
        {
        }

        #endregion

        #region Plug Hookup

        /// <summary>
        ///   Adds the standard plug for switch.
        /// </summary>
        protected override void AddDefaultPlugs()
        {
            // The base plugs are registered before Open, Close and Toggle, so derived classes that
            // call this after adding their own plugs keep that order.
            base.AddDefaultPlugs();

            this.AddPlug("Open", new GenericEventHandler(this.Open));
            this.AddPlug("Close", new GenericEventHandler(this.Close));
            this.AddPlug("Toggle", new GenericEventHandler(this.Toggle));
        }

        #endregion

        /// <summary>
        ///   Opens the switch
        /// </summary>
        protected virtual void Open()
        {
            // Opening only changes state; nothing is triggered, so a held input is not replayed
            // when the switch closes again.
            this.IsClosed = false;
        }

        /// <summary>
        ///   Closes the switch
        /// </summary>
        protected virtual void Close()
        {
            this.IsClosed = true;
        }

        /// <summary>
        ///   Switches the state of the switch
        /// </summary>
        protected virtual void Toggle()
        {
            // Toggle reads and writes without a lock, so two concurrent toggles can cancel into
            // one.
            this.IsClosed = !this.IsClosed;
        }

        #region Configuration

        /// <summary>
        ///   Gets a Boolean flag indicating whether the switch is closed
        /// </summary>
        [LocalizedCategory(typeof(TextResources), "Category_Behaviour")]
        [LocalizedDescription(typeof(TextResources), "LD_SwitchBase_IsClosed")]
        public bool IsClosed
        {
            // Defaults to false, so a new switch starts open and blocks input until Close or
            // Toggle arrives.
            get;
            set;
        }

        #endregion
    }
}
