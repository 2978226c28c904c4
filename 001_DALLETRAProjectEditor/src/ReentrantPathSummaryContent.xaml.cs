/*
 * Partial class completed by code generated from its XAML; the constructor does nothing but load
 * that markup.
 */
using System.Windows;
using System.Windows.Controls;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Interaction logic for ReentrantPathSummaryContent.xaml
    /// </summary>
    public partial class ReentrantPathSummaryContent : WorkspaceDockableContent
    {
        public ReentrantPathSummaryContent()
        {
            // Fields for elements named in the markup stay null until this returns.
            InitializeComponent();
        }
    }
}
