using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DALLETRA.Extensions;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.Utilities
{
    public static class FeatureGroupExtensions
    {
        public static IFeatureGroup[] GetFeatureGroups(this IFeatureGroup group)
        {
            var features = group.GetFeatures();
            if (features == null)
                return new IFeatureGroup[0];

            return features.OfType<IFeatureGroup>().ToArray();
        }

        public enum FeatureAction
        {
            Other,
            Add,
            Paste,

            // Names the callers use for the values above.
            Added = Add,
            Create = Paste
        }

        public static Boolean SetUniqueFeatureName(this IFeatureGroup group, FeatureAction action, ref String candidateName)
        {
            var candidateNames = new[]{candidateName};
            var result = group.SetUniqueFeatureNames(action, candidateNames);
            candidateName = candidateNames[0];
            return result;
        }

        public static Boolean SetUniqueFeatureNames(this IFeatureGroup group, FeatureAction action, String[] candidateNames)
        {
            var result = false;
            var features = group.GetFeatures();
            var existingNames = (features ?? new IFeature[0]).Select(f => f.Name).ToList();
            for (var i = 0; i < candidateNames.Length; i++)
            {
                var name = candidateNames[i];
                if (existingNames.Contains(name, true))
                {
                    name = GetUniqueName(existingNames, name, action);
                    candidateNames[i] = name;
                    result = true;
                }

                existingNames.Add(name);
            }

            return result;
        }

        private static String GetUniqueName(IEnumerable<String> existingNames, String candidateName, FeatureAction action)
        {
            switch (action)
            {
                case FeatureAction.Other:
                case FeatureAction.Add:
                    return GetUniqueNameForAdd(existingNames, candidateName);
                default:
                    return GetUniqueNameForPaste(existingNames, candidateName);
            }
        }

        private static String GetUniqueNameForAdd(IEnumerable<String> existingNames, String candidateName)
        {
            String prefix;
            Int32 startIndex;
            GetPrefixAndNextTerminatingNumber(candidateName, out prefix, out startIndex);
            return GetUniqueName(existingNames, prefix, startIndex);
        }

        private static Boolean GetPrefixAndNextTerminatingNumber(String str, out String prefix, out Int32 nextTerminatingNumber)
        {
            var result = SplitPrefixAndNumber(str, out prefix, out nextTerminatingNumber);
            if (result)
                nextTerminatingNumber++;
            else
                nextTerminatingNumber = 1;
            return result;
        }

        private static Boolean SplitPrefixAndNumber(String str, out String prefix, out Int32 num)
        {
            var result = str.TryGetTerminatingNumber(out num);
            if (result)
                prefix = str.Substring(0, str.Length - num.ToString().Length);
            else
                prefix = str;
            return result;
        }

        private static String GetUniqueNameForPaste(IEnumerable<String> existingNames, String candidateName)
        {
            String prefix;
            Int32 startIndex;
            GetPrefixAndNextTerminatingNumber(candidateName, out prefix, out startIndex);

            var CopyString = "Copy";
            if (prefix.EndsWith(CopyString, true, CultureInfo.InvariantCulture))
            {
                if (startIndex == 1)
                    startIndex++;
            }
            else
                prefix = candidateName + CopyString;

            if (!existingNames.Contains(prefix, true))
                return prefix;

            return GetUniqueName(existingNames, prefix, startIndex);
        }

        private static String GetUniqueName(IEnumerable<String> existingNames, String candidateName, Int32 startIndex)
        {
            var result = candidateName + startIndex++;
            while (existingNames.Contains(result, true))
                result = candidateName + startIndex++;
            return result;
        }

        public static FeatureChain[] GetReentrantPaths(this IFeatureGroup group, out Boolean groupIsProtected)
        {
            IFeatureGroup[] groups;
            return group.GetReentrantPaths(out groupIsProtected, out groups);
        }

        public static FeatureChain[] GetReentrantPaths(this IFeatureGroup group, out Boolean groupIsProtected, out IFeatureGroup[] childGroups)
        {
            var previousAutoDecline = false;
            var modifiedAutoDecline = SetPasswordProviderAutoDecline(group, true, out previousAutoDecline);

            try
            {
                var features = group.GetFeatures();
                groupIsProtected = features == null;
                if (groupIsProtected)
                {
                    childGroups = new IFeatureGroup[0];
                    return new FeatureChain[0];
                }

                childGroups = features.OfType<IFeatureGroup>().ToArray();
                return CreateFeatureChains(features);
            }
            finally
            {
                if (modifiedAutoDecline)
                    SetPasswordProviderAutoDecline(group, previousAutoDecline, out previousAutoDecline);
            }
        }

        private static FeatureChain[] CreateFeatureChains(IFeature[] features)
        {
            var result = new List<FeatureChain>();
            foreach (var f in features)
            {
                var chains = CreateClosedFeatureChains(f);
                result.AddRange(chains);
            }
            return result.Distinct().ToArray();
        }

        private static IEnumerable<FeatureChain> CreateClosedFeatureChains(IFeature feature)
        {
            foreach (var socket in GetSynchronousSockets(feature))
            {
                var partialChain = new FeatureChain();
                var link = new FeatureChainLink{Feature = feature, Socket= socket};
                partialChain.Add(link);
                foreach (var chain in ExtendChainFromSocket(partialChain, socket))
                    yield return chain;
            }
        }

        private static IEnumerable<FeatureChain> ExtendChainFromSocket(FeatureChain chain, ISocket fromSocket)
        {
            var plugs = fromSocket.GetPlugs();
            if (plugs.Length == 0)
                yield break;

            var plugCount = plugs.Length - 1;
            for (var i = 0; i < plugCount; i++)
            {
                var newChain = chain.Clone() as FeatureChain;
                foreach (var extendedChain in ExtendChainToPlug(newChain, plugs[i]))
                    yield return extendedChain;
            }

            if (plugCount < 0)
                yield break;

            foreach (var extendedChain in ExtendChainToPlug(chain, plugs[plugCount]))
                yield return extendedChain;
        }

        private static IEnumerable<FeatureChain> ExtendChainToPlug(FeatureChain chain, IPlug toPlug)
        {
            var feature = toPlug.Host;
            if (feature == null)
                yield break;
        
            var link = new FeatureChainLink { Plug= toPlug, Feature= feature };
            var extended = chain.Add(link);

            if (chain.IsClosed)
            {
                yield return chain;
                yield break;
            }

            if (!extended)
                yield break;

            var sockets = GetSynchronousSockets(feature).ToArray();
            var socketCount = sockets.Length - 1;
            for (var i = 0; i < socketCount; i++)
            {
                var socket = sockets[i];
                var newChain = chain.Clone() as FeatureChain;
                newChain.Links.Last().Socket = socket;
                foreach (var extendedChain in ExtendChainFromSocket(newChain, socket))
                    yield return extendedChain;
            }

            if (socketCount < 0)
                yield break;

            var lastSocket = sockets[socketCount];
            chain.Links.Last().Socket = lastSocket;
            foreach (var extendedChain in ExtendChainFromSocket(chain, lastSocket))
                yield return extendedChain;
        }

        private static IEnumerable<ISocket> GetSynchronousSockets(IFeature feature)
        {
            return feature.GetSockets().Where(s => !s.UseMultithreading);
        }

        private static Boolean SetPasswordProviderAutoDecline(IFeatureGroup group, Boolean newValue, out Boolean previousValue)
        {
            var result = previousValue = false;
            var passwordRequester = group as IPasswordRequester;
            if (passwordRequester != null)
            {
                var provider = passwordRequester.GetPasswordProvider();
                if (provider != null)
                {
                    result = true;
                    previousValue = provider.AutoDecline;
                    provider.AutoDecline = newValue;
                }
            }

            return result;
        }

        public static IInterruptFacilitator FindFacilitator(this IFeatureGroup group)
        {
            if (group == null)
                return null;

            var list = new List<IInterruptFacilitator>();
            var facilitator = group as IInterruptFacilitator;
            if (facilitator != null)
                list.Add(facilitator);

            var parent = group.Parent;
            while (parent != null)
            {
                var candidate = Feature.FindInFeatureHierarchy<IInterruptFacilitator>(parent);
                if (candidate != null)
                    list.Add(candidate);
                if (candidate is IFeatureGroup)
                    parent = ((IFeatureGroup) candidate).Parent;
                else
                    parent = parent.Parent;
            }

            var result = list.FirstOrDefault(f2 => f2.Secured);
            result = result ?? list.LastOrDefault(f2 => f2.GetType().GetCustomAttributes<RemoteGroupGatewayAttribute>(false).Any());
            if (result != null && ReferenceEquals(result, list.Last()))
                result = list.Take(list.Count - 1).LastOrDefault(f2 => f2.GetType().GetCustomAttributes<RemoteGroupGatewayAttribute>(false).Any()) ?? result;
            result = result ?? list.LastOrDefault();
            return result;
        }
    }
}
