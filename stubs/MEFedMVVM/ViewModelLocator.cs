// Stand-in for MEFedMVVM, written from DALLETRA's callers: the attached property through which a
// view names its view model; setting it composes that view model and makes it the DataContext.
using System.Windows;

namespace MEFedMVVM.ViewModelLocator
{
    public static class ViewModelLocator
    {
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.RegisterAttached("ViewModel", typeof(string), typeof(ViewModelLocator),
                new PropertyMetadata(null, OnViewModelChanged));

        public static string GetViewModel(DependencyObject obj)
        {
            return (string)obj.GetValue(ViewModelProperty);
        }

        public static void SetViewModel(DependencyObject obj, string value)
        {
            obj.SetValue(ViewModelProperty, value);
        }

        private static void OnViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var name = e.NewValue as string;
            if (string.IsNullOrEmpty(name))
                return;
            object viewModel = ViewModelRepository.Instance.Resolver.ResolveViewModel(name, d);
            var element = d as FrameworkElement;
            if (element != null)
            {
                element.DataContext = viewModel;
                return;
            }
            var contentElement = d as FrameworkContentElement;
            if (contentElement != null)
                contentElement.DataContext = viewModel;
        }
    }
}
