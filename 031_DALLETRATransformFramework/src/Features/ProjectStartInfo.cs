/*
 * Pairs a required project with optional extra data as a serializable value fixed at construction;
 * a null project throws through ArgumentValidator in the setter.
 */
using System;

using DALLETRA.Common;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features
{
	[Serializable]
	public sealed class ProjectStartInfo
	{
		private IProject m_project;

		public ProjectStartInfo(IProject project) : this(project, null)
		{
		}

		public ProjectStartInfo(IProject project, object data)
		{
			Project = project;
			Data = data;
		}

		public IProject Project
		{
			get
			{
				return m_project;
			}

			private set
			{
				ArgumentValidator.CheckForNullReference(value, "value");

				m_project = value;
			}
		}

		public object Data { get; private set; }
	}
}
