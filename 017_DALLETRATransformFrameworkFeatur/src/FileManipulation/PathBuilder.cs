using System;
using System.IO;

using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.FileManipulation
{
	/// <summary>
	/// 
	/// Build a path given a base path and a sub-path. The base path is set through the
	/// "BasePath" plug.
	/// 
	/// Each sub-path received at the "Combine" plug is combined with the base path and the
	/// result is sent out of the "Result" socket.
	/// </summary>
	[FeatureAttribute(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_PathBuilder", DescriptionKey = "Description_PathBuilder")]
	[FeatureCategory(typeof(TextResources), "Category_FileManipulation")]
	[FeatureConnectorDescription("Result", typeof(TextResources), "FCD_PathBuilder_Result")]
	[FeatureConnectorDescription("BasePath", typeof(TextResources), "FCD_PathBuilder_BasePath")]
	[FeatureConnectorDescription("Combine", typeof(TextResources), "FCD_PathBuilder_Combine")]
	[Serializable]
	public class PathBuilder : ConnectorHost
	{
		[NonSerialized]
		private ISocket m_resultSocket;
		/// <summary>
		/// Kept when serialized, unlike the socket cache, so a restored instance keeps its base
		/// path.
		/// </summary>
		private string m_path1;

		public PathBuilder()
		{
		}

		public PathBuilder(string name)
			:
			base(name)
		{
		}

		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			AddPlug<string>("BasePath", SetBasePath);
			AddPlug<string>("Combine", Combine);
		}

		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			AddSocket<string>("Result");
		}

		/// <summary>
		/// Looked up lazily because the field is not serialized and is null after deserialization.
		/// </summary>
		protected ISocket ResultSocket
		{
			get { return m_resultSocket ?? (m_resultSocket = GetSocketByName("Result")); }
		}

		protected virtual void SetBasePath(string path)
		{
			m_path1 = path;
		}

		protected virtual void Combine(string path)
		{
			string combined = null;
			// Copied to a local so one combine sees a single base path even if BasePath changes
			// concurrently.
			string path1 = m_path1;

			try
			{
				// A null part or one with invalid path characters raises ArgumentException. If the
				// sub-path is rooted it replaces the base, so "C:\a" with "D:\b" gives "D:\b".
				combined = Path.Combine(path1, path);
			}
			catch (ArgumentException)
			{
				Throw(TextResources.ErrMsg_EitherSubPathNotSet, true);
			}

			// If Throw does not raise, combined stays null and null is sent on.
			TriggerSocket(ResultSocket, combined);
		}
	}
}
