/*
 * Code-behind for a window built solely from its XAML markup.
 */
using System.Windows;

namespace DALLETRA.ProjectEditor
{
  public partial class PasswordGetterWindow : Window
  {
    public PasswordGetterWindow()
    {
      this.InitializeComponent();
    }
  }
}
