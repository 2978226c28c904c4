/*
 * Code-behind for a dockable workspace panel whose constructor only builds the layout declared in
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALLETRA.ProjectEditor
{
	/// <summary>
	/// Interaction logic for RuntimeOutputContent.xaml
	/// </summary>
	public partial class RuntimeOutputContent : WorkspaceDockableContent
	{

        public RuntimeOutputContent()
        {
            InitializeComponent();
        }

	}
}
