/*
 * Attached properties that let a binding open, close and activate an AvalonDock DocumentContent. A
 * change of Open to true shows the document, inside the attached DockingManager when one is set
 * and otherwise through the parameterless Show; a change to false closes it. A change of Active to
 * true activates the document, waiting for its Loaded event if it is not yet loaded, and does
 * nothing when the manager already reports it as the active document. Both handlers read
 * DockingManager at the moment of the change, so it should be set before Open or Active turns
 * true.
 */
using System;
using System.Windows;

using AvalonDock;
using Cinch;

namespace DALLETRA.ProjectEditor.AttachedBehaviors
{
  /// <summary>
  /// Provides functionality to provide functionality the the AvalonDock.DocumentContent class.
  /// </summary>
  public static class DocumentBehaviors
  {
    #region DependencyProperty definitions
    // Dependency Property definitions
    public static readonly DependencyProperty OpenProperty =
      DependencyProperty.RegisterAttached("Open", typeof(bool), typeof(DocumentBehaviors),
      new PropertyMetadata(OnOpenChanged));

    /// <summary>
    /// Only a change to true does anything; setting it back to false leaves the document as it is.
    /// </summary>
    public static readonly DependencyProperty ActiveProperty =
      DependencyProperty.RegisterAttached("Active", typeof(bool), typeof(DocumentBehaviors),
      new PropertyMetadata(OnActiveChanged));

    /// <summary>
    /// Has no change callback, so assigning it later does not move a document that is already open.
    /// </summary>
    public static readonly DependencyProperty DockingManagerProperty =
      DependencyProperty.RegisterAttached("DockingManager", typeof(DockingManager), typeof(DocumentBehaviors));

    // Get and Set Property Methods
    public static bool GetOpen(DocumentContent dc)
    {
      return (bool)dc.GetValue(OpenProperty);
    }

    public static void SetOpen(DocumentContent dc, bool value)
    {
      dc.SetValue(OpenProperty, value);
    }

    public static bool GetActive(DocumentContent dc)
    {
      return (bool)dc.GetValue(ActiveProperty);
    }

    public static void SetActive(DocumentContent dc, bool value)
    {
      dc.SetValue(ActiveProperty, value);
    }

    public static DockingManager GetDockingManager(DocumentContent dc)
    {
      return (DockingManager)dc.GetValue(DockingManagerProperty);
    }

    public static void SetDockingManager(DocumentContent dc, DockingManager value)
    {
      dc.SetValue(DockingManagerProperty, value);
    }
    #endregion

    #region Property change handlers
    //a static function to handle Open changes
    static void OnOpenChanged(DependencyObject d,
      DependencyPropertyChangedEventArgs e)
    {
      var dc = d as DocumentContent;
      // Attaching Open to any other element type fails here with an ArgumentException.
      if (dc == null)
        throw new ArgumentException("An 'open' property may only be attached to a DocumentContent");

      var newValue = (bool)e.NewValue;
      if (newValue)
      {
        DockingManager manager = DocumentBehaviors.GetDockingManager(dc);
        ApplicationHelper.DoEvents();
        if (manager == null)
        {
          dc.Show();
        }
        else
        {
          dc.Show(manager);
        }
      }
      else
      {
        dc.Close();
      }
    }

    static void OnActiveChanged(DependencyObject d,
      DependencyPropertyChangedEventArgs e)
    {
      var dc = d as DocumentContent;
      if (dc == null)
        throw new ArgumentException("An 'active' property may only be attached to a DocumentContent");

      var newValue = (bool)e.NewValue;
      if (newValue)
      {
        DockingManager manager = DocumentBehaviors.GetDockingManager(dc);
        // Stops a document that is already active from being activated a second time.
        if (manager != null && dc == manager.ActiveDocument)
          return;

        ActivateWhenLoaded(dc);
      }
    }

    /// <summary>
    /// Activates at once when the visual tree has loaded it, and otherwise defers activation to the
    /// first Loaded event.
    /// </summary>
    static void ActivateWhenLoaded(DocumentContent dc)
    {
      if (dc.IsLoaded)
      {
        Activate(dc);
      }
      else
      {
        // Declared as null first so the lambda can refer to itself and unsubscribe.
        RoutedEventHandler handler = null;
        handler = (s, e) =>
          {
            // Unsubscribing before activating means a later Loaded event cannot activate the
            // document again.
            dc.Loaded -= handler;
            Activate(dc);
          };
        dc.Loaded += handler;
      }
    }

    static void Activate(DocumentContent dc)
    {
      dc.Activate();
      ApplicationHelper.DoEvents();
    }
    #endregion
  }
}
