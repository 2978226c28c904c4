/*
 * Restores the docking manager's saved window layout from an XML file in the user's local
 * application data folder when the behavior attaches, and writes the layout back there when the
 * hosting window closes. The restore handler runs at most once: it is called directly if the
 * manager is already loaded, otherwise on its first Loaded event, and it unsubscribes itself
 * either way. When UndoableActionAdder is set, the restore goes through its
 * PerformOperationWithinUndoableTransaction instead of a direct RestoreLayout call. Loading and
 * saving share the one path built by GetLayoutFilePath.
 */
namespace DALLETRA.ProjectEditor.BlendBehaviors
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Interactivity;
    using AvalonDock;
    using DALLETRA.MvvmCore.Extensions;
    using DALLETRA.ViewModel.Services.Contracts;

    internal sealed class DockingManagerLayoutBehavior : Behavior<DockingManager>
    {
        /// <summary>
        /// Optional; while it is null the layout is restored with a plain RestoreLayout call.
        /// </summary>
        public static readonly DependencyProperty UndoableActionAdderProperty =
            DependencyProperty.Register(
                "UndoableActionAdder",
                typeof(IUndoableActionAdder),
                typeof(DockingManagerLayoutBehavior)
            );

        public IUndoableActionAdder UndoableActionAdder
        {
            get { return (IUndoableActionAdder)GetValue(UndoableActionAdderProperty); }
            set { SetValue(UndoableActionAdderProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            DockingManager dm = AssociatedObject;

            // Restore the layout once the docking manager is loaded, or right away if it
            // already is.  A layout file that cannot be restored is deleted.
            RoutedEventHandler handler = null;
            // Declared first and assigned afterwards so the lambda can refer to itself when it
            // unsubscribes at its end.
            handler = (s, e) =>
                {
                    string layoutFilePath = GetLayoutFilePath();

                    if (File.Exists(layoutFilePath))
                    {
                        try
                        {
                            if (UndoableActionAdder == null)
                            {
                                dm.RestoreLayout(layoutFilePath);
                            }
                            else
                            {
                                UndoableActionAdder.PerformOperationWithinUndoableTransaction(
                                    string.Empty,
                                    true,
                                    () =>
                                    {
                                        dm.RestoreLayout(layoutFilePath);
                                        return false;
                                    }
                                );
                            }
                        }
                        catch
                        {
                            // Any exception from the restore, including one raised through the
                            // adder, removes the file, so the next attach skips the restore until
                            // the closing handler writes a new one.
                            File.Delete(layoutFilePath);
                        }
                    }

                    // Removing a handler that was never added, as happens on the direct call
                    // below, has no effect.
                    dm.Loaded -= handler;
                };

            if (dm.IsLoaded)
            {
                // The handler ignores its sender and arguments, so null is passed for both.
                handler(null, null);
            }
            else
            {
                dm.Loaded += handler;
            }

            // Save the layout when the window is closing.
            Window w = dm.GetWindow();
            // Without a window no closing handler is attached, so the layout can be restored but
            // is never saved.
            if (w != null)
            {
                w.Closing += (s, e) =>
                    {
                        // Never save the layout if the window was never loaded.
                        if (w.IsLoaded)
                        {
                            string filePath = GetLayoutFilePath();
                            dm.SaveLayout(filePath);
                        }
                    };
            }
        }

        private static string GetLayoutFilePath()
        {
            // Example: with local application data at <local app data>, the path is <local app
            // data>\TransformStudioLayout.xml.
            return Path.Combine(GetLocalApplicationDataPath(), s_layoutFileName);
        }

        private static string GetLocalApplicationDataPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        }

        private static readonly string s_layoutFileName = "TransformStudioLayout.xml";
    }
}
