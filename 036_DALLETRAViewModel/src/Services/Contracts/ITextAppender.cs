using System;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.ViewModel.Services.Contracts
{
    /// <summary>
    /// A source of text that is only ever appended to, so a view can add each piece as it comes
    /// instead of re-reading the whole text.
    /// </summary>
    public interface ITextAppender
    {
        /// <summary>
        /// Raised with the text that was appended.
        /// </summary>
        event EventHandler<TextEventArgs> TextAppended;
    }
}
