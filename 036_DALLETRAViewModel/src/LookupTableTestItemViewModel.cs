/*
 * One row of a lookup-table test, with an optional input side (name, type, value text) and an
 * optional output side (name, value). SetInput/ClearInput and SetOutput/ClearOutput switch each
 * side on and off, and CloneInput/CloneOutput copy one side from another row. Every assignment to
 * InputValue is parsed against the current Type, so Type must be set before InputValue. ChangeType
 * converts the existing text before it switches the type.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using DALLETRA.Extensions;
using DALLETRA.MvvmCore;
using DALLETRA.TypeConversion;

namespace DALLETRA.ViewModel
{
    public sealed class LookupTableTestItemViewModel
        : ViewModelBase
    {
        internal LookupTableTestItemViewModel()
        {
            // Intentionally left blank.
        }

        public bool IsInput
        {
            get { return m_isInput; }
            private set { SetProperty(ref m_isInput, value, () => IsInput); }
        }

        /// <summary>
        /// Type is assigned before InputValue because the InputValue setter parses the text with
        /// Type. The starting value is the type's default value rendered as a string.
        /// </summary>
        public void SetInput(string name, Type type)
        {
            Included = true;
            InputName = name;
            Type = type;
            InputValue = m_type.GetDefaultValueAsString();
            IsInput = true;
        }

        /// <summary>
        /// Only name, value and flag are reset. Type and Included keep their values until the next
        /// SetInput or CloneInput.
        /// </summary>
        public void ClearInput()
        {
            InputName = null;
            InputValue = null;
            IsInput = false;
        }

        public bool Included
        {
            get { return m_included; }
            set { SetProperty(ref m_included, value, () => Included); }
        }

        public string InputName
        {
            get { return m_inputName; }
            internal set { SetProperty(ref m_inputName, value, () => InputName); }
        }

        public Type Type
        {
            get { return m_type; }
            // Unlike the other setters, this raises no property-changed notification.
            private set { m_type = value; }
        }

        /// <summary>
        /// The current text is converted from the old type to the new one first. Assigning
        /// InputValue afterwards then parses it against the new Type.
        /// </summary>
        internal void ChangeType(Type to)
        {
            string converted = StringRepresentationViewModel.Convert(InputValue, this.Type, to);
            this.Type = to;
            InputValue = converted;
        }

        public string InputValue
        {
            get { return m_inputValue; }
            set
            {
                // An unchanged string returns early with no conversion and no notification.
                if (m_inputValue != value)
                {
                    bool conversionFailed;
                    object inputAsObject = ConverterFactory.Convert(value, this.Type, out conversionFailed);

                    // On a failed conversion the stored value is kept but a change notification is
                    // still raised, so a bound view re-reads the property and shows the previous
                    // value again.
                    if (conversionFailed)
                    {
                        OnPropertyChanged(() => InputValue);
                    }
                    else
                    {
                        // On success the stored text is the converted object's ToString, so the
                        // input is normalised to that form. A null result is stored as null.
                        value = (inputAsObject == null) ? null : inputAsObject.ToString();
                        SetProperty(ref m_inputValue, value, () => InputValue);
                    }
                }
            }
        }

        public bool IsOutput
        {
            get { return m_isOutput; }
            private set { SetProperty(ref m_isOutput, value, () => IsOutput); }
        }

        public void SetOutput(string name)
        {
            OutputName = name;
            IsOutput = true;
        }

        public void ClearOutput()
        {
            OutputName = null;
            OutputValue = null;
            IsOutput = false;
        }

        public string OutputName
        {
            get { return m_outputName; }
            internal set { SetProperty(ref m_outputName, value, () => OutputName); }
        }

        public string OutputValue
        {
            get { return m_outputValue; }
            set { SetProperty(ref m_outputValue, value, () => OutputValue); }
        }

        /// <summary>
        /// Type is copied before InputValue so the copied text is parsed against the copied type.
        /// Included is copied only when the other row is an input.
        /// </summary>
        public void CloneInput(LookupTableTestItemViewModel other)
        {
            if (other.IsInput)
            {
                this.Included = other.Included;
                this.InputName = other.InputName;
                this.Type = other.Type;
                this.InputValue = other.InputValue;
                this.IsInput = true;
            }
            else
            {
                this.ClearInput();
            }
        }

        public void CloneOutput(LookupTableTestItemViewModel other)
        {
            if (other.IsOutput)
            {
                this.OutputName = other.OutputName;
                this.OutputValue = other.OutputValue;
                this.IsOutput = true;
            }
            else
            {
                this.ClearOutput();
            }
        }

        #region Model

        private bool m_isInput = false;
        private string m_inputName;
        private Type m_type;
        private string m_inputValue;
        private bool m_isOutput = false;
        private string m_outputName;
        private string m_outputValue;

        /// <summary>
        /// A new row counts as included until it is set otherwise.
        /// </summary>
        private bool m_included = true;
        #endregion
    }
}
