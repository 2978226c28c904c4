using System;
using System.Windows.Input;

using MEFedMVVM.ViewModelLocator;

using DALLETRA.Configuration;
using DALLETRA.TypeEditor.Wpf;

using Cinch;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// Represents a VM for property grid observation of IConfigurableMetadata instances.
    /// </summary>
    internal sealed class ConfigurableMetadataViewModel : MvvmCore.ViewModelBase
    {
        private string m_statusImageName;
        #region Constructor(s)

        /// <summary>
        /// Initializes a new instance of the ConfigurableMetadataViewModel class.
        /// </summary>
        /// <param name="metadata">The configurable metadata instance to obtain property values from.</param>
        /// <param name="typeEditorSource">The source of type editors.</param>
        public ConfigurableMetadataViewModel(IConfigurableMetadata metadata, ITypeEditorSource typeEditorSource)
        {
            TypeEditorSource = typeEditorSource;
            // Metadata must be non-null. The Validate call below already reads Metadata.Value, and
            // every property dereferences it.
            Metadata = metadata;
            ValidateCommand = new SimpleCommand<object, EventToCommandArgs>(ExecuteValidateCommand);
            HelpUriCommand = new MvvmCore.RelayCommand(ExecuteHelpUriCommand);
            // Validates the initial value so StatusImageName is set before any binding reads it.
            // Without a validator it stays null.
            Validate();
        }
        #endregion

        #region Public properties

        #region Metadata instance property
        /// <summary>
        /// Gets the metadata instance.
        /// </summary>
        internal IConfigurableMetadata Metadata { get; private set; }
        #endregion

        #region TypeEditorSource property
        /// <summary>
        /// Gets the source of type editors.
        /// </summary>
        public ITypeEditorSource TypeEditorSource { get; private set; }
        #endregion

        #region Name property
        /// <summary>
        /// Gets the name of the configurable item.
        /// </summary>
        public string Name
        {
            get { return Metadata.Name; }
        }
        #endregion

        #region Description property
        /// <summary>
        /// Gets the description of the configurable item, or a generic "none provided" text if no description is
        /// available.
        /// </summary>
        public string Description
        {
            get
            {
                string baseDescription = Metadata.Description;
                if (!string.IsNullOrEmpty(baseDescription))
                {
                    return baseDescription;
                }

                // Null and empty descriptions both fall back to the resource text.
                return DALLETRA.Resources.TextResources.Description_NoneProvided;
            }
        }
        #endregion

        #region Type property
        /// <summary>
        /// Gets the type of the configurable item.
        /// </summary>
        public Type Type
        {
            get { return Metadata.Type; }
        }
        #endregion

        #region Value property
        /// <summary>
        /// Gets or sets the value of the configurable item.
        /// </summary>
        public object Value
        {
            get
            {
                return Metadata.Value;
            }

            // NB: We don't attempt validating on set again here because the value is almost always updated from another
            // source anyway, and especially since we've added the ValidateCommand to let the editor template call this
            // class to show validation feedback on the property value...
            set
            {
                Metadata.Value = value;
            }
        }
        #endregion

        #region ValidateCommand command (not from interface)
        /// <summary>
        /// Gets the command which validates the value of the editor.
        /// </summary>
        public ICommand ValidateCommand { get; private set; }

        /// <summary>
        /// Executes the Validate command.
        /// </summary>
        /// <param name="args">The command arguments, which should specify a value object to
        /// validates as CommandParameter.</param>
        private void ExecuteValidateCommand(EventToCommandArgs args)
        {
            // Validates the CommandParameter rather than Value, so the editor can check a value
            // before it is written back.
            object newValue = args.CommandParameter;
            Validate(newValue);
        }
        #endregion
        #endregion

        #region Private methods
        /// <summary>
        /// Validates with the existing property value Value.
        /// </summary>
        private void Validate()
        {
            Validate(Value);
        }

        /// <summary>
        /// Validates the specified object with the metadata's validator, updating the status image name.
        /// </summary>
        /// <param name="value">The object to validate.</param>
        private void Validate(object value)
        {
            IValidator validator = Metadata.Validator;
            // With no validator, StatusImageName is left unchanged.
            if (validator != null)
            {
                bool isValid = validator.IsValid(value);
                // There are only two states; these names are the values bindings receive.
                StatusImageName = isValid ? "Tick_Small" : "Warning";
            }
        }

        /// <summary>
        /// Set only by Validate. SetProperty raises the change notification.
        /// </summary>
        public string StatusImageName
        {
            get
            {
                return m_statusImageName;
            }

            private set
            {
                SetProperty(ref m_statusImageName, value, () => StatusImageName);
            }
        }
        #endregion

        #region ShowHelpUri property
        /// <summary>
        /// Gets a value indicating whether to show an executable hyperlink for the HelpUri property of the metadata;
        /// this is true if a non-null URI is specified, otherwise this property value is false.
        /// </summary>
        public bool ShowHelpUri
        {
            // Computed on every read and not change-notified.
            get { return Metadata.HelpUri != null; }
        }
        #endregion

        #region HelpUriCommand command
        /// <summary>
        /// Gets the command which executes the HelpUri hyperlink.
        /// </summary>
        public ICommand HelpUriCommand { get; private set; }

        /// <summary>
        /// The parameter is ignored. HelpUri is read at execution time.
        /// </summary>
        private void ExecuteHelpUriCommand(object param)
        {
            Uri helpUri = Metadata.HelpUri;
            if (helpUri != null)
            {
                // AbsoluteUri throws InvalidOperationException for a relative Uri. Process.Start
                // hands the address to the shell's default handler.
                System.Diagnostics.Process.Start(helpUri.AbsoluteUri);
            }
        }
        #endregion
    }
}
