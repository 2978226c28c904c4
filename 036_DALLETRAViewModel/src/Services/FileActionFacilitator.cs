/*
 * Runs file read or write actions through the long operation performer and turns any exception
 * they raise into an error message box request sent through the mediator. Each method returns
 * whether the action finished. Read and write differ only in which exceptions they name and which
 * texts they show. The path only fills in the directory-not-found text.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
	/// <summary>
	/// Provides support for performing actions such as serialisation that are subject to 
	/// exceptions, e.g. directory/path not found, file access denied etc.
	/// </summary>
	[ExportService(ServiceType.Both, typeof(IFileActionFacilitator))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	internal sealed class FileActionFacilitator : LongOperationPerformer, IFileActionFacilitator
	{
		[ImportingConstructor]
		public FileActionFacilitator(MvvmCore.Contracts.IMediator mediator)
		{
			// A null mediator is rejected here, so DisplayFailureMessageBox can use m_mediator
			// without checking it.
			ArgumentValidator.CheckForNullReference(mediator, "mediator");
			m_mediator = mediator;
		}

		public bool PerformWriteAction(Action action, string path, string failureCaption, string catchAllMessage)
		{
			var saved = false;
			try
			{
				// The flag is set inside the lambda after action returns, so an exception thrown
				// by action leaves it false and the method returns false.
				PerformLongOperation(() => { action(); saved = true; });
			}
			catch (UnauthorizedAccessException)
			{
				DisplayFailureMessageBox(TextResources.MessageBox_Text_UnauthorizedFileWriteAccess, failureCaption);
			}
			catch (PathTooLongException)
			{
				DisplayFailureMessageBox(TextResources.MessageBox_Text_FilePathTooLong, failureCaption);
			}
			catch (DirectoryNotFoundException)
			{
				var text = string.Format(TextResources.MessageBox_Text_DirectoryNotFound, path);
				DisplayFailureMessageBox(text, failureCaption);
			}
			catch (IOException)
			{
				// Reached for IO failures other than PathTooLongException and
				// DirectoryNotFoundException, which derive from IOException and are caught first;
				// this handler has to stay after them.
				DisplayFailureMessageBox(TextResources.MessageBox_Text_ReadOnlyTargetDirectory, failureCaption);
			}
			catch
			{
				// Any other exception is swallowed and reported with the caller's catchAllMessage.
				DisplayFailureMessageBox(catchAllMessage, failureCaption);
			}
			return saved;
		}

		public bool PerformReadAction(Action action, string path, string failureCaption, string catchAllMessage)
		{
			var result = false;
			try
			{
				PerformLongOperation(() => { action(); result = true; });
			}
			catch (UnauthorizedAccessException)
			{
				DisplayFailureMessageBox(TextResources.MessageBox_Text_UnauthorisedFileAccess, failureCaption);
			}
			catch (PathTooLongException)
			{
				DisplayFailureMessageBox(TextResources.MessageBox_Text_FilePathTooLong, failureCaption);
			}
			catch (FileNotFoundException)
			{
				// FileNotFoundException also derives from IOException, so it has to be caught
				// before the IOException handler below.
				DisplayFailureMessageBox(TextResources.MessageBox_Text_FileNotFound, failureCaption);
			}
			catch (DirectoryNotFoundException)
			{
				var text = string.Format(TextResources.MessageBox_Text_DirectoryNotFound, path);
				DisplayFailureMessageBox(text, failureCaption);
			}
			catch (IOException)
			{
				DisplayFailureMessageBox(TextResources.MessageBox_Text_UnspecifiedFileReadProblem, failureCaption);
			}
			catch
			{
				DisplayFailureMessageBox(catchAllMessage, failureCaption);
			}
			return result;
		}

		private void DisplayFailureMessageBox(string text, string caption)
		{
			var data = new MessageBoxMediatorMessage(caption, text);
			// Sends the caption and text to colleagues registered for the MessageBox_Error_Ok
			// message; the outcome of the call is not checked.
			m_mediator.NotifyColleagues<object>("MessageBox_Error_Ok", data);
		}

		private MvvmCore.Contracts.IMediator m_mediator;
	}
}
