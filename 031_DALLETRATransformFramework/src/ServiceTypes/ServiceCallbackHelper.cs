using System;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Server.Services;

namespace DALLETRA.TransformFramework.ServiceTypes
{
	/// <summary>
	/// This class provides some helper methods for use when implementing the service callbacks.
	/// </summary>
	public static class ServiceCallbackHelper
	{
		/// <summary>
		/// Gets a string representing the specified <seealso cref="SessionEndReason"/>.
		/// </summary>
		/// <param name="reason">The reason for terminating the session.</param>
		/// <returns>A human readable string describing the reason.</returns>
		public static string GetSessionEndText(SessionEndReason reason)
		{
			string result;

			// Any value not listed, including undefined numeric values, falls through to the
			// unknown-reason text.
			switch (reason)
			{
				case SessionEndReason.ProjectEnded:

					result = TextResources.Runtime_ProjectEnded;
					break;

				case SessionEndReason.ProjectTimedOut:

					result = TextResources.Runtime_ProjectTimedOut;
					break;

				case SessionEndReason.Aborted:

					result = TextResources.Runtime_ProjectAborted;
					break;

				case SessionEndReason.ErrorIterationsExceeded:

					result = TextResources.Runtime_ErrorIterationsExceeded;
					break;

				case SessionEndReason.StartupDataMissing:

					result = TextResources.Runtime_StartupDataMissing;
					break;

				case SessionEndReason.StartupDataConversionProblem:

					result = TextResources.Runtime_StartupDataConversionProblem;
					break;

				case SessionEndReason.ProjectInvokedAfterStart:

					result = TextResources.Runtime_ProjectInvokedAfterStart;
					break;

				default:
					result = TextResources.Runtime_UnknownProjectEndReason;
					break;
			}

			return result;
		}

		/// <summary>
		/// Gets a human readable description of the specified error message.
		/// </summary>
		/// <param name="error">The error to describe.</param>
		/// <returns>A human readable description string.</returns>
		public static string GetErrorDescription(Error error)
		{
			// A null source name means the error has no hierarchical origin; in that case the type
			// name is included in the text instead of a source path.
			bool withoutSimProjectName = error.SourceName == null;
			// The hierarchical name is built even when SourceName is null, but its text is only
			// used when the source name is present.
			string sourceName = new HierarchicalName(error.SourceName, ElementOrder.FirstToLast).ToString();

			string sourceNameString = error.SourceName == null ? TextResources.Runtime_UnknownErrorComponent
				: sourceName;

			string type = String.IsNullOrEmpty(error.TypeName) ? TextResources.Runtime_UnknownErrorComponent
				: error.TypeName;

			// typeString is null when a source name exists; String.Format renders null as empty,
			// so the type section simply disappears.
			string typeString = withoutSimProjectName ? String.Format(" {0}: {1}. ",
				TextResources.Runtime_Type, type) : null;

			string description = String.IsNullOrEmpty(error.Description ) ?
				TextResources.Runtime_UnknownErrorComponent : error.Description;

			// Example with a source: "Error. Source: A.B. Description: text"; without one the type
			// segment is inserted before Description.
			string errorText = String.Format("{0}. {1}: {2}. {3}{4}: {5}",
				TextResources.Runtime_Error, TextResources.Runtime_Source, sourceNameString,
				typeString, TextResources.Runtime_Description, description);

			return errorText;
		}
	}
}
