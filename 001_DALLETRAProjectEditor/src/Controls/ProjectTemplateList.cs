/*
 * Lookless control whose template binds to its dependency properties: the template collection
 * view, the selected template, a focus service and a double-click command. A change of
 * SelectedTemplate recomputes the read-only SelectedTemplateDescription, giving the template's
 * TemplateDescription, or String.Empty when the selection is cleared.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using DALLETRA.ViewModel;
using DALLETRA.Extensions;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.ProjectEditor.Controls
{
  public class ProjectTemplateList : Control
  {
    // Constructor
    static ProjectTemplateList()
    {
      // Makes WPF look up the default style keyed by ProjectTemplateList instead of the one for
      // Control, so the control gets its own template.
      DefaultStyleKeyProperty.OverrideMetadata(
        typeof(ProjectTemplateList),
        new FrameworkPropertyMetadata(typeof(ProjectTemplateList)));
    }



    #region Dependency Properties

    // Properties

    public static readonly DependencyProperty ProjectTemplatesProperty =
      DependencyProperty.Register("ProjectTemplates", typeof(System.ComponentModel.ICollectionView),
      typeof(ProjectTemplateList));

    public System.ComponentModel.ICollectionView ProjectTemplates
    {
      get { return (System.ComponentModel.ICollectionView)GetValue(ProjectTemplatesProperty); }
      set { SetValue(ProjectTemplatesProperty, value); }
    }


    /// <summary>
    /// The change callback keeps SelectedTemplateDescription in step with every new selection.
    /// </summary>
    public static readonly DependencyProperty SelectedTemplateProperty =
      DependencyProperty.Register("SelectedTemplate", typeof(ProjectTemplateViewModel), typeof(ProjectTemplateList),
      new FrameworkPropertyMetadata(
        (d, e) => OnSelectedTemplateChanged(d, e)
        ));

    public ProjectTemplateViewModel SelectedTemplate
    {
      get { return (ProjectTemplateViewModel)GetValue(SelectedTemplateProperty); }
      set { SetValue(SelectedTemplateProperty, value); }
    }


    /// <summary>
    /// Stored only; no code in this class reads it.
    /// </summary>
    public static readonly DependencyProperty FocusServiceProperty =
      DependencyProperty.Register("FocusService", typeof(IFocusService),
      typeof(ProjectTemplateList));

    public IFocusService FocusService
    {
      get { return (IFocusService)GetValue(FocusServiceProperty); }
      set { SetValue(FocusServiceProperty, value); }
    }


    /// <summary>
    /// Stored only; this class never invokes the command itself.
    /// </summary>
    public static readonly DependencyProperty TemplateDoubleClickCommandProperty =
      DependencyProperty.Register("TemplateDoubleClickCommand", typeof(ICommand), typeof(ProjectTemplateList));

    public ICommand TemplateDoubleClickCommand
    {
      get { return (ICommand)GetValue(TemplateDoubleClickCommandProperty); }
      set { SetValue(TemplateDoubleClickCommandProperty, value); }
    }


    /// <summary>
    /// Registered read-only, so bindings can only read the description, and this class writes it
    /// through the private setter.
    /// </summary>
    public static readonly DependencyPropertyKey SelectedTemplateDescriptionKey =
      DependencyProperty.RegisterReadOnly("SelectedTemplateDescription", typeof(string), typeof(ProjectTemplateList), null);
    public static readonly DependencyProperty SelectedTemplateDescriptionProperty = SelectedTemplateDescriptionKey.DependencyProperty;

    public string SelectedTemplateDescription
    {
      get { return (string)GetValue(SelectedTemplateDescriptionProperty); }
      private set { SetValue(SelectedTemplateDescriptionKey, value); }
    }

    private static void OnSelectedTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var templateLst = d as ProjectTemplateList;
      var template = e.NewValue as ProjectTemplateViewModel;
      // For example, setting SelectedTemplate to null gives String.Empty rather than null, so a
      // bound text element shows nothing.
      templateLst.SelectedTemplateDescription = template == null ? String.Empty : templateLst.SelectedTemplate.TemplateDescription;
    }

    #endregion
  }
}
