using System.IO;

using DALLETRA.TransformFramework.Server.Services;

namespace DALLETRA.TransformFramework
{
    /// <summary>
    /// A custom <see cref="StringWriter"/>, designed for use with the <see cref="ProjectHostClient"/>,
    /// such that textual outputs to <see cref="System.Console"/> are relayed back to the controller.
    /// </summary>
    public class RemoteOutputStringWriter : StringWriter
    {
        /// <summary>
        /// Initiates a new instance.
        /// </summary>
        public RemoteOutputStringWriter()
        {
            // The current console writer is kept so Dispose can restore it and its line ending can
            // be copied.
            ConsoleTextWriter = System.Console.Out;
            this.NewLine = ConsoleTextWriter.NewLine;

            // ensures console output is routed through this writer
            System.Console.SetOut(this);
        }

        /// <summary>
        /// Allows for <see cref="Write(string)"/> calls on the <see cref="TextWriter"/>
        /// to be passed back to the controller.
        /// </summary>
        public IOutputServiceCallback Callback
        {
            get;
            set;
        }

        public TextWriter ConsoleTextWriter
        {
            get;
            private set;
        }

        public override void Flush()
        {
            // get the string value rendered by super-type
            string toWrite = ToString();

            // now transmit same
            WriteToController(toWrite);

            // Each flush sends only text written since the last flush, because the buffer is
            // emptied afterwards.
            base.Flush();

            var backingBuilder = GetStringBuilder();
            backingBuilder.Remove(0, backingBuilder.Length);
        }

        private void WriteToController(string value)
        {
            IOutputServiceCallback callback = this.Callback;

            // With no callback set the text is discarded when the buffer is cleared, not kept for
            // later.
            if(callback != null)
            {
                callback.OnWrite(value);
            }
        }

        public override void Write(string value)
        {
            // Every write is flushed at once, so the controller receives each fragment as it is
            // written.
            base.Write(value);

            Flush();
        }

        public override void Write(char[] buffer, int index, int count)
        {
            base.Write(buffer, index, count);

            Flush();
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Console output is restored only on explicit disposal, not during finalisation.
                if(disposing)
                {
                    // ensures "the original" writer is restored to Console
                    System.Console.SetOut(ConsoleTextWriter);
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
