using System;
using System.Reflection;
using System.Windows;
using DALLETRA.LicenceFacilitator;
using DALLETRA.Resources;

namespace DALLETRA.ProjectEditor {
    /// <summary>
    /// Simple Window, showing an application name, application version and a copyright message.
    /// </summary>
    public partial class SplashScreen : Window {
        /// <summary>
        /// Inititializes a new SplashScreen object.
        /// </summary>
        public SplashScreen(ILicence licence) {
            // These properties raise no change notifications, so they must be set before
            // InitializeComponent creates the bindings that read them.
            this.SetProperties(licence);

            this.InitializeComponent();
        }

        /// <summary>
        /// Sets different properties
        /// </summary>
        private void SetProperties(ILicence licence) {
            this.LicenceDescription = licence.Description;
            // For a trial licence LicensedTo stays null, so nothing is shown for the licence
            // holder.
            if(!licence.IsTrialLicence) {
                this.LicensedTo = string.Format(TextResources.AboutText_LicensedTo, licence.LicensedTo);
            }

            var ver = Assembly.GetExecutingAssembly().GetName().Version;
            this.VersionNumber = string.Format("{0}.{1}", ver.Major, ver.Minor);
        }

        /// <summary>
        /// The name of the application
        /// </summary>
        public string ApplicationName {
            get { return TextResources.UIApplicationName; }
        }

        /// <summary>
        /// The version number of the currently executing assembly
        /// </summary>
        public string VersionNumber { get; private set; }

        /// <summary>
        /// The name of the person or company who has issued the licence
        /// </summary>
        public string LicensedTo { get; private set; }

        /// <summary>
        /// The kind of licence used, or additional remarks regarding the licence
        /// </summary>
        public string LicenceDescription { get; private set; }
    }
}
