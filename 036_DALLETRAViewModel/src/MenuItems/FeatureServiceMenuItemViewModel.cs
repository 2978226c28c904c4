/*
 * Base class for menu items that act on the current feature service. It wraps the command arbiter
 * in an ActiveFeatureServiceArbiterDecorator, whose Message supplies that service. Helper methods
 * read the selected feature or features from the service and give null when there is none.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using System;
    using MvvmCore;
    using Services.Contracts;
    using TransformFramework.Server;
    using MvvmCore.Contracts;
    using Cinch;
    using OperationExecutionArbiters;

    internal abstract class FeatureServiceMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        protected FeatureServiceMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache) : base(mediator, cache) 
        {            
        }

        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            // An override of GetFeatureServiceArbiter might return null, so the check here makes
            // the failure show up at once, with a clear message.
            ActiveFeatureServiceArbiterDecorator featureServiceArbiter = GetFeatureServiceArbiter(baseArbiter);
            if (featureServiceArbiter == null)
            {
                throw new InvalidOperationException("The ActiveFeatureServiceArbiterDecorator cannot be null");
            }

            return featureServiceArbiter;
        }

        /// <summary>
        /// Overrides must return a non-null decorator, or GetArbiter throws.
        /// </summary>
        protected virtual ActiveFeatureServiceArbiterDecorator GetFeatureServiceArbiter(OperationExecutionArbiter baseArbiter)
        {
            return new ActiveFeatureServiceArbiterDecorator(baseArbiter, Mediator, Cache);
        }

        protected IFeatureService Service
        {
            get
            {
                // This needs CanExecuteCommandArbiter to be an
                // ActiveFeatureServiceArbiterDecorator, and its Message may be null.
                return (CanExecuteCommandArbiter as ActiveFeatureServiceArbiterDecorator).Message;
            }
        }

        protected IFeature GetSoleSelectedFeature()
        {
            IFeatureService service = Service;
            // A null service gives null, so callers must check the result.
            return (service != null) ? service.SelectedFeature : null;    
        }

        protected IFeature[] GetSelectedFeatures()
        {
            IFeatureService service = Service;
            return (service != null) ? service.SelectedFeatures : null;    
        }
    }
}
