// Stand-in for Cinch v2, written from DALLETRA's callers: the IViewAwareStatus view models import.
// It is a MEFedMVVM context-aware service: the locator makes one per view model and hands it the
// view, whose Loaded/Unloaded events and window Activated/Deactivated events it passes on.
using System;
using System.ComponentModel.Composition;
using System.Windows;
using MEFedMVVM.ViewModelLocator;

namespace Cinch
{
    [ExportService(ServiceType.Both, typeof(IViewAwareStatus))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ViewAwareStatus : IViewAwareStatus, IContextAware
    {
        private FrameworkElement m_view;
        private Window m_window;

        public event Action ViewLoaded;

        public event Action ViewUnloaded;

        public event Action ViewActivated;

        public event Action ViewDeactivated;

        public void InjectContext(object context)
        {
            if (m_view != null)
            {
                m_view.Loaded -= View_Loaded;
                m_view.Unloaded -= View_Unloaded;
                UnhookWindow();
            }
            m_view = context as FrameworkElement;
            if (m_view == null)
                return;
            m_view.Loaded += View_Loaded;
            m_view.Unloaded += View_Unloaded;
            if (m_view.IsLoaded)
                HookWindow();
        }

        private void View_Loaded(object sender, RoutedEventArgs e)
        {
            HookWindow();
            Raise(ViewLoaded);
        }

        private void View_Unloaded(object sender, RoutedEventArgs e)
        {
            UnhookWindow();
            Raise(ViewUnloaded);
        }

        private void HookWindow()
        {
            UnhookWindow();
            m_window = m_view as Window ?? Window.GetWindow(m_view);
            if (m_window == null)
                return;
            m_window.Activated += Window_Activated;
            m_window.Deactivated += Window_Deactivated;
        }

        private void UnhookWindow()
        {
            if (m_window == null)
                return;
            m_window.Activated -= Window_Activated;
            m_window.Deactivated -= Window_Deactivated;
            m_window = null;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            Raise(ViewActivated);
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            Raise(ViewDeactivated);
        }

        private static void Raise(Action handler)
        {
            if (handler != null)
                handler();
        }
    }
}
