/*
 * Extends PropertyEditor with a bindable BindableEditors collection. Each time a new collection is
 * assigned, the inherited Editors list is cleared and refilled with one PropertyTools TypeEditor
 * per ITypeEditor, copied from its EditedType and EditorTemplate. Items added to or removed from
 * the same collection instance are not picked up; only assigning a new value rebuilds the list.
 */
using System.Collections.Generic;
using System.Windows;

using PropertyTools.Wpf;

using DALLETRA.TypeEditor.Wpf;

namespace DALLETRA.ProjectEditor.Controls
{
  public class BindablePropertyEditor : PropertyEditor
  {
    #region Dependency Properties
    public static readonly DependencyProperty BindableEditorsProperty =
      DependencyProperty.Register("BindableEditors", typeof(IEnumerable<ITypeEditor>), typeof(BindablePropertyEditor),
        new PropertyMetadata(OnBindableEditorsChanged));

    static void OnBindableEditorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
    {
      var propEdit = (BindablePropertyEditor)d;
      var values = (IEnumerable<ITypeEditor>)args.NewValue;
      var editors = propEdit.Editors;
      // Clearing first means a null value leaves no editors, and editors from an earlier
      // collection never remain.
      editors.Clear();
      if (values != null)
      {
        foreach (var typeEditor in values)
        {
          var editor = Transform(typeEditor);
          editors.Add(editor);
        }
      }
    }

    /// <summary>
    /// AllowExpand is always false for the editors built here.
    /// </summary>
    static PropertyTools.Wpf.TypeEditor Transform(ITypeEditor typeEditor)
    {
      return new PropertyTools.Wpf.TypeEditor()
      {
        AllowExpand = false,
        EditedType = typeEditor.EditedType, 
        EditorTemplate = typeEditor.EditorTemplate
      };
    }

    // Register the TypeEditors
    public IEnumerable<ITypeEditor> BindableEditors
    {
      get { return (IEnumerable<ITypeEditor>)GetValue(BindableEditorsProperty); }
      set { SetValue(BindableEditorsProperty, value); }
    }
    #endregion
  }
}
