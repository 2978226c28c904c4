/*
 * Renames a feature or a connector inside an undoable transaction run by the injected adder, and
 * records an undo step only when the name really changed. Each ChangeName overload saves the old
 * name, tries to set the new one while swallowing any exception the setter throws, and then
 * compares the names to decide whether it succeeded. On success it registers an undoable action
 * built from the object, the old name and the mediator, then sends mediator messages so other
 * views refresh. The lambda's flag is returned to the transaction call and is also written to a
 * captured local, which the method returns.
 */
namespace DALLETRA.ViewModel.Services
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.Common;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;
    using DALLETRA.TransformFramework.Features.Utilities;
    using DALLETRA.TransformFramework.Server;
    using DALLETRA.ViewModel.Services.Contracts;
    using DALLETRA.ViewModel.UndoableActions;

    /// <summary>
    /// Changes the names of features and connectors within undoable transactions.
    /// </summary>
    [ExportService(ServiceType.Runtime, typeof(INameChanger))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class TransactionalNameChanger : INameChanger
    {
        /// <summary>
        /// Defines the object which adds undoable actions to the project's action store.
        /// </summary>
        private readonly IUndoableActionAdder m_adder;

        /// <summary>
        /// Defines the object via which communication may occur.
        /// </summary>
        private readonly IMediator m_mediator;

        /// <summary>
        /// Initializes a new instance of the TransactionalNameChanger,
        /// taking pre-defined arguments.
        /// </summary>
        /// <param name="adder">The object adding undoable actions.</param>
        /// <param name="mediator">The mediator via which communication may occur.</param>
        [ImportingConstructor]
        public TransactionalNameChanger(
            [Import("ProjectUndoableActionAdder")] IUndoableActionAdder adder,
            IMediator mediator)
        {
            // Ensure arguments are valid
            ArgumentValidator.CheckForNullReference(adder, "adder");
            // Each dependency passes the null check before any field is set; the adder is imported
            // under the contract name "ProjectUndoableActionAdder", not by its type alone.
            ArgumentValidator.CheckForNullReference(mediator, "mediator");

            // Cache the arguments
            m_adder = adder;
            // The mediator is used here for refresh messages and is also handed to every undoable
            // action this class creates.
            m_mediator = mediator;
        }

        #region INameChanger Members

        /// <summary>
        /// Changes a feature's name.
        /// </summary>
        /// <param name="feature">The feature.</param>
        /// <param name="newName">The new name.</param>
        public bool ChangeName(IFeature feature, string newName)
        {
            // Starts as true and is overwritten only when the lambda runs; because the lambda
            // assigns this captured local, its value after the transaction call is what the method
            // returns.
            bool result = true;

            // Must do this within undoable context
            m_adder.PerformOperationWithinUndoableTransaction(TextResources.UndoableAction_ChangeFeatureName, true, () =>
                                                                                    {
                                                                                        // Cache the old name
                                                                                        string oldName = feature.Name;

                                                                                        // Set the new name (if valid)
                                                                                        try
                                                                                        {
                                                                                            // A setter that rejects the name by throwing is
                                                                                            // ignored here, so the comparison below decides the
                                                                                            // outcome. For example, renaming "Pump" to a
                                                                                            // rejected name leaves feature.Name as "Pump",
                                                                                            // result becomes false, and no undo entry is added.
                                                                                            feature.Name = newName;
                                                                                        }
                                                                                        catch
                                                                                        {
                                                                                            // Do nothing
                                                                                        }

                                                                                        // Operation succeeded?
                                                                                        result = oldName != feature.Name;
                                                                                        // String inequality compares values, so setting the
                                                                                        // same name, or a setter that quietly ignores the
                                                                                        // value, counts as failure and sends no messages. A
                                                                                        // change of case only, such as "pump" to "Pump",
                                                                                        // counts as a change and is recorded.
                                                                                        if (result)
                                                                                        {
                                                                                            // Add undoable-action
                                                                                            m_adder.
                                                                                                TryAddUndoableAction
                                                                                                <ChangeFeatureNameUndoableAction>
                                                                                                (feature, oldName,
                                                                                                 m_mediator);

                                                                                            // Refresh the containing property grid
                                                                                            m_mediator.
                                                                                                NotifyColleagues<object>(
                                                                                                "RefreshPropertyGrid", null);

                                                                                            // Request feature-parameter identification
                                                                                            m_mediator.
                                                                                                NotifyColleagues<object>(
                                                                                                "IdentifyProjectParameters", null);
                                                                                        }

                                                                                        // The same flag goes back to the transaction call
                                                                                        // and stays in the captured result for the caller.
                                                                                        return result;
                                                                                    });

            // False means the name was rejected or left the same; true means an undo step was
            // offered to the adder and both refresh messages were sent, or that the lambda never
            // ran.
            return result;
        }

        /// <summary>
        /// Changes a connector's name.
        /// </summary>
        /// <param name="connector">The connector.</param>
        /// <param name="newName">The new name.</param>
        public bool ChangeName(IConnector connector, string newName)
        {
            // Follows the same pattern as the feature overload but works on the connector's
            // UserName, not on a Name property.
            bool result = true;

            // Must do this within undoable context
            m_adder.PerformOperationWithinUndoableTransaction(
                TextResources.UndoableAction_ChangeConnectorUserName, true, () =>
                                                                                    {
                                                                                        // Cache the old name
                                                                                        string oldName =
                                                                                            connector.UserName;

                                                                                        // Set the new name (if valid)
                                                                                        try
                                                                                        {
                                                                                            // Exceptions from the UserName setter are swallowed,
                                                                                            // so an invalid value simply leaves the old UserName
                                                                                            // in place and the comparison below returns false.
                                                                                            connector.UserName =
                                                                                                newName;
                                                                                        }
                                                                                        catch
                                                                                        {
                                                                                            // Do nothing
                                                                                        }

                                                                                        // Operation succeeded?
                                                                                        result = oldName !=
                                                                                                 connector.UserName;
                                                                                        // Only a real change of UserName records a
                                                                                        // ChangeConnectorUserNameUndoableAction that holds
                                                                                        // the previous value, so undo can restore it.
                                                                                        if (result)
                                                                                        {
                                                                                            // Add undoable-action
                                                                                            m_adder.
                                                                                                TryAddUndoableAction
                                                                                                <ChangeConnectorUserNameUndoableAction>
                                                                                                (connector, oldName,
                                                                                                 m_mediator);
                                                                                            // Unlike a feature rename, only the property grid is
                                                                                            // refreshed; no "IdentifyProjectParameters" message
                                                                                            // is sent after a connector rename.
                                                                                            m_mediator.
                                                                                                NotifyColleagues<object>(
                                                                                                "RefreshPropertyGrid", null);
                                                                                        }

                                                                                        // Returned to the transaction call in the same way
                                                                                        // as the feature path, and also kept in the captured
                                                                                        // result.
                                                                                        return result;
                                                                                    });

            // Carries the flag the lambda set, or the initial true if the lambda never ran.
            return result;
        }

        #endregion
    }
}
