/*
 * Backs the About dialog. The constructor copies licence details once into bindable properties.
 * AboutText is built lazily from the executing assembly's product name and file version, followed
 * by a fixed run of text resources looked up by name through reflection. Version, product name and
 * file version all come from Assembly.GetExecutingAssembly(), so they describe the assembly that
 * holds this class. Pressing Escape arrives as a preview key-down event command and closes the
 * dialog by setting DialogResult to true.
 */
using System;
using System.Text;
using System.Windows.Input;
using System.Reflection;
using System.ComponentModel.Composition;
using Cinch;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.LicenceFacilitator;
using DALLETRA.Resources;
using DALLETRA.Extensions;

namespace DALLETRA.ViewModel
{
    [ExportViewModel("DALLETRA.ViewModel.AboutViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class AboutViewModel : DialogViewModelBase
    {
        private String m_licenceDescription;
        private String m_licensedTo;
        private String m_expiresOn;
        private String m_aboutText;

        [ImportingConstructor]
        public AboutViewModel
        (
            IViewAwareStatus  status,
            IMediator         mediator,
            ILicence          licence
        ) : base(status, mediator)
        {
            // The licence is checked before use because SetRegistrationDetails reads its members
            // straight away.
            ArgumentValidator.CheckForNullReference(licence, "licence");

            this.SetRegistrationDetails(licence);

            this.HandlePreviewKeyDownEventCommand =
                new SimpleCommand<Object, EventToCommandArgs>(this.ExecuteHandlePreviewKeyDownEventCommand);
        }

        private void SetRegistrationDetails(ILicence licence)
        {
            this.LicenceDescription = licence.Description;

            // A trial licence leaves LicensedTo null, so a bound label shows no licensee.
            if (!licence.IsTrialLicence)
            {
                this.LicensedTo = String.Format (TextResources.AboutText_LicensedTo, licence.LicensedTo);
            }

            // With no expiry date ExpiresOn stays null; otherwise the date is formatted with
            // ToLongDateString, which follows the current culture's long date pattern.
            DateTime? nullable = licence.ExpiryDate;

            if (nullable.HasValue)
            {
                this.ExpiresOn =
                    String.Format (TextResources.AboutText_ExpiresOn, licence.ExpiryDate.Value.ToLongDateString());
            }
        }

        public String LicenceDescription
        {
            get
            {
                return (m_licenceDescription);
            }

            private set
            {
                SetProperty<String>(ref m_licenceDescription, value, () => LicenceDescription);
            }
        }

        public String LicensedTo
        {
            get
            {
                return (m_licensedTo);
            }

            private set
            {
                SetProperty<String>(ref m_licensedTo, value, () => LicensedTo);
            }
        }

        public String ExpiresOn
        {
            get
            {
                return (m_expiresOn);
            }

            private set
            {
                SetProperty<String>(ref m_expiresOn, value, () => ExpiresOn);
            }
        }

        public ICommand HandlePreviewKeyDownEventCommand
        {
            get;
            private set;
        }

        private void ExecuteHandlePreviewKeyDownEventCommand(EventToCommandArgs args)
        {
            // The command is bound to a preview key-down event, so the raw event arguments are
            // treated as KeyEventArgs; only Escape reacts and every other key is ignored.
            KeyEventArgs keyArgs = (args.EventArgs as KeyEventArgs);

            if (keyArgs.Key == System.Windows.Input.Key.Escape)
            {
                // Setting DialogResult is what closes the dialog, and Escape closes it with a true
                // result.
                this.DialogResult = true;
            }
        }

        public String ImageName
        {
            get
            {
                return ("AppIcon266");
            }
        }

        public String AboutText
        {
            get
            {
                // The text is assembled on first read and cached, so the assembly metadata and
                // resources are read once per instance.
                if (m_aboutText == null)
                {
                    m_aboutText = AssembleText();
                }

                return (m_aboutText);
            }
        }

        public String ApplicationName
        {
            get
            {
                return (TextResources.UIApplicationName);
            }
        }

        public String VersionNumber
        {
            get
            {
                Version version = AssemblyVersion;

                return (String.Format("{0}.{1}", version.Major, version.Minor));
            }
        }

        private static Version AssemblyVersion
        {
            get
            {
                return (Assembly.GetExecutingAssembly().GetName().Version);
            }
        }

        private static String ProductName
        {
            get
            {
                return (Assembly.GetExecutingAssembly().GetProductName());
            }
        }

        private static String FileVersion
        {
            get
            {
                return (Assembly.GetExecutingAssembly().GetFileVersion());
            }
        }

        /// <summary>
        /// The first paragraph is the product name, a space and the file version, followed by
        /// paragraphs 1 to s_paragraphCount in order. Every paragraph is followed by a blank line,
        /// so the text ends with one.
        /// </summary>
        private String AssembleText()
        {
            StringBuilder sb = new StringBuilder();

            AppendParagraph(sb, String.Format ("{0} {1}", ProductName, FileVersion));
            
            for (Int32 paraIndex = 1; paraIndex <= s_paragraphCount; paraIndex++)
            {
                String resourceKey = this.GetResourceKey(paraIndex);
                String value = this.GetResourceValue(resourceKey);

                AppendParagraph(sb, value);
            }

            return (sb.ToString());
        }

        private String GetResourceKey(Int32 paraIndex)
        {
            // The {1:00} format pads the index to two digits, so index 1 gives AboutText_Para01
            // and index 4 gives AboutText_Para04.
            return (String.Format("{0}{1:00}", s_baseResourceKey, paraIndex));
        }

        private String GetResourceValue(String key)
        {
            // The key names a public static property on TextResources, which is read by reflection
            // with a null target because no instance is needed.
            PropertyInfo info = s_resourcesType.GetProperty(key, BindingFlags.Public | BindingFlags.Static);

            return ((String)info.GetValue(null, null));
        }

        private void AppendParagraph(StringBuilder sb, String paragraph)
        {
            sb.AppendLine(paragraph);
            sb.AppendLine();
        }

        /// <summary>
        /// Each index from 1 up to this value is turned into a key, so it has to match the number
        /// of AboutText_ParaNN properties on TextResources.
        /// </summary>
        private static readonly Int32 s_paragraphCount = 4;
        private static readonly String s_baseResourceKey = "AboutText_Para";
        private static readonly Type s_resourcesType = typeof(DALLETRA.Resources.TextResources);
    }
}
