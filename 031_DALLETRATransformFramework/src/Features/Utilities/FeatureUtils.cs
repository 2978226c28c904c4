using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DALLETRA.Extensions;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.Utilities
{
    /// <summary>
    /// Provides helper methods and fields useful in the various operations related to <see cref="IFeature"/> instances.
    /// </summary>
    public static class FeatureUtils
    {
        /// <summary>
        /// Set once in the static constructor and read by IsValidFeatureName, which rejects longer
        /// names.
        /// </summary>
        private static int s_maxNameLength;

        /// <summary>
        /// Maps each template name to the last index handed out; replaced wholesale by
        /// ResetDefaultNames.
        /// </summary>
        private static Dictionary<string, int> s_featureIndexes;
        /// <summary>
        /// Caches template names per type so attribute reflection runs once per type.
        /// </summary>
        private static Dictionary<Type, string> s_templateNames = new Dictionary<Type, string>();

        /// <summary>
        /// Matches any non-word character, so the replacement keeps only letters, digits and
        /// underscores.
        /// </summary>
        private static readonly string s_alphanumericPattern = "[\\W]";

        private static readonly object s_lockObj = new object();

        static FeatureUtils()
        {
            // Must run before any CreateDefaultName call, which locks on this dictionary and would
            // fail on null.
            ResetDefaultNames();

            s_maxNameLength = GetMaximumFeatureNameLength();
        }
        
        /// <summary>
        /// Keeps a feature name short enough that name plus project extension fits a 260-character
        /// Windows path; a four-letter extension gives 260 - 5 = 255.
        /// </summary>
        private static int GetMaximumFeatureNameLength()
        {
            // this ensures that .mi2proj is included in the final length
            string guard = string.Format(".{0}", ProjectExtensions.ProjectFileExtension);

            // 260 is the maximum file path length on a Windows machine
            return 260 - guard.Length;
        }

        /// <summary>
        /// Generates a default name suitable for the specified <see cref="IFeature"/> type.
        /// </summary>
        /// <param name="featureType">The <see cref="Type"/> for which a default name is to be generated.</param>
        /// <returns>A unique, valid name.</returns>
        /// <remarks>
        /// This method relies on the <see cref="FeatureAttribute"/> for its <see cref="Type.Name"/>.
        /// If none is given, or the specified value is <see langword="null"/>, or is empty, or contains
        /// only white space characters, then the simple name of the <see cref="Type"/> is used instead.
        /// <para>
        /// In either case, a value out of sequence is generated if other features have already been
        /// instantiated with the same name derived for the specified <paramref name="featureType"/>.
        /// </para>
        /// </remarks>
        public static string CreateDefaultName(Type featureType)
        {
            string name = GetTemplateName(featureType);
            int value;

            // Locking on the dictionary instance means a concurrent ResetDefaultNames swaps in a
            // new instance that this lock does not cover.
            lock(s_featureIndexes)
            {
                // The first request for a name starts at zero, so the first generated name ends in
                // 1, e.g. "Filter1", then "Filter2".
                if(!s_featureIndexes.ContainsKey(name)) s_featureIndexes[name] = 0;

                value = s_featureIndexes[name] + 1;
                s_featureIndexes[name] = value;

                return string.Format("{0}{1}", name, value);
            }
        }

        /// <summary>
        /// Resets the sequence of default names calculated for each <see cref="IFeature"/> type.
        /// </summary>
        /// <seealso cref="CreateDefaultName(Type)"/>
        public static void ResetDefaultNames()
        {
            s_featureIndexes = new Dictionary<string, int>();
        }

        /// <summary>
        /// Gets the name to be used in templated instantiations of <see cref="IFeature"/> types.
        /// </summary>
        /// <param name="featureType">The <see cref="Type"/> for which a template name is to be determined.</param>
        /// <returns>A valid name.</returns>
        /// <remarks>
        /// This method relies on the <see cref="FeatureAttribute"/> for its <see cref="Type.Name"/>.
        /// If none is given, or the specified value is <see langword="null"/>, or is empty, or contains
        /// only white space characters, or contains non-alphanumeric characters, then the simple
        /// name of the <see cref="Type"/> is used instead.
        /// </remarks>
        public static string GetTemplateName(Type featureType)
        {
            string name;

            // The cache is read and written without a lock, so concurrent first calls for one type
            // may both compute the name; each writes the same value.
            if(!s_templateNames.TryGetValue(featureType, out name))
            {
                var featureAttribute = featureType.GetCustomAttributes(true).OfType<FeatureAttribute>().FirstOrDefault();

                if(featureAttribute != null)
                {
                    name = featureAttribute.TemplateName;

                    // An attribute name that is null or not alphanumeric falls back to the type's
                    // simple name.
                    if(name == null || !name.IsAlphanumeric(false))
                    {
                        name = featureType.Name;
                    }
                }
                else
                {
                    name = featureType.Name;
                }

                // Strips characters such as the backtick in generic type names, e.g. "List`1"
                // becomes "List1".
                EnsureAlphanumeric(ref name);

                s_templateNames[featureType] = name;
            }

            return name;
        }

        private static void EnsureAlphanumeric(ref string value)
        {
            value = Regex.Replace(value, s_alphanumericPattern, string.Empty);
        }

        /// <summary>
        /// Determines whether the specified <see cref="String"/> constitutes a valid <see cref="IFeature"/> name.
        /// </summary>
        /// <param name="name">The name to be verified.</param>
        /// <param name="throwOnInvalid">Whether to throw an <see cref="ArgumentException"/> if the given <paramref name="name"/> is invalid, or return <see langword="false"/>.</param>
        /// <param name="validName">The valid name, if present, does not contain any whitespace because it is trimmed.</param>
        /// <returns><see langword="True"/>, if the given <paramref name="name"/> is valid; <see langword="false"/>, if it is invalid and <paramref name="throwOnInvalid"/> is <see langword="false"/>, or an <see cref="ArgumentException"/> if it is invalid and <paramref name="throwOnInvalid"/> is <see langword="true"/>.</returns>
        /// <remarks>A <see cref="IFeature"/> name is always defined as an alphanumeric string, neither null nor empty.  Whitespace is removed.</remarks>
        public static bool IsValidFeatureName(string name, bool throwOnInvalid, out string validName)
        {
            // All whitespace is removed, not only at the ends, so "My Feature" validates as
            // "MyFeature".
            string trimmed = (name == null ? null : name.ExceptWhitespace());

            if(!string.IsNullOrEmpty(trimmed) && trimmed.IsAlphanumeric(false) 
                && trimmed.Length <= s_maxNameLength)
            {
                validName = trimmed;
                return true;
            }

            validName = null;

            if(throwOnInvalid)
            {
                // The message says "fewer than", but a name exactly s_maxNameLength long is
                // accepted.
                throw new ArgumentException(string.Format("The name must be neither null nor empty, and fewer than {0} alphanumeric characters in length.", s_maxNameLength), "name");
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specified <see cref="String"/> constitutes a valid <see cref="ISocket"/> or <see cref="IPlug"/> name.
        /// </summary>
        /// <param name="name">The name to be verified.</param>
        /// <param name="throwOnInvalid">Whether to throw an <see cref="ArgumentException"/> if the given <paramref name="name"/> is invalid.</param>
        /// <param name="validName">The valid name, with all whitespace trimmed, if present.</param>
        /// <remarks>A <see cref="ISocket"/> or <see cref="IPlug"/> name is always defined as an alphanumeric string including underscores and periods, neither null nor empty.</remarks>
        public static void IsValidConnectorName(string name, bool throwOnInvalid, out string validName)
        {
            string trimmed = (name == null ? null : name.ExceptWhitespace());

            if(!string.IsNullOrEmpty(trimmed))
            {
                validName = trimmed;
                return;
            }

            validName = null;

            if(throwOnInvalid)
            {
                throw new ArgumentException("The name must be neither null nor empty and contain only alphanumeric characters and periods.");
            }
        }

        /// <summary>
        /// Allows for an isolated clone of supplied <paramref name="target"/> to be made.
        /// </summary>
        /// <typeparam name="T">The <see cref="Type"/> of the <see cref="IFeature"/>.</typeparam>
        /// <param name="target">The instance to be cloned.</param>
        /// <returns>A discrete instance of <see cref="IFeature"/> type <typeparamref name="T"/>.</returns>
        /// <remarks>This method ensures all connections to the supplied <paramref name="target"/> are preserved.</remarks>
        public static T Clone<T>(this T target)
            where T : IFeature
        {
            // One global lock serialises every clone, because the target is detached and
            // reattached during the copy.
            lock(s_lockObj)
            {
                // Connection numbers are captured before detaching so the original ordering can be
                // restored afterwards.
                var connections = from connection in target.GetConnections()
                                  select new { connection.ConnectionNumber, Connection = connection };

                var orderedConnections = (from connection in connections
                                          orderby connection.ConnectionNumber
                                          select connection).ToArray();

                IFeatureGroup parent = target.Parent;

                // The feature is detached first so serialisation copies only it and not the
                // features it is wired to.
                if(parent == null)
                {
                    target.Disconnect();
                }
                else
                {
                    parent.Remove(target);
                }

                // The clone is taken while the target is detached, so the clone carries no
                // connections.
                T clonedTarget;
                try
                {
                    clonedTarget = SerializationUtil.Clone((T)target);
                }
                finally
                {
                    if(parent != null)
                    {
                        // Adds the original back to its group; the clone is not added anywhere.
                        parent.Add(target);
                    }

                    // Reconnecting in ascending connection-number order and then reassigning each
                    // number restores the original numbering on the target.
                    foreach(var connection in orderedConnections)
                    {
                        ISocket socket = connection.Connection.Socket;
                        IPlug plug = connection.Connection.Plug;
                        socket.Connect(plug);
                        connection.Connection.ConnectionNumber = connection.ConnectionNumber;
                    }
                }

                return clonedTarget;
            }
        }
    }
}
