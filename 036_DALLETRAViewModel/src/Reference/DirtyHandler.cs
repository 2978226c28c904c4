/*
 * Tracks whether a document has unsaved changes and decides whether it may close. IsDirty raises
 * IsDirtyChanged only on a real change. CanClose lets a clean document close at once, but asks
 * about a dirty one with a Yes/No/Cancel prompt through IMessageBoxHelper and calls the supplied
 * save function on Yes.
 */
using System.Windows;

using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.Resources;
using DALLETRA.Events;
using System;

namespace DALLETRA.ViewModel.Reference
{
  internal sealed class DirtyHandler
  {
    private IMessageBoxHelper m_helper;
    private Func<bool> m_saveFunc;
    private bool m_isDirty;

    public DirtyHandler(IMessageBoxHelper helper, Func<bool> saveFunc)
    {
      this.m_helper = helper;
      this.m_saveFunc = saveFunc;
    }

    public bool IsDirty
    {
      get
      {
        return this.m_isDirty;
      }
      set
      {
        if (this.m_isDirty != value)
        {
          this.m_isDirty = value;
          this.OnIsDirtyChanged(new EventArgs<bool>(value));
        }
      }
    }

    public event EventHandler<EventArgs<bool>> IsDirtyChanged;
    private void OnIsDirtyChanged(EventArgs<bool> args)
    {
      var handler = this.IsDirtyChanged;
      if (handler != null)
      {
        handler(this, args);
      }
    }

    public bool CanClose(string name)
    {
      if (this.IsDirty)
      {
        return this.PromptToSaveChanges(name);
      }
      return true;
    }

    private bool PromptToSaveChanges(string name)
    {
      // setup the message box and result processing
      var title = TextResources.UIApplicationName;
      var messageBoxText = string.Format(TextResources.MessageBox_Text_SaveChangesToPrompt, name);
      var result = MessageBoxResult.None;
      // The result is read right after Show returns, so only a callback run before then counts.
      // Otherwise result stays None and closing is refused.
      this.m_helper.Show("MessageBox_Question_YesNoCancel", title, messageBoxText, r => result = r);

      // Process message box results
      var @continue = false;
      // Yes closes only if the save function returns true, and No closes without saving. Cancel or
      // any other result keeps the document open.
      switch (result)
      {
        case MessageBoxResult.Yes:
          // Save document
          @continue = this.m_saveFunc();
          break;

        case MessageBoxResult.No:
          // Do not save document
          @continue = true;
          break;
      }
      return @continue;
    }
  }
}
