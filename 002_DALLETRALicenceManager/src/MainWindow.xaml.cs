/*
 * Window that lists stored licences, lets the user activate them, and lets the user enter a new
 * licence key in five character groups. It serves as its own binding source through
 * INotifyPropertyChanged. The constructor fills Items from a LicenceDataCache. A successful
 * activation, a successful add or a clock-manipulation report each ends by rebuilding Items from
 * that cache. The add command is enabled only when the clock state, all five groups and the
 * optional client id pass, and it remembers whether the last assembled key was unique. A hook on
 * the window's message loop restores and activates the window when a WM_SHOW message arrives.
 */
namespace DALLETRA.LicenceManager {
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using DALLETRA.MvvmCore;
    using DALLETRA.WpfCommon;
    using System.Collections.ObjectModel;
    using DALLETRA.LicenceFacilitator;
    using DALLETRA.Resources;
    using System.Windows.Interop;
    using System.Text.RegularExpressions;


    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Set once the cache reports clock manipulation and never cleared here; while true, the
        /// add command stays disabled.
        /// </summary>
        bool m_clockManipulationDetected;
        LicenceDataCache m_cache;


        public MainWindow()
        {
            this.Title = TextResources.Title_LicenceManager;
            this.Items = new ObservableCollection<ILicenceData>();
            m_cache = new LicenceDataCache();
            m_cache.ClockManipulationDetected += new EventHandler(Cache_ClockManipulationDetected);
            RepopulateItems();

            // Five slots, one per five-character key group, filled through the view; they start
            // null, so the add command is disabled until each one holds a valid group.
            this.CharacterGroups = new string[5];

            this.ActivateCommand = new RelayCommand(ActivateCommandExecuted);
            this.AddLicenceCommand = new RelayCommand(AddLicenceCommandExecuted, CanExecuteAddLicenceCommand);

            // Items and both commands are assigned before InitializeComponent, so the bindings it
            // creates find them already in place without any change notification.
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // OnSourceInitialized will be called prior to load event
            base.OnSourceInitialized(e);

            // Hook into the message loop
            HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            // The window's HwndSource only exists from OnSourceInitialized onward, which is why
            // the hook is added here and not in the constructor.
            hwndSource.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == NativeMethods.WM_SHOW) {
                ShowMe();
            }
            // Returns zero without setting handled, so WM_SHOW and every other message still go on
            // to default processing.
            return System.IntPtr.Zero;
        }

        private void ShowMe()
        {
            if (WindowState == WindowState.Minimized) {
                WindowState = WindowState.Normal;
            }
            Activate();
        }

        void Cache_ClockManipulationDetected(object sender, EventArgs e)
        {
            m_clockManipulationDetected = true;
            // Queued through BeginInvoke so the rebuild of Items and the requery run on the
            // window's UI thread, whichever thread raised the event; the requery makes the add
            // command read the new flag and disable itself.
            Action action = () => {
                RepopulateItems();
                CommandManager.InvalidateRequerySuggested();
            };
            this.Dispatcher.BeginInvoke(action);
        }

        void RepopulateItems()
        {
            ObservableCollection<ILicenceData> items = this.Items;
            // Clears and refills the same collection instance, so bound views see the change
            // without the Items property being replaced.
            items.Clear();

            foreach (ILicenceData li in m_cache.GetLicenceData()) {
                items.Add(li);
            }
        }

        public ObservableCollection<ILicenceData> Items
        {
            get { return m_items; }
            private set { m_items = value; }
        }
        ObservableCollection<ILicenceData> m_items;

        public ICommand ActivateCommand { get; private set; }
        private void ActivateCommandExecuted(object param)
        {
            string strMessage = null;
            // The wait cursor covers only the activation and its outcome handling; any warning is
            // shown after the cursor is disposed.
            using (ApplicationWaitCursor wc = new ApplicationWaitCursor()) {
                ILicenceData activationSource = param as ILicenceData;
                ActivationOutcome ap = activationSource.Activate();
                switch (ap.Result) {
                case ActivationResult.Ok:
                    // Only a successful activation saves the cache and rebuilds the list; the
                    // other listed outcomes leave the cache as it is and only set a warning text.
                    m_cache.Save();
                    RepopulateItems();
                    break;

                case ActivationResult.AlreadyActivated:
                    strMessage = string.Format(TextResources.MessageBox_Text_AlreadyActivated, activationSource.LicenceKey);
                    break;

                case ActivationResult.ActivationRejected:
                    strMessage = TextResources.MessageBox_Text_ActivationRejected;
                    break;

                case ActivationResult.NoServerResponse:
                    strMessage = TextResources.MessageBox_Text_NoServerResponse;
                    break;

                case ActivationResult.Unknown:
                    strMessage = string.Format(TextResources.MessageBox_Text_UnknownActivationServerResponse, ap.Message);
                    break;
                }

            }

            if (strMessage != null) {
                ShowMessage(strMessage);
            }
        }

        private void ShowMessage(string msg)
        {
            MessageBox.Show(msg, this.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public string[] CharacterGroups { get; private set; }

        public string LicenseeName
        {
            get { return m_userName; }
            set
            {
                if (m_userName != value) {
                    m_userName = value;
                    OnPropertyChanged("LicenseeName");
                }
            }
        }
        private string m_userName;

        public bool UseClientId
        {
            get { return m_useClientId; }
            set
            {
                m_useClientId = value;
                OnPropertyChanged("UseClientId");
                OnPropertyChanged("ClientId");
            }
        }
        private bool m_useClientId;

        public string ClientId
        {
            // While UseClientId is false the getter hides the stored text and returns null, so
            // GetClientId yields null and no client id goes into a new licence.
            get { return m_useClientId ? m_clientId : null; }
            set
            {
                m_clientId = value;
                OnPropertyChanged("ClientId");
            }
        }
        private string m_clientId;

        private Guid? GetClientId()
        {
            Guid clientId;
            // TryParse fails on null or on text that is not a GUID, so a value such as "abc" gives
            // null, while a well-formed GUID string gives that GUID.
            if (!Guid.TryParse(this.ClientId, out clientId))
                return null;

            return clientId;
        }

        public ICommand AddLicenceCommand { get; private set; }
        private bool CanExecuteAddLicenceCommand(object param)
        {
            if (m_clockManipulationDetected)
                return false;

            if (!CharacterGroups.All(g => IsValidCharacterGroup(g)))
                return false;

            // With the client id option on, an unparsable id disables adding; with it off, the id
            // is not checked.
            if (UseClientId && GetClientId() == null)
                return false;

            // We don't want to calculate the licence key every
            // time this method is called. Calculate it once to
            // determine our result, cache that result and only
            // recalculate when the licence key changes.
            string key = AssembleLicenceKey();
            // Example: groups AAAAA through EEEEE give the key AAAAA-BBBBB-CCCCC-DDDDD-EEEEE,
            // which is looked up in the cache once; later calls with the same groups return the
            // stored answer without asking the cache again.
            if (key != m_lastKey) {
                m_lastKey = key;
                bool isUnique = !m_cache.KeyExists(key);
                m_lastCanExecuteAddLicenceCommandResult = isUnique;
            }
            return m_lastCanExecuteAddLicenceCommandResult;
        }

        string m_lastKey;
        bool m_lastCanExecuteAddLicenceCommandResult;

        private void AddLicenceCommandExecuted(object param)
        {
            string licenceKey = AssembleLicenceKey();

            ILicenceData li;
            Guid? clientId = GetClientId();
            LicenceDataResult ldr = m_cache.CreateLicenceData(licenceKey, false, this.LicenseeName, clientId, out li);
            // On any result other than KeyIsValid the entered fields are kept, so the user can
            // correct them and try again.
            if (ldr == LicenceDataResult.KeyIsValid) {
                ClearNewLicenceFields();
                RepopulateItems();
            } else {
                MessageBox.Show(TextResources.MessageBox_Text_InvalidLicenceDetails, this.Title, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void ClearNewLicenceFields()
        {
            for (int n = 0; n < 5; ++n) {
                // The array elements are nulled in place, and a change is raised for
                // CharacterGroups by name, because the array reference itself does not change.
                this.CharacterGroups[n] = null;
            }
            OnPropertyChanged("CharacterGroups");
            this.LicenseeName = null;
            this.ClientId = null;
        }

        private static bool ContainsInvalidLicenceKeyCharacters(string value)
        {
            // Matches any character outside ASCII letters and digits, so "AB1-2" contains an
            // invalid character and "AB12c" does not.
            return Regex.IsMatch(value, "[^0-9a-zA-Z]");
        }

        private static bool IsValidCharacterGroup(string group)
        {
            // A group must be exactly five letters or digits; null, "ABC1" (four characters) or
            // "AB-12" all fail.
            return ((group != null) && (group.Length == 5) && !ContainsInvalidLicenceKeyCharacters(group));
        }

        private string AssembleLicenceKey()
        {
            string[] segments = this.CharacterGroups;
            StringBuilder sb = new StringBuilder();
            // Puts a hyphen after each of the first four groups and none after the last, giving a
            // 29-character key when every group is valid.
            for (int n = 0; n < 4; ++n) {
                sb.Append(segments[n]);
                sb.Append('-');
            }
            sb.Append(segments[4]);
            return sb.ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Does nothing when no handler is attached.
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
