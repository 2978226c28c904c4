/*
 * Groups a plug, a feature and a socket as one link of a feature chain. ToString writes each
 * non-null part in brackets, for example "[In][F]" for a plug named In and a feature whose
 * ToString is F with no socket. Equality combines a hash check with reference comparison of the
 * three parts, and Clone gives a shallow copy that shares the same parts.
 */
namespace DALLETRA.TransformFramework.Features.Utilities {
using System;
using DALLETRA.TransformFramework.Server;

[Serializable]
public class FeatureChainLink : ICloneable {
    public IPlug Plug { get; set; }
    public IFeature Feature { get; set; }
    public ISocket Socket { get; set; }

    public override string ToString() {
        string plugString = GetFormattedConnectorName(Plug);
        string featureString = GetFormattedFeatureName(Feature);
        string socketString = GetFormattedConnectorName(Socket);
        // string.Format treats the null returned for a missing part as an empty string, so absent
        // parts simply vanish from the result.
        return string.Format("{0}{1}{2}", plugString, featureString, socketString);
    }

    private string GetFormattedConnectorName(IConnector connector) {
        return connector != null ? string.Format("[{0}]", connector.Name) : null;
    }

    private string GetFormattedFeatureName(IFeature feature) {
        // This uses the feature's own ToString, whereas connectors use their Name.
        return feature != null ? string.Format("[{0}]", feature) : null;
    }

    public override int GetHashCode() {
        // The type's hash is the seed, so a link with all three parts null still gets a defined
        // hash.
        int hashCode = typeof(FeatureChainLink).GetHashCode();
        if (Plug != null)
            hashCode ^= Plug.GetHashCode();
        if (Feature != null)
            hashCode ^= Feature.GetHashCode();
        if (Socket != null)
            hashCode ^= Socket.GetHashCode();
        return hashCode;
    }

    public override bool Equals(object obj) {
        FeatureChainLink other = obj as FeatureChainLink;
        // Unequal hashes rule out equality cheaply before the members are compared.
        if (other == null || other.GetHashCode() != GetHashCode())
            return false;
        // These parts are interface-typed, so == compares references and not any Equals override
        // on the parts.
        return other.Plug == Plug && other.Feature == Feature && other.Socket == Socket;
    }

    public object Clone() {
        // The copy shares the same plug, feature and socket objects as the original.
        return MemberwiseClone();
    }
}
}
