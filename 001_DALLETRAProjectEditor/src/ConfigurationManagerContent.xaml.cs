/*
 * Code-behind for a dockable workspace panel; the constructor only builds the layout declared in
 * the matching markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALLETRA.ProjectEditor
{
	/// <summary>
	/// Interaction logic for ConfigurationManagerContent.xaml
	/// </summary>
	public partial class ConfigurationManagerContent : WorkspaceDockableContent
	{

        public ConfigurationManagerContent()
        {
            InitializeComponent();
        }

	}
}
