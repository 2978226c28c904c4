/*
 * Document workspace for a file's content, titled with the file name taken from its path, that
 * runs the optional CloseAction when it is closed.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.ViewModel
{
	public sealed class FileContentViewModel : WorkspaceViewModelBase
	{   
		internal FileContentViewModel(string path, IMediator mediator)
			: base(mediator)
		{
			Path = path;
			Title = System.IO.Path.GetFileName(path);
		}

		public string Path { get; private set; }

		public string Content { get; internal set; }

		internal Action CloseAction { get; set; }

		public override bool IsOpen
		{
			get
			{
				return base.IsOpen;
			}
			set
			{
				// The change is captured before assigning, so CloseAction runs only on a
				// true-to-false transition; setting false twice calls it once.
				bool valueHasChanged = base.IsOpen != value;

				base.IsOpen = value;

				if (value == false)
				{
					if (valueHasChanged)
					{
						ExecuteCloseAction();
					}
				}
			}
		}

		private void ExecuteCloseAction()
		{
			Action closeAction = CloseAction;

			if (closeAction != null)
			{
				closeAction();
			}
		}
	}
}
