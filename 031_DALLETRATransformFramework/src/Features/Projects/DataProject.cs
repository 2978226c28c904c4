/*
 * Defines a generic project feature whose boundary connectors carry typed data: TIn on the way in
 * and TOut on the way out. Each override builds one connector by name, and the entry point and the
 * input are typed to TIn while the exit point and the output are typed to TOut.
 */
using System;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Projects
{
	[Serializable]
	[Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_DataProject", DescriptionKey = "Description_DataProject")]
	[GenericParameter("TIn", typeof (TextResources), "GPD_DataProject_TIn")]
	[GenericParameter("TOut", typeof (TextResources), "GPD_DataProject_TOut")]
	public class DataProject<TIn, TOut> : ProjectBase
	{
		public DataProject()
		{

		}
		public DataProject(string name)
			: base(name)
		{
		}
		public DataProject(string name, IFeature[] features)
			: base(name, features)
		{
		}

	    protected override IPlug CreateEntryPoint(string name)
		{
            // Incoming TIn data on this plug is handed to the inherited EnterData handler, closed
            // over TIn.
            return CreatePlug<TIn>(name, new GenericEventHandler<TIn>(EnterData<TIn>));
		}

		protected override ISocket CreateExitPoint(string name)
		{
			return CreateSocket<TOut>(name);
		}

		protected override ISocket CreateInput(string name)
		{
            // The input and output come from the shared connector factory rather than the
            // inherited CreatePlug and CreateSocket helpers.
            return FactoryProvider.GetConnectorFactory().CreateSocket<TIn>(name, "Entry");
		}

		protected override IPlug CreateOutput(string name)
		{
            return FactoryProvider.GetConnectorFactory().CreatePlug<TOut>(name, "Exit", 
                new GenericEventHandler<TOut>(ExitData<TOut>));
		}
	}
}
