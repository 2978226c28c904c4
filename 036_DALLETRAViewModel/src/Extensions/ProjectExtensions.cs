/*
 * Picks a project's display title: the file name of the path the directory coordinator gives for
 * it, or the project's feature name when that path is null.
 */
using System.IO;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;
namespace DALLETRA.ViewModel.Extensions
{
	internal static class ProjectExtensions
	{
		public static string GetTitle(this IProject project, IDirectoryCoordinator directoryCoordinator)
		{
			string title;
			string path = directoryCoordinator.GetProjectPath(project);
			if (path != null)
			{
				title = Path.GetFileName(path);
			}
			else
			{
				title = ((IFeature)project).Name;
			}
			return title;
		}
	}
}
