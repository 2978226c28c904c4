using System.Windows;
using System.Windows.Controls;

using PropertyTools.Wpf;

namespace DALLETRA.ProjectEditor.UserControls
{
    /// <summary>
    /// PropertyGrid to show properties of an object
    /// </summary>
    public partial class PropertyGrid : UserControl
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PropertyGrid()
        {
            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// Identifies the object name toggle dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowObjectNameProperty =
           DependencyProperty.Register(
           "ShowObjectName", typeof(bool), typeof(PropertyGrid),
           new PropertyMetadata(true));

        /// <summary>
        /// Defaults to true. XAML and bindings call SetValue directly, so logic added to these
        /// accessors would be skipped.
        /// </summary>
        public bool ShowObjectName
        {
            // The cast holds because the property is registered as bool.
            get { return (bool)GetValue(ShowObjectNameProperty); }
            set { SetValue(ShowObjectNameProperty, value); }
        }

        #endregion
    }
}
