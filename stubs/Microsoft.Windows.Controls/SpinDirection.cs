// Stand-in for the Extended WPF Toolkit 1.x Spinner, written from DALLETRA's callers: which way a
// spin goes.
namespace Microsoft.Windows.Controls
{
    public enum SpinDirection
    {
        Increase,
        Decrease
    }
}
