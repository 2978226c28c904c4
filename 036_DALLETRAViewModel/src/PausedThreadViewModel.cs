/*
 * Represents one paused thread by its ID, with a display description fixed at construction and a
 * selection flag that a list can bind to.
 */
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.TransformFramework.Features;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// Class associated with a <see cref="IBreakingPoint"/> that has been hit.
    /// </summary>
    public sealed class PausedThreadViewModel : ViewModelBase
    {
        internal PausedThreadViewModel(
            int threadId
            )
        {
            ThreadId = threadId;
            // For thread 7 this gives "ID = 7", and the text never changes afterwards.
            Description = "ID = " + threadId.ToString();
        }

        internal int ThreadId
        {
            get;
            private set;
        }

        public string Description
        {
            get;
            private set;
        }

        public bool IsSelected
        {
            get
            {
                return m_isSelected;
            }
            set
            {
                // Going through SetProperty rather than setting the field directly lets bound
                // views see selection changes.
                SetProperty(ref m_isSelected, value, () => IsSelected);
            }
        }

        private bool m_isSelected;
    }
}
