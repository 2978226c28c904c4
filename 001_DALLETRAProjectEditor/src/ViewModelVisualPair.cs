using System;
using System.Windows;
using System.Windows.Media;
using DALLETRA.ViewModel.Visuals;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    ///     Encapsulation of the pair ViewModel-Visual used in our UI.
    /// </summary>
    internal struct ViewModelVisualPair
    {
        #region Private fields

        private Visual m_visual;

        #endregion

        #region Properties

        /// <summary>
        ///     The ViewModel.
        /// </summary>
        public VisualViewModel ViewModel { get; set; }

        /// <summary>
        ///     The corresponding (UI) Visual.
        /// </summary>
        public Visual Visual
        {
            get
            {
                return this.m_visual;
            }
            set
            {
                // Only these two kinds are accepted; null fails both checks and throws as well. A
                // default struct still holds a null visual, because the setter never runs.
                if (!(value is DrawingVisual) && !(value is UIElement))
                {
                    throw new ArgumentException("value must be either a DrawingVisual or a UIElement");
                }
                this.m_visual = value;
            }
        }

        #endregion
    }
}
