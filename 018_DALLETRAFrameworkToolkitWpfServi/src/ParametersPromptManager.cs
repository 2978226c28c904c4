/*
 * Shows a window where the user edits a set of project parameters, and reports whether they
 * confirmed. When the window opens, the manager wraps each parameter in a proxy typed to that
 * parameter's type and binds itself as the data context. Each proxy converts input to that type
 * and checks it against the parameter's filter. Whenever a proxy's validity changes, it calls back
 * so the manager can recompute whether Proceed is allowed. Proceed writes every proxy value back
 * to its parameter before closing, while Cancel closes without writing. Either way, the callback
 * given to Show receives the outcome.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Cinch;
using DALLETRA.Common;
using DALLETRA.Filters;
using DALLETRA.FrameworkToolkit.Wpf.Services.Contracts;
using DALLETRA.MvvmCore;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeConversion;

namespace DALLETRA.FrameworkToolkit.Wpf.Services
{
	public sealed class ParametersPromptManager : IParametersPromptManager
	{
		#region Private Fields

		// Proxy window manager.
		private WindowManagerProxy<ParametersPromptWindow> m_proxy;

		// Result.
		private bool m_result;

		// Can proceed flag.
		private bool m_canProceed;

		#endregion

		#region Constructors

		public ParametersPromptManager()
		{
			ProceedCommand = new DALLETRA.MvvmCore.RelayCommand(ExecuteProceedCommand, CanExecuteProceedCommand);
			CancelCommand = new DALLETRA.MvvmCore.RelayCommand(ExecuteCancelCommand);
			// The base manager runs both hooks on the window's own STA thread, so Title and
			// Parameters are read there when the window opens, not when Show is called.
			m_proxy = new WindowManagerProxy<ParametersPromptWindow>(OnWindowOpening, OnWindowClosed);
		}

		#endregion

		#region IParametersPrompt Members

		public string Title { get; set; }
		public IProjectParameter[] Parameters { get; set; }

		/// <summary>
		/// Returns false and does nothing if a window is already open. resultAction becomes the
		/// state handed to OnWindowClosed, which invokes it without a null check.
		/// </summary>
		public bool Show(Action<bool> resultAction)
		{
			return m_proxy.Open(resultAction);
		}

		#endregion

		#region Private Members

		private void OnWindowOpening(ParametersPromptWindow window, object state)
		{
			window.Title = Title;
			// Resets the result so a Proceed from an earlier opening does not carry over.
			m_result = false;
			ParameterProxies = CreateProxies();
			// Proxy constructors already fire the validity callback, but at that point
			// ParameterProxies is still null or the previous array, so the state is recomputed
			// here from the new proxies.
			UpdateCanProceedState();
			window.DataContext = this;
		}

		#region Parameters

		/// <summary>
		/// Gets the typed <see cref="ParameterProxy{T}"/> objects.
		/// <para/>Each instance is a <see cref="ParameterProxy{T}"/> constructed with each
		/// <see cref="IProjectParameter.ParameterType"/>.
		/// </summary>
		public object[] ParameterProxies { get; private set; }

		private ParameterProxy[] CreateProxies()
		{
			// With no parameters the array is empty, and All over an empty sequence is true, so
			// Proceed starts enabled.
			if (Parameters == null)
				return new ParameterProxy[0];

			return Parameters.Select(pp => ParameterProxy.Create(pp, UpdateCanProceedState)).ToArray();
		}

		private void UpdateCanProceedState()
		{
			// Guards against proxies built during the first opening calling back before any array
			// has been assigned.
			if (ParameterProxies != null)
				m_canProceed = ParameterProxies.Cast<ParameterProxy>().All(p => p.SatisfiesConstraints);
		}

		#endregion

		private void OnWindowClosed(ParametersPromptWindow window, object state)
		{
			// The DataContext is cleared before the callback runs, and state is the action
			// originally passed to Show.
			window.DataContext = null;
			Action<bool> resultAction = (Action<bool>)state;
			resultAction(m_result);
		}

		public void Close()
		{
			m_proxy.Close();
		}

		public bool IsOpen
		{
			get { return m_proxy.IsOpen; }
		}

		public event EventHandler IsOpenChanged
		{
			add { m_proxy.IsOpenChanged += value; }
			remove { m_proxy.IsOpenChanged -= value; }
		}

		#region Proceed Command

		/// <summary>
		/// Gets the command called when the proceed button is pressed.
		/// <para/>Executes the proceed logic.
		/// </summary>
		public ICommand ProceedCommand { get; private set; }

		private bool CanExecuteProceedCommand(object param)
		{
			return m_canProceed;
		}

		private void ExecuteProceedCommand(object param)
		{
			// Do the proceed logic.
			m_result = true;
			foreach (ParameterProxy parameter in ParameterProxies)
				parameter.Commit();

			// Eject.
			Close();
		}

		#endregion

		#region Cancel Command

		/// <summary>
		/// Gets the command called when the cancel button is pressed.
		/// <para/>Executes the cancel logic.
		/// </summary>
		public ICommand CancelCommand { get; private set; }

		private void ExecuteCancelCommand(object param)
		{
			// Parameters are left untouched, so edits made in the window are discarded.
			m_result = false;
			Close();
		}

		#endregion

		#endregion

		#region Nested Type: ParameterProxy

		/// <summary>
		/// The non-generic base lets the manager hold and commit proxies whose value types differ.
		/// </summary>
		private abstract class ParameterProxy
		{
			public abstract bool SatisfiesConstraints { get; }
			public abstract void Commit();

			protected ParameterProxy()
			{
			}

			public static ParameterProxy Create(IProjectParameter parameter, Action validityChangedAction)
			{
				// For example, a parameter whose ParameterType is int yields a
				// ParameterProxy<int>, built through its two-argument constructor.
				Type proxyType = typeof(ParameterProxy<>).MakeGenericType(parameter.ParameterType);
				return (ParameterProxy)Activator.CreateInstance(proxyType, parameter, validityChangedAction);
			}
		}

		private sealed class ParameterProxy<T> : ParameterProxy, INotifyPropertyChanged
		{
			public ParameterProxy(IProjectParameter parameter, Action validityChangedAction)
			{
				ValidateCommand = new DALLETRA.MvvmCore.RelayCommand(ExecuteValidateCommand);

				m_parameter = parameter;
				m_validityChangedAction = validityChangedAction;
				// Going through the setter converts the initial value and sets the initial
				// validity. Since validity starts false, a valid value fires the callback here.
				Value = parameter.ParameterValue;
			}

			public string Name
			{
				get { return m_parameter.ParameterName; }
			}

			public string Description
			{
				get { return m_parameter.ParameterDescription; }
			}

			public object Value
			{
				get { return m_value; }

				set
				{
					T result;
					if (TryGetValue(value, out result))
					{
						m_value = result;
						OnPropertyChanged("Value");

						UpdateSatisfiesConstraints(result);
					}
					else
					{
						// Conversion failed, so the stored value is kept and revalidated. For
						// example, if T is int and the initial value was "abc", m_value is still
						// null and default(int) is not null, so the proxy is simply marked
						// invalid.
						if (m_value is T || default(T) == null)
							UpdateSatisfiesConstraints((T)m_value);
						else
							SetSatisfiesConstraints(false);

						// Set a flag to suspend the next call to Validate command
						// in the case of using a TextBox.  Since we are resetting
						// its value, we don't want to execute the command.
						m_suspendNextValidate = true;
						return;
					}
				}
			}

			private static bool TryGetValue(object param, out T value)
			{
				bool failed;
				if (param is T)
				{
					// A value already of type T is used as is; any other value goes through
					// ConverterFactory, whose failed flag decides the result.
					value = (T)param;
					failed = false;
				}
				else
				{
					value = (T)ConverterFactory.Convert(param, typeof(T), out failed);
				}
				return !failed;
			}

			private void UpdateSatisfiesConstraints(T value)
			{
				FilterAndType filterAndType = m_parameter.Constraints;
				// A missing Constraints, or a filter written for another type, counts as passing.
				var filter = filterAndType == null ? null : filterAndType.Filter as DALLETRA.Filters.IFilter<T>;
				SetSatisfiesConstraints(filter == null || filter.Passed(value));
			}

			public override bool SatisfiesConstraints
			{
				get { return m_satisfiesConstraints; }
			}

			private void SetSatisfiesConstraints(bool value)
			{
				// The callback and the notification fire only on a real change. The manager's
				// callback runs before listeners see SatisfiesConstraints change.
				if (m_satisfiesConstraints != value)
				{
					m_satisfiesConstraints = value;
					m_validityChangedAction();
					OnPropertyChanged("SatisfiesConstraints");
				}
			}

			public Type ParameterType
			{
				get { return m_parameter.ParameterType; }
			}

			public string ConstraintsString
			{
				get
				{
					FilterAndType filterAndType = m_parameter.Constraints;
					var filter = filterAndType == null ? null : filterAndType.Filter as DALLETRA.Filters.IFilter<T>;
					// Null when there is no filter that applies to T.
					return filter == null ? null : filter.ToString();
				}
			}

			#region INotifyPropertyChanged Implementation

			public event PropertyChangedEventHandler PropertyChanged;

			private void OnPropertyChanged(string propertyName)
			{
				PropertyChangedEventHandler handler = PropertyChanged;
				if (handler != null)
					handler(this, new PropertyChangedEventArgs(propertyName));
			}

			#endregion

			#region Validate Command

			/// <summary>
			/// Gets the command called when the user updates or leaves the control.
			/// <para/>Determines whether or not the entered value satisfies the constraints.
			/// </summary>
			public ICommand ValidateCommand { get; private set; }

			/// <summary>
			/// Checks a candidate value without storing it, so only validity changes, not Value.
			/// </summary>
			private void ExecuteValidateCommand(object param)
			{
				// Skip re-validating if not needed.  See comment in set section of Value above.
				if (m_suspendNextValidate)
				{
					m_suspendNextValidate = false;
					return;
				}

				EventToCommandArgs eventToCommandArgs = param as EventToCommandArgs;
				if (eventToCommandArgs == null)
				{
					// Any parameter other than EventToCommandArgs marks the value invalid.
					SetSatisfiesConstraints(false);
					return;
				}

				object realParam = eventToCommandArgs.CommandParameter;
				T result;
				if (TryGetValue(realParam, out result))
				{
					UpdateSatisfiesConstraints(result);
				}
				else
				{
					SetSatisfiesConstraints(false);
				}
			}

			#endregion

			public override void Commit()
			{
				m_parameter.ParameterValue = Value;
			}

			#region Private Fields

			private IProjectParameter m_parameter;
			private Action m_validityChangedAction;
			private object m_value;
			private bool m_satisfiesConstraints;

			// Flag used to avoid re-validation in duplicate events.
			private bool m_suspendNextValidate;

			#endregion
		}

		#endregion
	}
}
