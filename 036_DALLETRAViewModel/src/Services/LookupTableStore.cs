/*
 * Saves lookup-table metadata to JSON files and loads it back, remembering the file path through
 * the directory coordinator. Save writes to the remembered path, or prompts in the current
 * directory when no path is recorded. SaveAs always prompts, starting from the remembered
 * directory and name when there is one. Reads and writes go through the file-action facilitator,
 * which receives caption and text resources for failures and reports success as a bool.
 */
using System.ComponentModel.Composition;
using System.IO;

using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.Lookup.Metadata;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Serialization;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
	[ExportService(ServiceType.Both, typeof(ILookupTableStore))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	internal sealed class LookupTableStore : ILookupTableStore
	{
		private IMediator m_mediator;
		private IDirectoryCoordinator m_coordinator;
		private IFileActionFacilitator m_facilitator;
		private IFileSelector m_fileSelector;

		[ImportingConstructor]
		public LookupTableStore(IMediator mediator, IDirectoryCoordinator coordinator, IFileActionFacilitator facilitator,
		                        IFileSelector fileSelector)
		{
			ArgumentValidator.CheckForNullReference(mediator, "mediator");
			ArgumentValidator.CheckForNullReference(coordinator, "coordinator");
			ArgumentValidator.CheckForNullReference(facilitator, "facilitator");
			ArgumentValidator.CheckForNullReference(fileSelector, "fileSelector");
			m_mediator = mediator;
			m_coordinator = coordinator;
			m_facilitator = facilitator;
			m_fileSelector = fileSelector;
		}

		#region Public interface
		/// <summary>
		/// Null metadata returns false without prompting or writing. Otherwise the result is
		/// whatever the write or the file dialog produced.
		/// </summary>
		public bool Save(LookupTableMetadata metadata)
		{
			bool saved = false;

			if (metadata != null)
			{
				string path = m_coordinator.GetLookupTablePath();

				if (path == null)
				{
					saved = SaveAs(metadata, m_coordinator.CurrentDirectory);
				}
				else
				{
					saved = Save(metadata, path);
				}
			}

			return saved;
		}

		public bool SaveAs(LookupTableMetadata metadata)
		{
			bool saved;
			string path = m_coordinator.GetLookupTablePath();

			if (path == null)
			{
				saved = SaveAs(metadata, m_coordinator.CurrentDirectory);
			}
			else
			{
				string directory = Path.GetDirectoryName(path);
				string name = Path.GetFileName(path);
				saved = SaveAs(metadata, directory, name);
			}

			return saved;
		}

		public LookupTableMetadata Load(string filePath)
		{
			// Stays null when the read fails, so callers get null instead of an exception from the
			// read.
			LookupTableMetadata metadata = null;
			string directory = Path.GetDirectoryName(filePath);
			var converter = new LookupTableMetadataJsonConverter();
			string json = null;

			// Read the contents from the file.
			bool loaded = m_facilitator.PerformReadAction(() => json = FileSaver.LoadString(filePath),
			                                              directory,
			                                              Resources.TextResources.MessageBox_Caption_FailedToLoadLookupTable,
			                                              Resources.TextResources.MessageBox_Text_LookupTableDeserialisationProblem);

			if (loaded)
			{
				// Deserialise the contents.
				metadata = converter.Convert(json);

				// Record the lookup table path.
				m_coordinator.SetLookupTablePath(filePath);
			}

			return metadata;
		}

		#endregion

		#region Private methods
		private bool Save(LookupTableMetadata metadata, string filePathAndName)
		{
			string directory = Path.GetDirectoryName(filePathAndName);

			// Record the current path here.
			m_coordinator.CurrentDirectory = directory;

			// Convert the metadata from its current format to JSON.
			var converter = new LookupTableMetadataJsonConverter();
			string json = converter.Convert(metadata);

			return m_facilitator.PerformWriteAction(() => FileSaver.SaveString(json, filePathAndName),
			                                        directory,
			                                        Resources.TextResources.MessageBox_Caption_FailedToSaveLookupTable,
			                                        Resources.TextResources.MessageBox_Text_LookupTableMetadataSerialisationProblem);
		}

		private bool SaveAs(LookupTableMetadata metadata, string initialDirectory, string fileName = null)
		{
			bool saved = false;

			if (fileName == null)
			{
				// Choose a default file name consisting of the metadata name and a default file extension.
				fileName = string.Format("{0}.{1}", metadata.Name, LookupTableMetadataJsonConverter.FileExtension);
			}

			FileSelectionResult result =
				m_fileSelector.SelectFile(initialDirectory,
				                          Resources.TextResources.LookupTableFileSelectorDialog_Filter,
				                          fileName,
				                          LookupTableMetadataJsonConverter.FileExtension,
				                          false);

			// A cancelled dialog returns false and leaves the recorded path unchanged.
			if (result.FileSelected)
			{
				fileName = result.FilePathAndName;

				// User decided on the filename.
				saved = Save(metadata, fileName);

				// The chosen path is recorded after Save whether or not the write succeeded.
				m_coordinator.SetLookupTablePath(fileName);
			}

			return saved;
		}
		#endregion
	}
}
