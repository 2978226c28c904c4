/*
 * Decorators that wrap an OperationExecutionArbiter and narrow when an operation may run. Each one
 * overrides CanExecuteInternal to AND the base result with its own check. The state tested comes
 * from base-class members: Message, or SoleSelectedFeature. Each decorator's constructor passes
 * the arbiter, mediator and most-recent-message cache unchanged to its base. Several subclasses
 * only override MessageKey, giving the base class a fixed string for this decorator.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Cinch;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Events;
using DALLETRA.Extensions;
using DALLETRA.LicenceFacilitator;
using DALLETRA.Lookup;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ResourceProvision;
using DALLETRA.Resources;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Units;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    //These Decorators acts as Filters for the OperationExecutionArbiter. Each decorator tests for a certain condition
    //(such as having a non-null variable) and some of these Decorators can then return false if conditions are not met,
    //thus preventing any further downstream operation execution.
    namespace OperationExecutionArbiters
    {
         /// <summary>
         /// Allows execution only when the presence of a filter on the selected limitable is the
         /// opposite of CanExecuteWhenFilterIsNull.
         /// </summary>
         internal class LimitableFilterArbiterDecorator : ActiveLimitableServiceArbiterDecorator
         {
             public LimitableFilterArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache) : base(arbiter, mediator, cache)
             {
             }

             /// <summary>
             /// Defaults to false, so an unset decorator requires the selected limitable to have a
             /// filter.
             /// </summary>
             public bool CanExecuteWhenFilterIsNull
             {
                 get;
                 set;
             }

             protected override bool CanExecuteInternal(object param)
             {
                 var limitableService = Message;
                 // A missing service or missing selected limitable fails the check before the base
                 // check is consulted.
                 if (limitableService == null) return false;

                 var limitable = limitableService.GetSelectedLimitable();
                 if (limitable == null) return false;

                 // The filter test reduces to HasFilter != CanExecuteWhenFilterIsNull. For
                 // example, with the flag true and no filter the result is true, and with the flag
                 // true and a filter present it is false.
                 return base.CanExecuteInternal(param) &&
                        ((!limitable.HasFilter && CanExecuteWhenFilterIsNull) || (limitable.HasFilter && !CanExecuteWhenFilterIsNull));
             }
         }

        internal sealed class SoleSelectedProjectArbiterDecorator : SoleSelectedFeatureGroupArbiterDecorator
        {
            public SoleSelectedProjectArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache) : base(arbiter, mediator, cache)
            {
            }

            public IProject SoleSelectedProject
            {
                get
                {
                    // The as-cast yields null when the sole selected feature is not an IProject,
                    // which makes CanExecuteInternal return false.
                    return SoleSelectedFeature as IProject;
                }
            }

            protected override bool CanExecuteInternal(object param)
            {
                return base.CanExecuteInternal(param) && SoleSelectedProject != null;
            }
        }

        internal class SoleSelectedPasswordCoordinatorArbiterDecorator : SoleSelectedFeatureArbiterDecorator
        {
            public SoleSelectedPasswordCoordinatorArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache) : base(arbiter, mediator, cache)
            {
            }

            public IPasswordCoordinator SoleSelectedPasswordCoordinator
            {
                get
                {
                    // Null when the sole selected feature does not implement IPasswordCoordinator.
                    return SoleSelectedFeature as IPasswordCoordinator;
                }
            }

            protected override bool CanExecuteInternal(object param)
            {
                return base.CanExecuteInternal(param) && SoleSelectedPasswordCoordinator != null;
            }
        }

        internal class ActiveFeatureGroupContentArbiterDecorator : NullReferenceArbiterDecorator<FeatureGroupContentViewModel>
        {
            public ActiveFeatureGroupContentArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache) : base(arbiter, mediator, cache)
            {
            }

            /// <summary>
            /// Supplies the base class with the fixed key string for this decorator.
            /// </summary>
            protected override string MessageKey
            {
                get
                {
                    return "SetActiveFeatureGroupContentViewModel";
                }
            }
        }

        internal sealed class ActiveConnectorConnectionServiceArbiterDecorator : NullReferenceArbiterDecorator<IConnectorConnectionService>
        {
            public ActiveConnectorConnectionServiceArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache) : base(arbiter, mediator, cache)
            {
            }

            protected override string MessageKey
            {
                get
                {
                    return "SetActiveConnectorConnectionService";
                }
            }

            /// <summary>
            /// Because &amp;&amp; short-circuits, the service's selections are only read after the
            /// base check passes.
            /// </summary>
            protected override bool CanExecuteInternal(object param)
            {
                var service = Message;
                // Passes when at least one connector is selected, or when SelectedConnections is
                // non-null with at least one entry. For example, zero connectors and a null
                // connections array fail.
                return base.CanExecuteInternal(param) && (service.SelectedConnectors.Length > 0 || (service.SelectedConnections != null && service.SelectedConnections.Length > 0));
            }
        }

        internal sealed class ActiveAutoLayoutArbiterDecorator : NullReferenceArbiterDecorator<IAutoLayout>
        {
            public ActiveAutoLayoutArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache) : base(arbiter, mediator, cache)
            {
            }

            /// <summary>
            /// Fixed key string the base class receives for the auto-layout decorator.
            /// </summary>
            protected override string MessageKey
            {
                get { return "SetActiveAutoLayout"; }
            }
        }
    }
}
