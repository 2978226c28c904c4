/*
 * Pairs a locatable entity with the lists of its connected input and output entities.
 */
namespace DALLETRA.ViewModel.Reference
{
    using System.Collections.Generic;

    public struct EntityConnections
    {
        public ILocatable Entity { get; set; }

        public List<ConnectedEntity> InputEntities { get; set; }

        public List<ConnectedEntity> OutputEntities { get; set; }
    }
}
