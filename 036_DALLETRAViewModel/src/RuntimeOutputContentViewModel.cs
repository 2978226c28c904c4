using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using DALLETRA.Common;
using DALLETRA.Events;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using MEFedMVVM.ViewModelLocator;
using Resource = DALLETRA.Resources.TextResources;

namespace DALLETRA.ViewModel
{
  /// <summary>
  /// A view model to look after the rendering of runtime output.
  /// </summary>
	[ExportViewModel("DALLETRA.ViewModel.RuntimeOutputContentViewModel")]
	[PartCreationPolicy(CreationPolicy.NonShared)]
  internal sealed class RuntimeOutputContentViewModel : WorkspaceViewModelBase, ITextAppender
  {
    private IRuntimeOutputTextSource m_source;

    #region Construction
    /// <summary>
    /// Constructs a new RuntimeOutputViewModel.
    /// </summary>
    /// <param name="mediator">The mediator shared within view models.</param>
	  /// <param name="source"> source of runtime text provider</param>
	  /// <exception cref="ArgumentNullException"><paramref name="source"/> is <see langword="null"/>.</exception>
    [ImportingConstructor]
    public RuntimeOutputContentViewModel(IMediator mediator, IRuntimeOutputTextSource source)
      : base(mediator)
    {
			ArgumentValidator.CheckForNullReference(source, "source");
      // These handlers keep this view model alive as long as the source holds them, which is why
      // they are removed in OnDiscarding.
      source.TextAppended += Source_TextAppended;
			source.TextCleared += Source_Cleared;
		  m_source = source;

			// set title
			Title = Resource.Title_RuntimeOutputContent;
    }
    #endregion

	  #region Overriden methods

	  /// <summary>
	  /// Registers against mediator messages.
	  /// </summary>
	  /// <param name="registrar">The registrar to register against.</param>
	  protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
	  {
		  base.AcquireMediatorMessageHandlerInfo(registrar);

		  // "ShowRuntimeOutput" brings this workspace to the front; the payload is ignored.
		  registrar.Add<object>("ShowRuntimeOutput", Show);
	  }

		private void Source_TextAppended(object sender, EventArgs<string> e)
		{
			OnTextAppended(e.Data);
		}

		private void Source_Cleared(object sender, EventArgs e)
		{
			Clear();
		}
		#endregion

		#region ITextAppender Members

		/// <inheritdoc/>
    /// <remarks>The sender is always this object (that is, an instance of RuntimeOutputContentViewModel) and the TextEventArgs' Text property to contain the text declared by the raiser.</remarks>
    public event EventHandler<TextEventArgs> TextAppended;
    private void OnTextAppended(string text)
    {
      var handler = TextAppended; if (handler != null) handler(this, new TextEventArgs(text));
    }
    #endregion

    #region Exposed Properties

    private ICommand m_clearAllCommand;
    /// <summary>
    /// Gets or sets the command responsible for clearing all the content.
    /// </summary> 
    /// <remarks>Another view model is responsible for setting this.</remarks>
    /// <value>The clear all command.</value>
    public ICommand ClearAllCommand
    {
      get { return m_clearAllCommand; }
	    set { SetProperty(ref m_clearAllCommand, value, () => ClearAllCommand); }
    }
    #endregion

    #region Methods

		/// <summary>
    /// Clears this instance.
    /// </summary>
  	private void Clear()
      {
          // Clearing is delegated to a command that another view model supplies; when none has
          // been set, a clear request from the source does nothing.
          var clearAllCommand = ClearAllCommand; if (clearAllCommand != null) clearAllCommand.Execute(null);
      }
		#endregion

    /// <summary>
    /// Overriden to detach pre-destruction event handlers.
    /// </summary>
    protected override void OnDiscarding()
    {
      base.OnDiscarding();
      // Both subscriptions must be removed here, or the shared source keeps raising events into a
      // discarded view model.
      m_source.TextAppended -= Source_TextAppended;
			m_source.TextCleared -= Source_Cleared;
    }
	}
}
