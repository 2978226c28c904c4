/*
 * Represents one row of a type collection editor, holding a Type, its full name for display, and a
 * row number. Its change, add and remove commands delegate to the host editor. The host decides
 * whether adding and removing are allowed and performs them, receiving this row as the argument.
 */
using System;
using System.Linq.Expressions;
using DALLETRA.MvvmCore;
using System.Windows.Input;

namespace DALLETRA.ViewModel
{
    public sealed class TypeViewModel : ViewModelBase
    {
        private TypeCollectionEditorViewModel m_host;
        private Type m_type;
        private string m_typeName;
        private int m_rowNumber;

        internal TypeViewModel(TypeCollectionEditorViewModel host, Type type)
        {
            m_host = host;
            Type = type;
            ChangeTypeCommand = new RelayCommand(ExecuteChangeTypeCommand);
            AddTypeCommand = new RelayCommand(ExecuteAddTypeCommand, CanExecuteAddTypeCommand);
            RemoveTypeCommand = new RelayCommand(ExecuteRemoveTypeCommand, CanExecuteRemoveTypeCommand);
        }

        public Type Type
        {
            get
            {
                return m_type;
            }
            // The type is stored directly, and TypeName is updated through SetProperty in the same
            // step, so the two always match.
            private set
            {
                m_type = value;
                TypeName = value.FullName;
            }
        }

        public string TypeName
        {
            get
            {
                return m_typeName;
            }
            private set
            {
                SetProperty(ref m_typeName, value, () => TypeName);
            }
        }

        /// <summary>
        /// Only assembly-internal code can set the row number; the value is passed through
        /// SetProperty.
        /// </summary>
        public int RowNumber
        {
            get
            {
                return m_rowNumber;
            }
            internal set
            {
                SetProperty(ref m_rowNumber, value, () => RowNumber);
            }
        }

        public ICommand ChangeTypeCommand { get; private set; }
        /// <summary>
        /// A null from the host's type selection leaves the current type unchanged.
        /// </summary>
        private void ExecuteChangeTypeCommand(object param)
        {
            Type type = m_host.SelectParameterType();
            if (type != null)
            {
                Type = type;
            }
        }

        public ICommand AddTypeCommand { get; private set; }
        private bool CanExecuteAddTypeCommand(object param)
        {
            return m_host.CanAddType;
        }
        /// <summary>
        /// Passes this row so the host can decide where the added type goes.
        /// </summary>
        private void ExecuteAddTypeCommand(object param)
        {
            m_host.AddType(this);
        }

        public ICommand RemoveTypeCommand { get; private set; }
        private bool CanExecuteRemoveTypeCommand(object param)
        {
            return m_host.CanRemoveType;
        }
        private void ExecuteRemoveTypeCommand(object param)
        {
            m_host.RemoveType(this);
        }
    }
}
