/*
 * An immutable pairing of a connection with a flag saying whether it should be highlighted; only
 * the constructor sets both properties.
 */
using DALLETRA.TransformFramework.Connections;

namespace DALLETRA.ViewModel.Reference
{
    internal struct ConnectionHighlightState
    {
        public ConnectionHighlightState(Connection connection, bool highlight) : this()
        {
            Connection = connection;
            Highlight = highlight;
        }

        public Connection Connection { get; private set; }
        public bool Highlight { get; private set; }
    }
}
