namespace DALLETRA.ViewModel.Visuals
{
    /// <summary>
    /// Represents the base of view models for visuals that adorn other visuals.
    /// </summary>
    public abstract class AdorningVisualViewModel : VisualViewModel
    {
        /// <summary>
        /// Initializes a new instance of the AdorningVisualViewModel class.
        /// </summary>
        protected AdorningVisualViewModel()
        {
        }

        /// <summary>
        /// Gets a value indicating whether the current instance is a
        /// a view model for an adorning visual.
        /// </summary>
        public override bool IsAdorningVisualViewModel
        {
            // Every adorning visual view model reports true here unless a subclass overrides this
            // again.
            get { return true; }
        }
    }
}
