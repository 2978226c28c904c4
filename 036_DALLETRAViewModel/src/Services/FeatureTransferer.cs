using System.ComponentModel.Composition;
using System.Linq;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Reference.TransferHelpers;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// Moves features into a sibling configurable group or out to the grandparent group, each as
    /// one undoable transaction. Connections that cross the group boundary are kept through the
    /// gateway transferers, which put proxy connectors on the configurable group.
    /// </summary>
    [ExportService(ServiceType.Both, typeof(IFeatureTransferer))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class FeatureTransferer : IFeatureTransferer
    {
        private IUndoableActionAdder m_adder;
        private IMediator m_mediator;
        private INameChanger m_nameChanger;

        [ImportingConstructor]
        public FeatureTransferer([Import("ProjectUndoableActionAdder", typeof(IUndoableActionAdder))] IUndoableActionAdder adder,
            IMediator mediator, INameChanger nameChanger)
        {
            ArgumentValidator.CheckForNullReference(adder, "adder");
            ArgumentValidator.CheckForNullReference(mediator, "mediator");
            ArgumentValidator.CheckForNullReference(nameChanger, "nameChanger");

            m_adder = adder;
            m_mediator = mediator;
            m_nameChanger = nameChanger;
        }

        /// <summary>
        /// The configurable groups beside the features in their common parent, the features
        /// themselves excepted; none when the features have no common parent.
        /// </summary>
        public IFeatureGroup[] GetCandidateSiblingGroups(IFeature[] features)
        {
            IFeatureGroup parent = GetCommonParent(features);
            if (parent == null)
            {
                return new IFeatureGroup[0];
            }
            return parent.GetFeatures()
                .OfType<IConfigurableFeatureGroup>()
                .Where(g => !features.Contains(g))
                .Cast<IFeatureGroup>()
                .ToArray();
        }

        public FeatureTransferResult TransferToSiblingGroup(IFeature[] features, IFeatureGroup target)
        {
            IFeatureGroup parent = GetCommonParent(features);
            var transferer = new InboundFeatureTransferer(m_adder, m_mediator, m_nameChanger);
            return Transfer(transferer, features, parent, target);
        }

        /// <summary>
        /// Possible when the features share a parent that itself has a parent.
        /// </summary>
        public bool CanTransferToGrandparent(IFeature[] features)
        {
            IFeatureGroup parent = GetCommonParent(features);
            return parent != null && parent.GetParent() != null;
        }

        public FeatureTransferResult TransferToGrandparent(IFeature[] features)
        {
            IFeatureGroup parent = GetCommonParent(features);
            if (parent == null)
            {
                // No features (an empty group being ungrouped), or none in common: nothing moves.
                return FeatureTransferResult.Ok;
            }
            IFeatureGroup grandparent = parent.GetParent();
            // Only a configurable group can carry the gateways for connections left behind.
            CoreFeatureTransferer transferer = parent is IConfigurableFeatureGroup
                ? new OutboundFeatureTransferer(m_adder, m_mediator, m_nameChanger)
                : new BasicFeatureTransferer(m_nameChanger);
            return Transfer(transferer, features, parent, grandparent);
        }

        private FeatureTransferResult Transfer(CoreFeatureTransferer transferer, IFeature[] features, IFeatureGroup fromGroup, IFeatureGroup toGroup)
        {
            bool namesChanged = false;
            m_adder.PerformOperationWithinUndoableTransaction(TextResources.UndoableAction_TransferFeatures, true, () =>
            {
                namesChanged = transferer.Transfer(features, fromGroup, toGroup);
                return true;
            });
            return namesChanged ? FeatureTransferResult.FeatureNamesChanged : FeatureTransferResult.Ok;
        }

        private static IFeatureGroup GetCommonParent(IFeature[] features)
        {
            if (features == null || features.Length == 0)
            {
                return null;
            }
            IFeatureGroup parent = features[0].Parent;
            return features.All(f => f.Parent == parent) ? parent : null;
        }
    }
}
