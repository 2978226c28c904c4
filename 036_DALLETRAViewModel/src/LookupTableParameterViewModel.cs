/*
 * Base for one parameter row of a lookup table editor, holding a name and a type and reporting
 * changes back to the host table. Name edits are passed through ExtractAlphanumericCharacters,
 * then checked by the derived class before being stored and announced. Type changes come only from
 * the change-type command, which asks the derived class to pick a type; while the host is told,
 * OldType holds the previous type. Add and remove commands defer their availability and action to
 * the derived class.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using DALLETRA.Extensions;
using DALLETRA.MvvmCore;

namespace DALLETRA.ViewModel
{
	public abstract class LookupTableParameterViewModel : ViewModelBase
	{
		protected abstract bool CanChangeName(string from, string to);
		protected abstract void InformHostOfNameChange(string oldName);
		protected abstract void InformHostOfTypeChange();
		protected abstract Type SelectParameterType();

		public abstract bool CanAddParameter { get; }
		protected abstract void ExecuteAddParameterCommand(object param);

		public abstract bool CanRemoveParameter { get; }
		protected abstract void ExecuteRemoveParameterCommand(object param);

		protected LookupTableParameterViewModel(LookupTableViewModel host, string name, Type type)
		{
			Host = host;
			m_name = name;
			m_type = type;

			// TypeName is filled from the starting type so it is available before any change; the
			// type passed in must not be null.
			UpdateTypeName(type);

			ChangeTypeCommand = new RelayCommand(ExecuteChangeTypeCommand);
			AddParameterCommand = new RelayCommand(ExecuteAddParameterCommand, CanExecuteAddParameterCommand);
			RemoveParameterCommand = new RelayCommand(ExecuteRemoveParameterCommand, CanExecuteRemoveParameterCommand);
		}

		protected LookupTableViewModel Host { get; private set; }
		
		public string Name
		{
			get
			{
				return m_name;
			}
			set
			{
				string oldName = m_name;
				// Null is turned into an empty string before the characters are filtered.
				value = (value ?? string.Empty).ExtractAlphanumericCharacters();

				// Empty or whitespace results are rejected, the derived class can veto, and the
				// host is informed only when SetProperty reports a real change, so setting the
				// same name again sends nothing.
				if (!string.IsNullOrWhiteSpace(value) &&
					CanChangeName(oldName, value) &&
					SetProperty(ref m_name, value, () => Name))
				{
					InformHostOfNameChange(oldName);
				}
			}
		}
		
		public Type Type
		{
			get
			{
				return m_type;
			}
			private set
			{
				if (value != null)
				{
					OldType = m_type;
					// OldType should only be set when the calling context is receiving the type changed 
					// callback and needs to act on it as there was a change.
					// In all other cases the OldType must be null.
					m_type = value;
					UpdateTypeName(value);
					InformHostOfTypeChange();
					OldType = null;
				}
			}
		}
		
		internal Type OldType { get; private set; }

		private void UpdateTypeName(Type type)
		{
			TypeName = type.FullName;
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
		
		public ICommand ChangeTypeCommand { get; private set; }

		private void ExecuteChangeTypeCommand(object param)
		{
			// A chosen type goes through the private Type setter, which updates TypeName and
			// informs the host.
			Type t = SelectParameterType();
            
			if (t != null)
			{
				Type = t;
			} // else, do nothing since user exited dialog without making a new choice

		}

		public ICommand AddParameterCommand { get; private set; }

		/// <summary>
		/// Both availability checks read the abstract flags on every query, so the derived class's
		/// current value is always used.
		/// </summary>
		private bool CanExecuteAddParameterCommand(object param)
		{
			return CanAddParameter;
		}

		public ICommand RemoveParameterCommand { get; private set; }

		private bool CanExecuteRemoveParameterCommand(object param)
		{
			return CanRemoveParameter;
		}

		private string m_name;
		private Type m_type;
		private string m_typeName;
	}
}
