/*
 * Wraps an IProjectParameter for data binding. The getters read straight from the parameter, and
 * each setter goes through UpdateProperty. UpdateProperty skips equal values, asks the update
 * requester for permission, then writes the value inside an undoable transaction. After writing,
 * it re-raises notifications for all five wrapped properties and reads back the value the
 * parameter actually holds. Only if that value differs from the old one does it record a
 * ChangePropertyValueUndoableAction and broadcast a property grid refresh.
 */
using System;
using DALLETRA.MvvmCore;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Common;
using DALLETRA.Filters;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.UndoableActions;
using System.Linq.Expressions;
using DALLETRA.Resources;

namespace DALLETRA.ViewModel
{
    internal sealed class ProjectParameterViewModel : ViewModelBase, DALLETRA.MvvmCore.Contracts.IFocusService
    {
        IProjectParameter m_parameter;
        DALLETRA.MvvmCore.Contracts.IMediator m_mediator;
        IUndoableActionAdder m_adder;
        /// <summary>
        /// Called before every edit; returning false vetoes the change, so nothing is written or
        /// recorded.
        /// </summary>
        Func<bool> m_updateRequester;
        bool m_isSelected;

        public ProjectParameterViewModel(IProjectParameter parameter, DALLETRA.MvvmCore.Contracts.IMediator mediator, IUndoableActionAdder adder, Func<bool> updateRequester)
        {
            ArgumentValidator.CheckForNullReference(parameter, "parameter");
            ArgumentValidator.CheckForNullReference(mediator, "mediator");
            ArgumentValidator.CheckForNullReference(adder, "adder");
            ArgumentValidator.CheckForNullReference(updateRequester, "updateRequester");

            m_parameter = parameter;
            m_mediator = mediator;
            m_adder = adder;
            m_updateRequester = updateRequester;
        }

        public IProjectParameter Parameter
        {
            get
            {
                return m_parameter;
            }
        }

        public Type ParameterType
        {
            get
            {
                return m_parameter.ParameterType;
            }
        }

        /// <summary>
        /// Raises change notification for all five wrapped properties without comparing values, so
        /// bindings reread them from the parameter after any write.
        /// </summary>
        public void Refresh()
        {
            OnPropertyChanged(() => Name);
            OnPropertyChanged(() => Description);
            OnPropertyChanged(() => Value);
            OnPropertyChanged(() => Exposed);
            OnPropertyChanged(() => Constraints);
        }

        #region Bindable properties

        public string Name
        {
            get
            {
                return m_parameter.ParameterName;
            }
            set
            {
                // The current value is passed as oldValue, and the property expression supplies
                // the name stored in the undo action.
                UpdateProperty
                (
                    Name,
                    value,
                    () => m_parameter.ParameterName = value,
                    () => Name,
                    () => m_parameter.ParameterName
                );
            }
        }

        public string Description
        {
            get
            {
                return m_parameter.ParameterDescription;
            }
            set
            {
                UpdateProperty
                (
                    Description,
                    value,
                    () => m_parameter.ParameterDescription = value,
                    () => Description,
                    () => m_parameter.ParameterDescription
                );
            }
        }

        public object Value
        {
            get
            {
                return m_parameter.ParameterValue;
            }
            set
            {
                // Comparison uses Object.Equals, so boxed values compare by value: setting 5 over
                // a stored 5 returns early without a transaction.
                UpdateProperty
                (
                    Value,
                    value,
                    () => m_parameter.ParameterValue = value,
                    () => Value,
                    () => m_parameter.ParameterValue
                );
            }
        }

        public bool Exposed
        {
            get
            {
                return m_parameter.Exposed;
            }
            set
            {
                UpdateProperty
                (
                   Exposed,
                   value,
                   () => m_parameter.Exposed = value,
                   () => Exposed,
                   () => m_parameter.Exposed
                );
            }
        }

        public FilterAndType Constraints
        {
            get
            {
                return m_parameter.Constraints;
            }
            set
            {
                UpdateProperty
                (
                    Constraints,
                    value,
                    () => m_parameter.Constraints = value,
                    () => Constraints,
                    () => m_parameter.Constraints
                );
            }
        }

        void UpdateProperty<T>(T oldValue, T newValue, Action setAction, Func<T> getUpdatedValue, Expression<Func<T>> property)
        {
            // Order matters: the requester is consulted only when the value really differs.
            if (Object.Equals(oldValue, newValue) || !m_updateRequester())
            {
                return;
            }

            m_adder.PerformOperationWithinUndoableTransaction(TextResources.UndoableAction_ChangeProjectParameterProperty, true, () =>
            {
                setAction();
                Refresh();

                // The stored value is read back rather than trusted. If the parameter keeps the
                // old value, no undo action or grid refresh happens.
                T updatedValue = getUpdatedValue();
                bool valueChanged = false == Object.Equals(updatedValue, oldValue);

                if (valueChanged)
                {
                    string propertyName = GetPropertyName(property);
                    // The undo action receives the parameter as target, the old value, the value
                    // actually stored and the property's name.
                    m_adder.TryAddUndoableAction<ChangePropertyValueUndoableAction>
                    (
                        new object[] { m_parameter },
                        new object[] { oldValue },
                        updatedValue,
                        propertyName
                    );
                    RefreshPropertyGrid();
                }
                // Tells the transaction whether anything actually changed.
                return valueChanged;
            });
        }

        #endregion

        #region Other

        /// <summary>
        /// Selection is held only in this view model; it is not written to the parameter or
        /// recorded for undo.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return m_isSelected;
            }
            set
            {
                base.SetProperty(ref m_isSelected, value, () => IsSelected);
            }
        }

        void RefreshPropertyGrid()
        {
            m_mediator.NotifyColleagues<object>("RefreshPropertyGrid", WorkspaceOwners.Application);
        }

        #endregion

        #region IFocusService

        public event Action<DALLETRA.MvvmCore.Contracts.IFocusService, string> FocusRequested;
        public void Focus()
        {
            // Copies the event to a local first, so a handler unsubscribing between the check and
            // the call cannot cause a null invoke.
            Action<DALLETRA.MvvmCore.Contracts.IFocusService, string> f = FocusRequested;
            if (f != null)
            {
                f.Invoke(this, null);
            }
        }
        #endregion
    }
}
