using System;
using System.Windows.Input;

using DALLETRA.MvvmCore;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// Represents a view model for a lookup table input.
    /// </summary>
    public sealed class LookupTableInputViewModel : LookupTableParameterViewModel
    {
        #region Private fields
        private bool m_isSelected;
        #endregion

        #region Constructor(s)
        /// <summary>
        /// Initializes a new instance of the LookupTableInputViewModel class.
        /// </summary>
        /// <param name="host">The view model which hosts this view model.</param>
        /// <param name="name">The parameter name.</param>
        /// <param name="type">The parameter type.</param>
        public LookupTableInputViewModel(LookupTableViewModel host, string name, Type type)
            : base(host, name, type)
        {
            GotFocusCommand = new RelayCommand(ExecuteGotFocusCommand);
        }
        #endregion

        #region Public properties
        #region CanAddParameter property
        /// <summary>
        /// Gets a value indicating whether this instance can add another parameter.
        /// </summary>
        public override bool CanAddParameter
        {
            get
            {
                // Inputs can always be added. Only removal is restricted.
                return true;
            }
        }
        #endregion

        #region CanRemoveParameter property
        /// <summary>
        /// Gets a value indicating whether this instance can remove itself.
        /// </summary>
        public override bool CanRemoveParameter
        {
            get
            {
                // Whether an input can be removed is decided by the host alone.
                return Host.CanRemoveInput();
            }
        }
        #endregion

        #region IsSelected property
        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelected
        {
            get
            {
                return m_isSelected;
            }

            set
            {
                SetProperty(ref m_isSelected, value, () => IsSelected);
            }
        }
        #endregion
        #endregion

        #region GotFocusCommand command (not from ILookupTableInputViewModel)
        /// <summary>
        /// Gets the command executed with the GotFocus event of this instance.
        /// </summary>
        public ICommand GotFocusCommand { get; private set; }

        /// <summary>
        /// Executes the GotFocusCommand with the specified parameter.
        /// </summary>
        /// <param name="param">The command parameter.</param>
        private void ExecuteGotFocusCommand(object param)
        {
            // Focus only ever sets selection; this command never clears it.
            IsSelected = true;
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Determines whether this instance can change name from the specified from to the specified to.
        /// </summary>
        /// <param name="from">The original name.</param>
        /// <param name="to">The name which was typed by the user.</param>
        /// <returns>
        /// true if the instance can change name; otherwise, false.
        /// </returns>
        protected override bool CanChangeName(string from, string to)
        {
            // The host decides, given both the current and the typed name.
            return Host.CanChangeInputName(from, to);
        }

        /// <summary>
        /// Informs the host of a name change, specifying the specified old name.
        /// </summary>
        /// <param name="oldName">The name before the name was changed.</param>
        protected override void InformHostOfNameChange(string oldName)
        {
            // Name is read as the new name. The old name is passed alongside it so the host can
            // match the earlier entry.
            Host.InputNameChanged(oldName, Name);
        }

        /// <summary>
        /// Informs the host of a type change.
        /// </summary>
        protected override void InformHostOfTypeChange()
        {
            // Passes the whole instance, so the host reads the new Type from it.
            Host.InputTypeChanged(this);
        }

        /// <summary>
        /// Selects the type of the input parameter.
        /// </summary>
        /// <returns>
        /// The selected type.
        /// </returns>
        protected override Type SelectParameterType()
        {
            // The host chooses the type; this instance only stores the result.
            return Host.SelectInputParameterType();
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Adds another parameter.
        /// </summary>
        /// <param name="param">The command parameter.</param>
        protected override void ExecuteAddParameterCommand(object param)
        {
            // Passes this instance, which identifies the input the add was requested from.
            Host.AddInput(this);
        }

        /// <summary>
        /// Removes this instance / parameter.
        /// </summary>
        /// <param name="param">The command parameter.</param>
        protected override void ExecuteRemoveParameterCommand(object param)
        {
            // The host performs the removal; this instance does not remove itself.
            Host.RemoveInput(this);
        }
        #endregion
    }
}
