using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.MenuItemProxies;
using System;
using System.Windows.Input;
using Cinch;
using System.IO;
using System.Windows;

namespace DALLETRA.ViewModel.FileSystem
{
  /// <summary>An abstract view model class for an item representing a file or directory within a file system on a device.</summary>
  internal abstract class FileSystemEntityViewModel : TreeViewItemViewModel<FileSystemEntityViewModel>
  {
    /// <summary>
    /// Nullable fields keep "not yet known" apart from zero: until they are set, Size and
    /// LastModified return null rather than "0 KB" or a default date.
    /// </summary>
    private DateTime? m_lastModified;
    private long? m_size;
    private bool m_updated;

    /// <summary>Gets a proxy for a context menu source related to the current file system entity.</summary>
    public abstract ContextMenuProxy ContextMenuSource { get; }

    /// <summary>Gets the name of the image used in the UI.</summary>
    public abstract string ImageName { get; }

    /// <summary>Gets the text used as a tool tip in the UI.</summary>
    public abstract string ToolTipText { get; }

    /// <summary>Initialises a new instance of the <see cref="FileSystemEntityViewModel"/> class without associating the file system entity with an underlying file or directory.</summary>
    /// <param name="path">The full path of the file or directory.</param>
    protected FileSystemEntityViewModel(string path)
      : this(path, null) { }

    /// <summary>Initialises a new instance of the <see cref="FileSystemEntityViewModel"/> class without associating the file system entity with an underlying file or directory but initialised with time and size information.</summary>
    /// <param name="path">The full path of the file or directory.</param>
    /// <param name="lastModified"> The date and time at which the file or directory was last modified.</param>
    /// <param name="size">The size of the file or directory in bytes.</param>
    protected FileSystemEntityViewModel(string path, DateTime lastModified, long size)
      : this(path, lastModified, size, null) { }

    /// <summary>Initialises a new instance of the <see cref="FileSystemEntityViewModel"/> class, associating the file system entity with an underlying file or directory.</summary>
    /// <param name="path">The full path of the file or directory.</param>
    /// <param name="parent">The parent of the view model.</param>
    protected FileSystemEntityViewModel(string path, FileSystemEntityViewModel parent)
      : base(parent)
    {
      // No time or size is supplied here, so both stay null until LastModifiedValue or Update sets
      // them.
      Initialise(path);
    }

    /// <summary>Initialises a new instance of the <see cref="FileSystemEntityViewModel"/> class, associating the file system entity with an underlying file or directory and initialised with time and size information.</summary>
    /// <param name="path">The full path of the file or directory.</param>
    /// <param name="lastModified"> The date and time at which the file or directory was last modified.</param>
    /// <param name="size">The size of the file or directory in bytes.</param>
    /// <param name="parent">The parent of the view model.</param>
    protected FileSystemEntityViewModel(string path, DateTime lastModified, long size, FileSystemEntityViewModel parent)
      : base(parent)
    {
      Initialise(path);
      // The fields are written directly rather than through LastModifiedValue or Update, so
      // construction raises no change notifications and leaves Updated false.
      m_lastModified = lastModified;
      m_size = size;
    }

    private void Initialise(string path)
    {
      FullPath = path;
      // GetFileName takes the text after the last directory separator, so a path ending in a
      // separator gives an empty Name.
      Name = System.IO.Path.GetFileName(path);
      PerformItemActionOnDoubleClickCommand = new SimpleCommand<object, EventToCommandArgs>(ExecutePerformItemActionOnDoubleClickCommand);
      InvokeActionCommand = new RelayCommand(ExecuteInvokeActionCommand);
    }

    /// <summary>Gets the full path of the file or directory represented by this view model instance.</summary>
    public string FullPath { get; private set; }

    /// <summary>Gets the name of the file or directory represented by this view model instance.</summary>
    public string Name { get; private set; }

    /// <summary>Gets or sets the date and time at which the underlying file or directory was last modified.</summary>
    /// <seealso cref="LastModified"/>
    public DateTime? LastModifiedValue
    {
      get { return m_lastModified; }
      protected set
      {
        // LastModified is derived from the same field and needs its own notification; both that
        // and Updated happen only when SetProperty reports a change.
        if (SetProperty(ref m_lastModified, value, () => LastModifiedValue))
        {
          OnPropertyChanged(() => LastModified);
          Updated = true;
        }
      }
    }

    /// <summary>Gets the date and time at which the underlying file or directory was last modified in a human-readable form or null if the time has not been initialised.</summary>
    /// <seealso cref="LastModifiedValue"/>
    public string LastModified { get { return m_lastModified != null ? m_lastModified.Value.ToString() : null; } }

    /// <summary>Updates the stored size of the associated file or directory.</summary>
    /// <param name="size">The updated file or directory size in bytes.</param>
    protected void Update(long size)
    {
      var oldSize = m_size;
      // A stored null always counts as a change, so the first call raises notifications even when
      // the size is zero.
      if (oldSize != size || oldSize == null)
      {
        m_size = size;
        // Size rounds up to whole kilobytes: 0 bytes shows "0 KB", 1024 shows "1 KB", 1025 shows
        // "2 KB".
        OnPropertyChanged(() => Size);
        // Updated is only ever set to true by this class; clearing it is left to callers of its
        // public setter.
        Updated = true;
      }
    }

    /// <summary>Gets the size of the underlying file or directory in a human-readable form or null if the size has not been initialised.</summary>
    public string Size { get { return m_size != null ? GetKilobytesAsString(m_size.Value) : null; } }

    /// <summary>Converts the number of bytes passed to an equivalent number of kilobytes, rounded up and formatted as a string.</summary>
    /// <param name="sizeInBytes">The size in bytes to convert.</param>
    /// <returns>A string representing the size in KB.</returns>
    private static string GetKilobytesAsString(long sizeInBytes) { return String.Format("{0} KB", Math.Ceiling((double)sizeInBytes / (double)1024)); }

    /// <summary>Gets or sets a value indicating whether the underlying file or directory has been updated since cached information on it within the view model was last refreshed.</summary>
    /// <seealso cref="LastModifiedValue"/>
    /// <seealso cref="Size"/>
    public bool Updated
    {
      get { return m_updated; }
      set { SetProperty(ref m_updated, value, () => Updated); }
    }

    /// <summary>Gets or sets the delegate to be called when a request is made to perform a typical action on the item.</summary>
    public Action<FileSystemEntityViewModel> InvokeAction { get; set; }

    /// <summary>Gets the command invoked when the node corresponding to the current file system node is double-clicked.</summary>
    public ICommand PerformItemActionOnDoubleClickCommand { get; private set; }

    /// <summary>The delegate referenced by the <see cref="PerformItemActionOnDoubleClickCommand"/> command.</summary>
    /// <param name="args">The arguments passed when the node corresponding to the current file system node is double-clicked.</param>
    private void ExecutePerformItemActionOnDoubleClickCommand(EventToCommandArgs args)
    {
      // Only the second click of a double-click fires the action; a single click has ClickCount 1
      // and a third click 3, both ignored.
      if ((args.EventArgs as MouseButtonEventArgs).ClickCount == 2)
        ExecuteInvokeAction();
    }

    /// <summary>Gets the command invoked when the specific action on the file or directory represented by the view model is requested.</summary>
    /// <remarks>Examples of such actions include uploading a file or navigating to a directory.</remarks>
    public ICommand InvokeActionCommand { get; private set; }

    /// <summary>The delegate referenced by the <see cref="InvokeActionCommand"/> command.</summary>
    /// <param name="param">The parameter passed when an attempt is made to invoke the action on the file or directory represented by the view model.</param>
    private void ExecuteInvokeActionCommand(object param) { ExecuteInvokeAction(); }

    /// <summary>Invokes the action on the file or directory represented by the view model.</summary>
    private void ExecuteInvokeAction()
    {
      // Copying the delegate first means a concurrent reset to null between the check and the call
      // cannot throw; with no delegate nothing happens.
      var invoke = InvokeAction;
      if (invoke != null) invoke(this);
    }
  }
}
