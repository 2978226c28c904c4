namespace DALLETRA.CustomControlLibrary
{
    /// <summary>
    /// The scroll policy to be used when scrolling a zoomable canvas.
    /// </summary>
    public enum ScrollPolicy
    {
        /// <summary>
        /// The default scroll policy.
        /// </summary>
        Default,

        /// <summary>
        /// The panel is scrolled as required to keep the current panel centre in the view
        /// centre.  That is, the panel scrolls round the fixed viewport.
        /// </summary>
        FixViewportCentre,

        /// <summary>
        /// The panel is scrolled before scaling as necessary to keep the scroll viewport
        /// exactly as it was before scaling, and then smoothly scrolled until it is
        /// centred.  That is, the viewport stays put and there is a smooth transition
        /// from this look to the default style.   This style works best if sufficient
        /// smoothing is done that the viewport is actually centred.
        /// </summary>
        FixOffsets
    };
}
