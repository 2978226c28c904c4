/*
 * Code-behind for a window whose content is defined entirely in its XAML.
 */
using System.Windows;

namespace DALLETRA.ProjectEditor
{
  public partial class LongOperationFeedbackDialog : Window
  {
    public LongOperationFeedbackDialog()
    {
      InitializeComponent();
    }
  }
}
