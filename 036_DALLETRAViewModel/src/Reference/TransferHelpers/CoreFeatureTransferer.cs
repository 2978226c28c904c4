/*
 * Moves features from one group to another as a template method. Transfer runs a pre-transfer
 * hook, then removes every feature from the source group. It then makes the feature names unique
 * within the destination, adds the features there and runs a post-transfer hook. The returned flag
 * comes from SetUniqueFeatureNames. BasicFeatureTransferer records the interconnections among the
 * moved features before the move and reconnects each socket to its plug afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.Common;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Connections;

namespace DALLETRA.ViewModel.Reference.TransferHelpers
{
    internal abstract class CoreFeatureTransferer
    {
        INameChanger m_nameChanger;

        protected CoreFeatureTransferer(INameChanger nameChanger)
        {
            m_nameChanger = nameChanger;
        }

        public bool Transfer(IFeature[] features, IFeatureGroup fromGroup, IFeatureGroup toGroup)
        {
            PerformPreTransferActions(features, fromGroup, toGroup);
            bool result = TransferInternal(features, fromGroup, toGroup);
            PerformPostTransferActions(features, fromGroup, toGroup);

            return result;
        }

        protected virtual void PerformPreTransferActions(IFeature[] features, IFeatureGroup fromGroup, IFeatureGroup toGroup)
        {
        }

        protected bool TransferInternal(IFeature[] features, IFeatureGroup fromGroup, IFeatureGroup toGroup)
        {
            bool result = false;

            foreach (IFeature feature in features)
            {
                fromGroup.Remove(feature);
            }
            // Names are made unique against the destination before the features are added, so they
            // cannot collide with themselves.
            result = EnsureUniqueFeatureNames(toGroup, features);

            foreach (IFeature feature in features)
            {
                toGroup.Add(feature);
            }
            return result;
        }

        bool EnsureUniqueFeatureNames(IFeatureGroup group, IFeature[] features)
        {
            string[] featureNames = features.Select(f => f.Name).ToArray();
            bool result = group.SetUniqueFeatureNames(FeatureGroupExtensions.FeatureAction.Add, featureNames);

            // Applies whatever names the array holds after SetUniqueFeatureNames, pairing
            // features[i] with featureNames[i] by index.
            for (int i = 0; i < features.Length; i++)
            {
                m_nameChanger.ChangeName(features[i], featureNames[i]);
            }
            return result;
        }

        protected virtual void PerformPostTransferActions(IFeature[] features, IFeatureGroup fromGroup, IFeatureGroup toGroup)
        {
        }
    }

    internal sealed class BasicFeatureTransferer : CoreFeatureTransferer
    {
        /// <summary>
        /// Instance state shared between the pre- and post-transfer hooks; it is refilled on every
        /// transfer.
        /// </summary>
        Connection[] m_connections;

        public BasicFeatureTransferer(INameChanger nameChanger)
            : base(nameChanger)
        {
        }

        protected override void PerformPreTransferActions(IFeature[] features, IFeatureGroup fromGroup, IFeatureGroup toGroup)
        {
            base.PerformPreTransferActions(features, fromGroup, toGroup);
            // Captured before the features leave the source group, so the links among them can be
            // restored after they are added to the destination.
            m_connections = FeatureExtensions.GetInterconnections(features);
        }

        protected override void PerformPostTransferActions(IFeature[] features, IFeatureGroup fromGroup, IFeatureGroup toGroup)
        {
            base.PerformPostTransferActions(features, fromGroup, toGroup);

            foreach (Connection connection in m_connections)
            {
                connection.Socket.Connect(connection.Plug);
            }
        }
    }
}
