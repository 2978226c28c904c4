using System;
using DALLETRA.Units;
using DALLETRA.Filters;
using DALLETRA.Resources;
using DALLETRA.Extensions;
using DALLETRA.TypeBrowser;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Attributes;

namespace DALLETRA.TransformFramework.Features.Projects
{
	/// <summary>
	/// Class implementing the Data Input Project.
	/// </summary>
	/// <typeparam name="T">Type of data.</typeparam>
	[Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_DataInputProject", DescriptionKey = "Description_DataInputProject")]
	[Serializable]
	[GenericParameter("T", typeof(TextResources), "GPD_DataInputProject_T")]
	public class DataInputProject<T> : ProjectBase
	{
		/// <summary>
		/// Initializes a new instance of the DataInputProject class.
		/// </summary>
		public DataInputProject()
			: base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the DataInputProject class.
		/// </summary>
		public DataInputProject(String name) : base(name) {}

		/// <summary>
		/// Initializes a new instance of the DataInputProject class from the specified sequence of features.
		/// </summary>
		/// <param name="name">The name of the newly generated feature.</param>
		/// <param name="features">The sequence to initialize feature with.</param>
		public DataInputProject(String name, IFeature[] features)
			: base(name, features)
		{
		}

		/// <inheritdoc />
		protected override IPlug CreateEntryPoint(String name)
		{
			// The entry plug is typed T and passes incoming data to EnterData<T>, so it takes only
			// data of the type chosen for this project.
			return CreatePlug<T>(name, EnterData<T>);
		}

		/// <inheritdoc />
		protected override ISocket CreateExitPoint(String name)
		{
			return CreateSocket("Exit");
		}

		/// <inheritdoc />
		protected override ISocket CreateInput(String name)
		{
			// The input socket is typed T, like the entry plug, so a component linked here must
			// supply data of that same type.
			return FactoryProvider.GetConnectorFactory().CreateSocket<T>(name, "Entry");
		}

		/// <inheritdoc />
		protected override IPlug CreateOutput(String name)
		{
			// Unlike the input socket, this output plug is not typed by T; its data is produced
			// through the Exit handler.
			return FactoryProvider.GetConnectorFactory().CreatePlug(name, "Exit", Exit);
		}
	}
}
