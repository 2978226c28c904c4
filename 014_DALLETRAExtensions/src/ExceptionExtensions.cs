namespace DALLETRA.Extensions
{
    using System;
    using System.Text;

    /// <summary>
    /// Provides Exception extension methods.
    /// </summary>
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Gets one message made of the messages of the exception and all of its inner exceptions, outermost first.
        /// </summary>
        /// <param name="exception">The outermost exception.</param>
        /// <param name="includeStackTrace">If true each exception's type and stack trace are included.</param>
        public static string GetCompositeExceptionMessage(this Exception exception, bool includeStackTrace = false)
        {
            var builder = new StringBuilder();
            var current = exception;
            while (current != null)
            {
                if (builder.Length > 0)
                {
                    builder.AppendLine();
                }
                if (includeStackTrace)
                {
                    builder.AppendLine(current.GetType().FullName);
                    builder.AppendLine(current.Message);
                    builder.Append(current.StackTrace);
                }
                else
                {
                    builder.Append(current.Message);
                }
                current = current.InnerException;
            }
            return builder.ToString();
        }
    }
}
