using System;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Projects
{

    /// <summary>
    /// Project type that accepts data from the input socket
    /// and transfers the data through to the output plug.
    /// </summary>
    [Serializable]
    [GenericParameter("T", typeof(TextResources), "GPD_DataOutputProject_T")]
    [DALLETRA.TransformFramework.Attributes.Feature(
        UserFacing = true,
        TemplateNameKey = "Template_DataOutputProject",
        DescriptionKey = "Description_DataOutputProject",
        ResourceType = typeof(TextResources)
    )]
    public class DataOutputProject<T> : ProjectBase
    {
        /// <summary>
        /// Constructs a new instance of <see cref="DataOutputProject{T}"/>
        /// using the default name.
        /// </summary>
        public DataOutputProject()
            : base()
        {
        }

        /// <summary>
        /// Constructs a new instance of <see cref="DataOutputProject{T}"/>
        /// using the specified instance name.
        /// </summary>
        /// <param name="name">The name of the project instance</param>
        public DataOutputProject(
            string name)
            : base(name)
        {
        }

        /// <summary>
        /// Constructs a new instance of <see cref="DataOutputProject{T}"/>
        /// using the specified instance name and specified collection of features.
        /// </summary>
        /// <param name="name">The name of the project instance</param>
        /// <param name="features">The sub-features of the project</param>
        public DataOutputProject(
            string name,
            IFeature[] features)
            : base(name, features)
        {
        }

        /// <summary>
        /// Creates the entrypoint of the project instance.
        /// </summary>
        /// <param name="name">Specified instance name</param>
        protected override IPlug CreateEntryPoint(string name)
        {
            // The entry point is a plug, not a socket. Its untyped handler sends incoming events
            // to Enter regardless of T.
            return CreatePlug(name, new GenericEventHandler(Enter));
        }

        /// <summary>
        /// Creates a new exit socket.
        /// </summary>
        protected override ISocket CreateExitPoint(string name)
        {
            // Unlike the input, the exit socket is typed to T, so a connection to the exit must
            // carry T.
            return this.CreateSocket<T>(name);
        }

        /// <summary>
        /// Creates a new input socket.
        /// </summary>
        protected override ISocket CreateInput(string name)
        {
            // The input socket comes untyped from the shared connector factory, so it accepts data
            // regardless of T. Only the exit and output sides depend on T.
            return FactoryProvider.GetConnectorFactory().CreateSocket(name, "Entry");
        }

        /// <summary>
        /// Create a new output Plug.
        /// </summary>
        protected override IPlug CreateOutput(string name)
        {
            // The output plug is typed to T and passes its data to ExitData<T>, so data leaving
            // through it is handled as T.
            return FactoryProvider.GetConnectorFactory().CreatePlug<T>(
                name, "Exit", new GenericEventHandler<T>(this.ExitData<T>));
        }
    }
}
