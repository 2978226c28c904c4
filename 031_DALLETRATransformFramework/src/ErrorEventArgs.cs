using System;

using DALLETRA.Common;

namespace DALLETRA.TransformFramework
{
    /// <summary>
    /// The <see cref="EventArgs"/> for a transformation error.
    /// </summary>
    public class ErrorEventArgs : EventArgs
    {
        private TransformException m_exception;

        /// <summary>
        /// Initiates a new instance with the given input parameters.
        /// </summary>
        /// <param name="ex">The <see cref="TransformException"/> that described the error.</param>
        public ErrorEventArgs(TransformException ex)
        {
            this.Exception = ex;
        }

        /// <summary>
        /// The <see cref="TransformException"/> that described the error.
        /// </summary>
        public TransformException Exception
        {
            get
            {
                return m_exception;
            }

            private set
            {
                // The exception is required; a null argument is rejected at construction.
                ArgumentValidator.CheckForNullReference(value, "value");
                m_exception = value;
            }
        }
    }
}
