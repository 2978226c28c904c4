/*
 * Declares what a feature must offer: a named, enabled, connectable node with a token and a parent
 * group that publishes and subscribes to keyed feature events. It also declares an active variant
 * that is prepared for execution and flagged as running, and a holder for a callback relayer.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using DALLETRA.Events;
using DALLETRA.Filters;

namespace DALLETRA.TransformFramework.Server
{
    [TypeConverter(typeof(TypeConverter))]
    public interface IFeature : IConnectable, IPrioritisedKeyedEventPublisher<FeatureEvent, EventPriority>, IKeyedEventPublisher<FeatureEvent>, IKeyedEventSubscriber<FeatureEvent>, IHierarchicalComponent, IHierarchicalComponentFinder
    {
        string Name { get; set; }

        bool Enabled { get; set; }
        /// <summary>
        /// Busy is read-only here, unlike Enabled, so only the implementing feature decides it.
        /// </summary>
        bool Busy { get; }
        
        IFeatureGroup Parent { get; set; }

        Guid Token { get; }
        
        bool Hosts(IConnector connector);
        
        bool CanRevertName(IConnector connector);
        void RevertName(IConnector connector);
    }

    public interface IActiveFeature : IFeature 
    {
		void PrepareForExecution();
		bool IsRunning { get; set; }
    }

	public interface ICallbackFacilitator
	{
		ICallbackRelayer CallbackRelayer { get; set; }
	}
}
