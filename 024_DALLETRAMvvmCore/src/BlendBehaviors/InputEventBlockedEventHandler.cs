using System.Windows;

namespace DALLETRA.MvvmCore.BlendBehaviors
{
    /// <summary>
    /// Handler of the InputEventBlocked routed event (see Events).
    /// </summary>
    public delegate void InputEventBlockedEventHandler(object sender, RoutedEventArgs e);
}
