/*
 * FeatureTransferResult is a flags enum in which Ok is zero, so a result means Ok only when no
 * flag is set. The interface finds candidate sibling groups and moves features to a sibling group
 * or the grandparent.
 */
using System;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Services.Contracts
{
    [Flags]
    public enum FeatureTransferResult
    {
        Ok = 0x0,
        FeatureNamesChanged = 0x1
    }
    
    public interface IFeatureTransferer
    {
        IFeatureGroup[] GetCandidateSiblingGroups(IFeature[] features);
        FeatureTransferResult TransferToSiblingGroup(IFeature[] features, IFeatureGroup target);
        bool CanTransferToGrandparent(IFeature[] features);
        FeatureTransferResult TransferToGrandparent(IFeature[] features);
    }
}
