/*
 * Code-behind for a WorkspaceDockableContent whose layout is declared entirely in its paired XAML;
 * the class adds no logic of its own.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using DALLETRA.Filters;
using Microsoft.Win32;
using System.Windows.Interactivity;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for ConnectionManagerContent.xaml
    /// </summary>
    public partial class ConnectionManagerContent  : WorkspaceDockableContent
    {
       
        public ConnectionManagerContent()
        {
            // Builds the element tree from the XAML; until it runs, elements named in the markup
            // are unset.
            this.InitializeComponent();
        }

    }
}
