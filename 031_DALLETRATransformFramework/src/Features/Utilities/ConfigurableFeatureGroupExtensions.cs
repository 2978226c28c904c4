using System;
using System.Linq;
using System.Reflection;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Utilities
{
    /// <summary>
    /// Provides utility methods for interacting with a <see cref="IConfigurableFeatureGroup"/> feature.
    /// </summary>
    public static class ConfigurableFeatureGroupExtensions
    {
        /// <summary>
        /// The default name of the plug the supplied <paramref name="group"/>'s inner sockets will deposit Signals to.
        /// </summary>
        private static readonly string s_inputName = TextResources.ConfigFG_BaseInputName;
        /// <summary>
        /// The default name of the socket the supplied <paramref name="group"/>'s inner plugs will trigger Signals from.
        /// </summary>
        private static readonly string s_outputName = TextResources.ConfigFG_BaseOutputName;
        /// <summary>
        /// Private generic helpers are looked up by name through reflection, so renaming
        /// AddDataPlug or AddDataSocket breaks the Type-based overloads at run time.
        /// </summary>
        private static readonly MethodInfo s_addDataPlugMethod = typeof(ConfigurableFeatureGroupExtensions).GetMethod("AddDataPlug", BindingFlags.Static | BindingFlags.NonPublic);
        private static readonly MethodInfo s_addDataSocketMethod = typeof(ConfigurableFeatureGroupExtensions).GetMethod("AddDataSocket", BindingFlags.Static | BindingFlags.NonPublic);

        #region Add plug/socket methods.

        /// <summary>
        /// Adds a new gateway <see cref="IPlug"/> to the supplied <paramref name="group"/>'s outer boundary
        /// that will deposit Signals into the implementing feature group's <see cref="IConfigurableFeatureGroup.InnerSockets"/>.
        /// </summary>
        /// <param name="group">The <see cref="IConfigurableFeatureGroup"/> to add the plug to.</param>
        /// <returns>A new gateway <see cref="IPlug"/>. N.B. You will need to give this a non-null data type before it will become a Data plug.</returns>
        /// <remarks>The returned <see cref="IPlug"/> will be named in the form "Input{n}".</remarks>
        public static IPlug AddGatewaySignalPlug(this IConfigurableFeatureGroup group)
        {
            return AddConnector(group, s_inputName, n => group.AddGatewayPlug(n), n => group.GetPlug(n));
        }

        /// <summary>
        /// Adds a new gateway <see cref="IPlug"/> to the supplied <paramref name="group"/>'s outer boundary
        /// that will deposit Signals of type <paramref name="dataType"/> into the implementing feature group's
        /// <see cref="IConfigurableFeatureGroup.InnerSockets"/>.
        /// </summary>
        /// <param name="group">The <see cref="IConfigurableFeatureGroup"/> to add the plug to.</param>
        /// <param name="dataType">The type of the Data that will flow over the new plug.</param>
        /// <returns>A new gateway <see cref="IPlug"/>.</returns>
        /// <remarks>The returned <see cref="IPlug"/> will be named in the form "Input{n}".</remarks>
        public static IPlug AddGatewayDataPlug(this IConfigurableFeatureGroup group, Type dataType)
        {
            // MakeGenericMethod throws if dataType is null. Exceptions from the helper come back
            // wrapped in a TargetInvocationException.
            MethodInfo makeGenericMethod = s_addDataPlugMethod.MakeGenericMethod(dataType);
            return (IPlug)makeGenericMethod.Invoke(null, new object[] { group });
        }

        /// <summary>
        /// Adds a new gateway <see cref="IPlug"/> to the supplied <paramref name="group"/>'s outer boundary
        /// that will trigger <typeparamref name="T"/> Data into the implementing feature group's <see cref="IConfigurableFeatureGroup.InnerSockets"/>.
        /// </summary>
        /// <typeparam name="T">The <see cref="Type"/> of the Data that will flow over the new plug.</typeparam>
        /// <param name="group">The <see cref="IConfigurableFeatureGroup"/> to add the plug to.</param>
        /// <returns>A new gateway <see cref="IPlug"/>.</returns>
        /// <remarks>
        /// Type conversion is taken advantage from the <see cref="IPlug"/>'s upstream <see cref="ISocket"/> connector.
        /// If the <see cref="ISocket"/> data type is not consumable by the supplied <paramref name="group"/>'s <see cref="IConfigurableFeatureGroup.InnerSockets"/>
        /// then the "data" flowing through the bus will be Signal (null).<br/>
        /// The returned <see cref="IPlug"/> will be named in the form "Input{n}".
        /// </remarks>
        private static IPlug AddDataPlug<T>(IConfigurableFeatureGroup group)
        {
            return AddConnector(group, s_inputName, n => group.AddGatewayPlug<T>(n), n => group.GetPlug(n));
        }

        /// <summary>
        /// Adds a new gateway <see cref="ISocket"/> to the supplied <paramref name="group"/>'s outer boundary
        /// that will trigger Signals from the implementing feature group's <see cref="IConfigurableFeatureGroup.InnerPlugs"/>.
        /// </summary>
        /// <param name="group">The <see cref="IConfigurableFeatureGroup"/> to add the socket to.</param>
        /// <returns>A new gateway <see cref="ISocket"/>. N.B. You will need to give this a non-null data type before it will become a Data socket.</returns>
        /// <remarks>The returned <see cref="ISocket"/> will be named in the form "Output{n}".</remarks>
        public static ISocket AddGatewaySignalSocket(this IConfigurableFeatureGroup group)
        {
            return AddConnector(group, s_outputName, n => group.AddGatewaySocket(n), n => group.GetSocket(n));
        }

        /// <summary>
        /// Adds a new gateway <see cref="ISocket"/> to the supplied <paramref name="group"/>'s outer boundary
        /// that will trigger Signals of type <paramref name="dataType"/> from the implementing feature group's
        /// <see cref="IConfigurableFeatureGroup.InnerPlugs"/>.
        /// </summary>
        /// <param name="group">The <see cref="IConfigurableFeatureGroup"/> to add the plug to.</param>
        /// <param name="dataType">The type of the Data that will flow over the new socket.</param>
        /// <returns>A new gateway <see cref="ISocket"/>.</returns>
        /// <remarks>The returned <see cref="ISocket"/> will be named in the form "Output{n}".</remarks>
        public static ISocket AddGatewayDataSocket(this IConfigurableFeatureGroup group, Type dataType)
        {
            // MakeGenericMethod throws if dataType is null. Exceptions from the helper come back
            // wrapped in a TargetInvocationException.
            MethodInfo makeGenericMethod = s_addDataSocketMethod.MakeGenericMethod(dataType);
            return (ISocket)makeGenericMethod.Invoke(null, new object[] { group });
        }

        /// <summary>
        /// Adds a new gateway <see cref="ISocket"/> to the supplied <paramref name="group"/>'s outer boundary
        /// that will trigger <typeparamref name="T"/> Data from the implementing feature group's <see cref="IConfigurableFeatureGroup.InnerPlugs"/>.
        /// </summary>
        /// <typeparam name="T">The <see cref="Type"/> of the Data that will flow over the new socket.</typeparam>
        /// <param name="group">The <see cref="IConfigurableFeatureGroup"/> to add the socket to.</param>
        /// <returns>A new gateway <see cref="ISocket"/>.</returns>
        /// <remarks>
        /// Type conversion is taken advantage from the <see cref="ISocket"/>'s downstream <see cref="IPlug"/> connector.
        /// If the <see cref="IPlug"/> data type is not consumable by the <see cref="ISocket"/> then the "data" flowing through the bus will be
        /// Signal (null).<br/>
        /// The returned <see cref="ISocket"/> will be named in the form "Output{n}"..
        /// </remarks>
        private static ISocket AddDataSocket<T>(IConfigurableFeatureGroup group)
        {
            return AddConnector(group, s_outputName, n => group.AddGatewaySocket<T>(n), n => group.GetSocket(n));
        }
        #endregion

        /// <summary>
        /// Adds a new connector and gets it using the supplied <paramref name="addFunc"/> and <paramref name="getFunc"/>.
        /// </summary>
        /// <remarks>
        /// This method is needed for Plugs and Sockets due to how they are defined - they do not have a useful common interface.
        /// </remarks>
        private static T AddConnector<T>(IConfigurableFeatureGroup group, string baseName, Func<string, bool> addFunc, Func<string, T> getFunc)
            where T: IConnector
        {
            // The loop retries until addFunc accepts a name, and it has no upper bound. The index
            // carries on from the last rejected candidate. For example, a base of "Input" with
            // Input1 and Input2 taken tries Input3 first.
            bool added = false;
            int baseIndex = 1;
            string newName = null;
            while (!added)
            {
                newName = GetCandidateConnectorName(baseName, ref baseIndex, group);
                added = addFunc(newName);
            }
            // The connector is fetched again by name, because addFunc reports only success or
            // failure.
            return getFunc(newName);
        }

        /// <summary>
        /// Gets a non-conflicting <see cref="IConnector.UserName"/>.
        /// </summary>
        /// <param name="baseName">The first part of the name.</param>
        /// <param name="baseIndex">The starting point for the index part of the name.</param>
        /// <param name="group">The group whose existing connector names must not be reused.</param>
        /// <returns>A name that no connector of the <paramref name="group"/> uses.</returns>
        private static string GetCandidateConnectorName(string baseName, ref int baseIndex, IConfigurableFeatureGroup group)
        {
            // Existing names are re-read on every call, so a connector added between retries is
            // taken into account.
            var existingNames = group.GetConnectors().Select(c => c.UserName);
            string newName;
            do
            {
                // The post-increment leaves baseIndex one past the returned name. A retry
                // therefore never offers the same name again.
                newName = string.Format("{0}{1}", baseName, baseIndex++);
            } while (existingNames.Contains(newName));
            return newName;
        }

        /// <summary>
        /// Removes all plugs and sockets from the supplied <paramref name="group"/> which are not connected to anything.
        /// </summary>
        /// <param name="group">The <see cref="IConfigurableFeatureGroup"/> to trim.</param>
        public static void Trim(this IConfigurableFeatureGroup group)
        {
            // Inner sockets that are not connected to any plugs.
            var unConnectedInnerSockets =
                group.InnerSockets
                    .Where(s => !s.GetPlugs().Any())
                    .Select(s => (IConnector)group.GetProxyConnector(s));
            // Outer proxies are checked for connections of their own. Inner connectors are mapped
            // to their outer proxies, so both sides point at the same connector.
            var unConnectedInnerSocketProxies = group.InnerSocketProxies
                    .Where(p => !p.GetSockets().Any());
            // Inner plugs that are not connected to any sockets.
            var unConnectedInnerPlugs =
                group.InnerPlugs
                    .Where(p => !p.GetSockets().Any())
                    .Select(p => (IConnector)group.GetProxyConnector(p));
            var unConnectedInnerPlugProxies = group.InnerPlugProxies
                .Where(s => !s.GetPlugs().Any());

            // The same connector can match both an inner check and a proxy check, so duplicates
            // are removed before exclusion.
            group.Exclude(unConnectedInnerSockets
                .Concat(unConnectedInnerSocketProxies.Cast<IConnector>())
                .Concat(unConnectedInnerPlugs)
                .Concat(unConnectedInnerPlugProxies.Cast<IConnector>())
                .Distinct()
                .ToArray());
        }
    }
}
