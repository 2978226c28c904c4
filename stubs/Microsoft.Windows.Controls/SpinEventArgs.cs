// Stand-in for the Extended WPF Toolkit 1.x Spinner, written from DALLETRA's callers: the data of a
// Spinner's Spin event.
using System.Windows;

namespace Microsoft.Windows.Controls
{
    public class SpinEventArgs : RoutedEventArgs
    {
        public SpinEventArgs(SpinDirection direction)
        {
            Direction = direction;
        }

        public SpinDirection Direction { get; private set; }
    }
}
