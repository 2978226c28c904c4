/*
 * Defines the untyped counterpart of the generic data project. The same four overrides build an
 * entry plug, an exit socket, an input socket and an output plug by name, and the two plugs are
 * wired to the inherited Enter and Exit handlers.
 */
using System;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.Projects
{
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_Project", DescriptionKey = "Description_Project")]
    public class Project : ProjectBase
    {
        public Project()
        {

        }
        public Project(string name)
            : base(name)
        {
        }
        public Project(string name, IFeature[] features)
            : base(name, features)
        {
        }

        protected override IPlug CreateEntryPoint(string name)
        {
            return CreatePlug(name, new GenericEventHandler(Enter));
        }

        protected override ISocket CreateExitPoint(string name)
        {
            return CreateSocket(name);
        }

        protected override ISocket CreateInput(string name)
        {
            // Unlike the entry and exit points, the input and output are built through the shared
            // connector factory.
            return FactoryProvider.GetConnectorFactory().CreateSocket(name, "Entry");
        }

        protected override IPlug CreateOutput(string name)
        {
            return FactoryProvider.GetConnectorFactory().CreatePlug(name, "Exit", new GenericEventHandler(Exit));
        }
    }
}
