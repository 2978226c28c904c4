using System;
using System.Linq;
using System.Reflection;
using DALLETRA.Events;
using DALLETRA.Extensions;

namespace DALLETRA.TransformFramework.Features
{
    /// <summary>
    /// A utility base class for <see cref="Transform"/>s that support multiple input types, so will not inherit
    /// from the <see cref="TypedTransform{TData}"/> class.
    /// </summary>
    [Serializable]
    public abstract class MultipleInputTypeTransform : Transform
    {
        #region Constructors

        /// <summary>
        /// Instantiates a new <see cref="MultipleInputTypeTransform"/>.
        /// </summary>
        public MultipleInputTypeTransform()
        {
        }

        /// <summary>
        /// Instantiates a new <see cref="MultipleInputTypeTransform"/> with the provided name.
        /// </summary>
        /// <param name="name">The name of the transform.</param>
        public MultipleInputTypeTransform(string name) : base(name)
        {
        }

        #endregion

        /// <summary>
        /// Adds all the user defined plugs in addition to the default <see cref="InterruptPlug"/> plug.
        /// </summary>
        protected override void AddDefaultPlugs()
        {
            // The base plugs, including the InterruptPlug, are added first, so user plugs follow
            // them.
            base.AddDefaultPlugs();
            AddMultipleInputTypePlugs();
        }

        private void AddMultipleInputTypePlugs()
        {
            // An empty array adds no extra plugs. Each plug's index is its zero-based position in
            // this array.
            var plugInfos = GetPlugInfos();

            for (int i = 0; i < plugInfos.Length; i++)
            {
                // The same index is later handed to ReceiveInput, which is how a derived class
                // tells its inputs apart.
                plugInfos[i].AddPlug(this, i);
            }
        }

        #region Utility Methods

        /// <summary>
        /// When overridden in a derived class, provides an array of <see cref="PlugInfo"/>s that describe
        /// the input data plugs of the <see cref="Transform"/>.
        /// </summary>
        /// <returns>An array of <see cref="PlugInfo"/>s.</returns>
        protected abstract PlugInfo[] GetPlugInfos();

        #endregion

        #region Input Receiving / Execution Methods

        /// <summary>
        /// Called when an input is signalled with data.
        /// </summary>
        /// <typeparam name="TData">The input data type.</typeparam>
        /// <param name="data">The data being recevied.</param>
        /// <param name="index">The index of the input through which the data was received.</param>
        /// <remarks>
        /// This method is thread-safe.
        /// </remarks>
        protected abstract void ReceiveInput<TData>(TData data, int index);

        #endregion

        #region Plug Info Support

        /// <summary>
        /// A base class for classes that assist in setting up polymorphic input plugs and their associated data.
        /// </summary>
        protected abstract class PlugInfo
        {
            /// <summary>
            /// When overridden in a derived class, adds the input plug represented by the current instance
            /// to the specified <see cref="Transform"/>.
            /// </summary>
            /// <param name="transform">The transform to which the plug should be added.</param>
            /// <param name="index">The index of the input.</param>
            public abstract void AddPlug(MultipleInputTypeTransform transform, int index);

            #region Static Members

            /// <summary>
            /// Creates a new <see cref="PlugInfo"/> instance for the specified type.
            /// </summary>
            /// <param name="name">The name of the plug.</param>
            /// <param name="dataType">The type of data that the plug can handle.</param>
            /// <returns>A <see cref="PlugInfo"/> instance for the provided type.</returns>
            public static PlugInfo Create(string name, Type dataType)
            {
                // MakeGenericMethod turns the runtime Type into TData so each plug gets a strongly
                // typed handler. A type that cannot be a generic argument makes this throw
                // ArgumentException.
                var typedGetPlugInfoMethod = s_createPlugInfoMethod.MakeGenericMethod(dataType);
                // The method is static, so Invoke takes a null target. An exception thrown inside
                // CreatePlugInfo arrives wrapped in TargetInvocationException.
                return (PlugInfo)typedGetPlugInfoMethod.Invoke(null, new object[] {name});
            }

            private static PlugInfo CreatePlugInfo<TData>(string name)
            {
                // This is built inside PlugInfo because Name has a private setter, which
                // PlugInfo<TData> cannot assign itself.
                return new PlugInfo<TData>()
                {
                    Name = name
                };
            }

            /// <summary>
            /// The method is found by its name string. Renaming CreatePlugInfo leaves this null,
            /// and Create then throws NullReferenceException.
            /// </summary>
            private static readonly MethodInfo s_createPlugInfoMethod =
                typeof(PlugInfo).GetMethod("CreatePlugInfo", BindingFlags.Static | BindingFlags.NonPublic);

            #endregion

            /// <summary>
            /// Gets a user-readable name for the plug.
            /// </summary>
            public string Name { get; private set; }
        }

        /// <summary>
        /// A utility class for assisting in setting up polymorphic input plugs and their associated data.
        /// </summary>
        /// <typeparam name="TData">The data type to be handled by the plug.</typeparam>
        private class PlugInfo<TData> : PlugInfo
        {
            /// <summary>
            /// Adds the input plug represented by the current instance to the specified <see cref="Transform"/>.
            /// </summary>
            /// <param name="transform">The transform to which the plug should be added.</param>
            /// <param name="index">The index of the input.</param>
            public override void AddPlug(MultipleInputTypeTransform transform, int index)
            {
                // The plug is registered under the name GetUniqueConnectorName returns, which need
                // not equal Name.
                var uniqueName = transform.GetUniqueConnectorName(Name);
                // The method group binds to ReceiveInput<TData>, so received data keeps its static
                // type.
                transform.AddPlug<TData>(uniqueName, transform.ReceiveInput, index);
            }
        }

        #endregion
    }
}
