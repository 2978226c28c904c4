/*
 * Wraps an IConnector as a selectable view-model item: subclasses supply the display name and
 * image name, and the subject is fixed at construction.
 */
using DALLETRA.TransformFramework.Server;
using DALLETRA.MvvmCore;
namespace DALLETRA.ViewModel
{
	public abstract class ConnectorViewModelBase : ViewModelBase
	{
		private bool m_isSelected;

		protected internal ConnectorViewModelBase(IConnector subject)
		{
			Subject = subject;
		}

		public abstract string Name { get; }
		public abstract string ImageName { get; }
		internal IConnector Subject { get; private set; }

		public bool IsSelected
		{
			get { return m_isSelected; }

			set { SetProperty(ref m_isSelected, value, () => IsSelected); }
		}
	}
}
