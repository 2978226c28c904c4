/*
 * Event arguments that carry one string, which is set in the constructor and cannot be changed
 * afterwards.
 */
using System;

namespace DALLETRA.MvvmCore.Contracts
{
    public class TextEventArgs : System.EventArgs
    {
        public TextEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }
}
