using System;
using System.Collections.Generic;
using System.ComponentModel;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Filters;
using DALLETRA.Resources;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeConversion;

namespace DALLETRA.TransformFramework.Features
{
    /// <summary>
    /// Defines the base requirements for a component that has a input and an output.
    /// </summary>
    [Serializable]
    public abstract class InputOutputGroupBase : ConfigurableFeatureGroup, IInputOutputGroup
    {        		        
		#region Protected Constructors

        /// <summary>
        /// Subclasses supply the connectors through CreateInput and CreateOutput, which Instantiate
        /// calls.
        /// </summary>
        protected InputOutputGroupBase() { }
        protected InputOutputGroupBase(String name) : base(name) { }

		#endregion

        #region Overridden Initialisation Implementation
		
        protected override void Instantiate()
        {
            base.Instantiate();

            // Create the input and output.
            ISocket input = CreateInput("In");

			// A null connector is rejected at once, so Input and Output are never null after
			// Instantiate.
			if (input == null)
				throw new ApplicationException(String.Format("The {0} input socket was not returned.", GetType().Name));

            IPlug output = CreateOutput("Out");

			if (output == null)
				throw new ApplicationException(String.Format("The {0} output plug was not returned.", GetType().Name));

            // Both connectors are assigned only after both were created, so a failure leaves
            // neither set.
            Input = input;
            Output = output;

            // Trigger events in response to data events on the proxies.            
            SubscribeEntryAndExitPointProxies();
        }

        /// <summary>
        /// Creates the input to be used by the feature group.
        /// </summary>
        /// <returns>The input.</returns>
        protected abstract ISocket CreateInput(string name);

		/// <summary>
		/// Creates the output to be used by the feature group.
		/// </summary>
		/// <returns>The output.</returns>
        protected abstract IPlug CreateOutput(string name);

        private void SubscribeEntryAndExitPointProxies()
        {
            // The group listens for data on its own input and output to raise its own events.
            Input.Subscribe(ConnectorEvent.DataReceived, this);
			Output.Subscribe(ConnectorEvent.DataReceived, this);
        }
        #endregion
        
        #region Overridden Serialization Implementation
        
        protected override void OnInstanceDeserialization(System.Runtime.Serialization.StreamingContext context)
        {
            // Subscriptions are not serialized, so they are restored after the base has rebuilt
            // its state.
            base.OnInstanceDeserialization(context);

            // Resubscribe all the input and output plugs.
            SubscribeEntryAndExitPointProxies();
        }
		
        #endregion

        #region Component Support

        protected override void GetHierarchicalComponents(List<IHierarchicalComponent> components, bool includeEmbeddedElements, bool includeContainedElements)
        {
            base.GetHierarchicalComponents(components, includeEmbeddedElements, includeContainedElements);
            
			// Input and Output are reported as contained elements, after whatever the base adds.
			if (includeContainedElements)
			{
				components.Add(Input);
				components.Add(Output);
			}
        }
        #endregion
    }
}
