using System;
using DALLETRA.ViewModel.Services.Contracts;
using System.Windows.Input;

namespace DALLETRA.ViewModel.Reference
{
    /// <summary>Provides information about any key that was pressed or released on the sending Control if it had focus.</summary>
    public sealed class KeyEventInfo : EventInfoBase
    {
        public KeyEventInfo(object target) : base(target) { }

        /// <summary>Gets the key associated with the event.</summary>
        public Key Key { get; set; }

        /// <summary>Gets a flag indicating whether the key is in a pressed state.</summary>
        public bool IsDown { get; set; }

        /// <summary>Gets a flag indicating whether the KeyDown event is recurring.</summary>
        public bool IsRepeat { get; set; }

        /// <summary>Provides a factory method to create and populate a KeyEventInfo instance.</summary>
        /// <remarks>Notes to Callers: Use this method rather than create a KeyEventInfo in order for derived properties to be set.</remarks>
        public static KeyEventInfo Create(object target, KeyEventArgs args)
        {
            KeyEventInfo info = new KeyEventInfo(target);
            AppendState(info, args);
            return info;
        }

        /// <summary>This method is only to provide functionality for the public Create method.</summary>
        private static void AppendState(KeyEventInfo info, KeyEventArgs args)
        {
            info.EventArgs = args;
            info.IsRepeat = args.IsRepeat;
            info.Key = args.Key;
            info.IsDown = args.IsDown;
        }
    }
}
