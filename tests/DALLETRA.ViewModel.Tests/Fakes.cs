/*
 * Test doubles for the services the view models are handed, each returning a fixed answer or
 * recording what it was given. The file selector always answers with the path it was built with.
 * The refresh service and the facilitator record calls for the tests to check afterwards. The
 * view's events, the search options' methods and the password provider do nothing beyond their
 * fixed results. The settings store keeps values in memory and raises ValueChanged on each write.
 */
using System.Collections.Generic;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Tests
{
    // Inputs the services under test are handed: the user's choice of file, the project refresh,
    // the search dialog, a dialog's view and the project's password provider.
    internal sealed class ChosenFileSelector : IFileSelector
    {
        public ChosenFileSelector(string chosen) { Chosen = chosen; }
        public string Chosen { get; private set; }
        public FileSelectionResult SelectFile(string initialDirectory, string description, string fileName, string extension, bool forOpening)
        {
            // A null choice reports no file selected, so a store built with null can't be handed a
            // path by its selector.
            return new FileSelectionResult { FileSelected = Chosen != null, FilePathAndName = Chosen };
        }
    }

    internal sealed class RecordingRefreshService : IRefreshService
    {
        /// <summary>
        /// Each call appends its refreshable, duplicates included and in call order; the strategy
        /// is not kept.
        /// </summary>
        public readonly List<IRefreshable> Refreshed = new List<IRefreshable>();
        public void Refresh(IRefreshable refreshable, RefreshStrategy strategy) { Refreshed.Add(refreshable); }
    }

    internal sealed class SearchOptions : ISearchOptionSelector
    {
        public SearchScope Scope { get; set; }
        public bool MatchCase { get; set; }
        public bool MatchWholeWord { get; set; }
        public string SearchText { get; set; }
        public void SetScopeOptions(SearchScope options) { }
        public void StoreState() { }
    }

    internal sealed class UnshownView : Cinch.IViewAwareStatus
    {
        /// <summary>
        /// The accessors discard every handler, so no view event ever reaches a subscriber.
        /// </summary>
        public event System.Action ViewLoaded { add { } remove { } }
        public event System.Action ViewUnloaded { add { } remove { } }
        public event System.Action ViewActivated { add { } remove { } }
        public event System.Action ViewDeactivated { add { } remove { } }
    }

    // The file action facilitator's contract without its message box, whose message type needs
    // WPF: a failed action is recorded by its caption and reported as false, never rethrown.
    internal sealed class ReportingFacilitator : IFileActionFacilitator
    {
        public string ReportedCaption { get; private set; }
        public bool PerformWriteAction(System.Action action, string path, string failureCaption, string catchAllMessage) { return Perform(action, failureCaption); }
        public bool PerformReadAction(System.Action action, string path, string failureCaption, string catchAllMessage) { return Perform(action, failureCaption); }
        /// <summary>
        /// Every exception is caught, and only the latest failure's caption is kept; the path and
        /// catch-all message are not recorded.
        /// </summary>
        private bool Perform(System.Action action, string failureCaption)
        {
            try { action(); return true; }
            catch { ReportedCaption = failureCaption; return false; }
        }
    }

    internal sealed class DecliningPasswordProvider : IPasswordProvider
    {
        /// <summary>
        /// declined is always true with a null password, whatever AutoDecline holds.
        /// </summary>
        public System.Security.SecureString GetPassword(IPasswordRequester requester, out bool declined) { declined = true; return null; }
        public bool AutoDecline { get; set; }
    }
}

namespace DALLETRA.ViewModel.Tests
{
    // The user settings the services read.
    internal sealed class Settings : IBaseSettingsStore
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
        /// <summary>
        /// A missing key yields default(T); a stored value of another type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public T GetValue<T>(string key) { object value; return m_values.TryGetValue(key, out value) ? (T)value : default(T); }
        /// <summary>
        /// Every key's default is default(T), whatever the key.
        /// </summary>
        public T GetDefaultValue<T>(string key) { return default(T); }
        public void SetValue<T>(string key, T value)
        {
            m_values[key] = value;
            // The handler is copied before the null check so a handler removed in between can't be
            // called as null; it runs after the store, so it reads the new value, and runs even
            // when the value is unchanged.
            var handler = ValueChanged;
            if (handler != null) handler(this, new DALLETRA.Events.EventArgs<string>(key));
        }
        public event System.EventHandler<DALLETRA.Events.EventArgs<string>> ValueChanged;
    }
}

