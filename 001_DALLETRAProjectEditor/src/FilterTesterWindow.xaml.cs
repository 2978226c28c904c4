/*
 * Window exposing a bindable Filter property that holds any object; the constructor builds the
 * layout declared in markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALLETRA.ProjectEditor
{
	/// <summary>
	/// Interaction logic for FilterTesterWindow.xaml
	/// </summary>
	public partial class FilterTesterWindow : Window
	{
		/// <summary>
		/// Registered without metadata, so Filter defaults to null and no change callback runs.
		/// </summary>
		public static readonly DependencyProperty
			FilterProperty = DependencyProperty.Register("Filter", typeof(object),
				typeof(FilterTesterWindow));

		public object Filter { get { return GetValue(FilterProperty); } set { SetValue(FilterProperty, value); } }

		public FilterTesterWindow()
		{
			InitializeComponent();
		}

	}
}
