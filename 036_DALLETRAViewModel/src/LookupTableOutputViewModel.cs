namespace DALLETRA.ViewModel
{
    using System;
    using System.Linq.Expressions;

    using DALLETRA.TypeConversion;

    /// <summary>
    /// The <see cref="LookupTableOutputViewModel"/> type.
    /// </summary>
    public sealed class LookupTableOutputViewModel : LookupTableParameterViewModel
    {
        #region Fields

        private bool m_hasDefaultValue;
        private string m_defaultValue;
        /// <summary>
        /// Starts true; only the host changes it, through SetCanAddParameter.
        /// </summary>
        private bool m_canAddParameter = true;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LookupTableOutputViewModel"/> class.
        /// </summary>
        /// <param name="host">
        /// The host.
        /// </param>
        /// <param name="name">
        /// The name.
        /// </param>
        /// <param name="type">
        /// The type.
        /// </param>
        public LookupTableOutputViewModel(LookupTableViewModel host, string name, Type type)
            : base(host, name, type)
        {
        }

        #endregion
        #region LookupTableParameterViewModel - Overrides

        protected override bool CanChangeName(string from, string to)
        {
            return Host.CanChangeOutputName(from, to);
        }

        protected override void InformHostOfNameChange(string oldName)
        {
            Host.OutputNameChanged(oldName, Name);
        }

        protected override void InformHostOfTypeChange()
        {
            // The default value is converted to the new type before the host hears of the change,
            // so the host already sees the converted value.
            this.UpdateDefaultValue();
            Host.OutputTypeChanged(this);
        }

        protected override Type SelectParameterType()
        {
            return Host.SelectOutputParameterType();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether can add.
        /// </summary>
        public override bool CanAddParameter
        {
            get { return m_canAddParameter; }
        }

        /// <summary>
        /// Sets a value indicating whether can add.
        /// </summary>
        public void SetCanAddParameter(bool value)
        {
            this.SetProperty(ref m_canAddParameter, value, () => CanAddParameter);
        }

        /// <summary>
        /// Gets a value indicating whether can remove.
        /// </summary>
        public override bool CanRemoveParameter
        {
            get
            {
                // The last remaining output can never be removed, so a lookup table always keeps
                // at least one output.
                return Host.OutputCount > 1;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the output has a default value.
        /// </summary>
        public bool HasDefaultValue
        {
            get
            {
                return m_hasDefaultValue;
            }

            set
            {
                this.SetProperty(ref m_hasDefaultValue, value, () => HasDefaultValue);
            }
        }

        /// <summary>
        /// Gets or sets the default value.
        /// </summary>
        public string DefaultValue
        {
            get
            {
                return m_defaultValue;
            }

            set
            {
                // Assigning the current value does nothing: no conversion, no notification and no
                // dirty flag.
                if (m_defaultValue != value)
                {
                    var convertedValue = ConverterFactory.Convert(value, this.Type, out var failed);
                    // When the conversion fails, the value is not stored. The change
                    // notification makes bindings read back the old value.
                    if (failed)
                    {
                        this.OnPropertyChanged(() => DefaultValue);

                        return;
                    }

                    // Stores the converted value's text rather than the typed input, or null when
                    // conversion yields null.
                    value = convertedValue == null ? null : convertedValue.ToString();

                    // The host is marked dirty only when the stored text actually changes. An
                    // input that converts to the current text leaves it untouched.
                    if (this.SetProperty(ref m_defaultValue, value, () => DefaultValue))
                    {
                        Host.IsDirty = true;   
                    }
                }
            }
        }

        #endregion

        #region Private methods
        private void UpdateDefaultValue()
        {
            // Goes through the DefaultValue setter, so the result is converted again against the
            // new Type and may mark the host dirty.
            this.DefaultValue = StringRepresentationViewModel.Convert(this.DefaultValue, this.OldType, this.Type);
        }
        #endregion

        /// <summary>
        /// Executes the add parameter command.
        /// </summary>
        /// <param name="param">
        /// The param.
        /// </param>
        protected override void ExecuteAddParameterCommand(object param)
        {
            Host.AddOutput(this);
        }

        /// <summary>
        /// Executes the remove parameter command.
        /// </summary>
        /// <param name="param">
        /// The param.
        /// </param>
        protected override void ExecuteRemoveParameterCommand(object param)
        {
            Host.RemoveOutput(this);
        }
    }
}
