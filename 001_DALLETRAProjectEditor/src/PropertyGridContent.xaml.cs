using DALLETRA.Serialization;
using System.Xml.Serialization;
using System.Windows.Controls;
using System.Windows;
namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for PropertyGridContent.xaml
    /// </summary>
    public partial class PropertyGridContent : WorkspaceDockableContent
    {
        #region Constructors

        /// <summary>
        /// Initializes the <see cref="PropertyGridContent"/> class.
        /// </summary>
        public PropertyGridContent()
        {
            // Builds the panel from its XAML. The XAML root must also be WorkspaceDockableContent,
            // since partial declarations cannot name different base classes.
            this.InitializeComponent();
        }

        #endregion
    }
}
