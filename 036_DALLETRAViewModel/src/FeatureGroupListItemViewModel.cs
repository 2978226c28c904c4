/*
 * Wraps a feature group for display in a list, exposing its name and an image name chosen by
 * whether the group is a project.
 */
using DALLETRA.Common;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel
{
	public sealed class FeatureGroupListItemViewModel
	{
		#region Port From Old 'BindableTreeNode'

		internal FeatureGroupListItemViewModel(IFeatureGroup group)
		{
			#region Assuming

			ArgumentValidator.CheckForNullReference(group, "group");

			#endregion

			FeatureGroup = group;
		}

		internal IFeatureGroup FeatureGroup
		{
			get;
			private set;
		} // prop FeatureGroup

		public string Name
		{
			get
			{
				return FeatureGroup.Name;
			}
		} // prop Name

		public string ImageName
		{
			get
			{
				// Projects get the "Project" image, and every other feature group gets
				// "CogInFolder".
				return ((FeatureGroup is IProject) ? "Project" : "CogInFolder");
			}
		} // prop ImageName

		#endregion
	}
}
