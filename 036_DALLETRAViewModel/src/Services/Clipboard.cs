/*
 * Application clipboard that keeps a cloned object in memory and puts only a marker format on the
 * Windows clipboard. Copy clones the object through the long operation service and sets the
 * marker. CanPaste requires both the stored clone and the marker, and checks the type. Paste skips
 * the marker check and returns a fresh Clone() of the stored copy on every call.
 */
namespace DALLETRA.ViewModel.Services
{
    using System;
    using System.ComponentModel.Composition;
    using System.Windows;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.Common;
    using DALLETRA.ViewModel.Services.Contracts;

    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportService(ServiceType.Global, typeof(IClipboard))]
    [Serializable]
    internal sealed class Clipboard : IClipboard
    {
        /// <summary>
        /// Used both as the format name and as the data stored under it; only its presence matters
        /// to CanPaste.
        /// </summary>
        private const string ClipboardFormat = "DALLETRA.ViewModel.Clipboard";

        [NonSerialized]
        private ILongOperationService m_service;

        // The last cloned copy. Needed so that clone doesn't happen infinitely.
        [NonSerialized]
        private ICloneable m_clonedObject;

        [ImportingConstructor]
        public Clipboard(ILongOperationService service)
        {
            ArgumentValidator.CheckForNullReference(service, "service");
            m_service = service;
        }

        public void Copy(ICloneable obj)
        {
            if (obj == null)
            {
                // Copying null clears the stored clone, so CanPaste then returns false. The marker
                // on the Windows clipboard is left as it is.
                m_clonedObject = null;
                return;
            }

            m_service.Invoke(() =>
            {
                var clonedObject = obj.Clone() as ICloneable;

                // If Clone returns something that isn't ICloneable, the previous clone and the
                // marker stay unchanged.
                if (clonedObject != null)
                {
                    m_clonedObject = clonedObject;
                    // The marker lets CanPaste notice when another program has replaced the
                    // clipboard contents, which hides the stale in-memory clone.
                    System.Windows.Clipboard.SetData(ClipboardFormat, ClipboardFormat);
                }
            });
        }

        public bool CanPaste<T>()
        {
            var clonedObject = m_clonedObject;

            // Example: after Copy of an object of type A, CanPaste<object>() is true until another
            // application overwrites the clipboard, while CanPaste<B>() is false for any B that A
            // isn't assignable to.
            return clonedObject != null && ClipboardIsInWindowsClipboard() && typeof(T).IsAssignableFrom(clonedObject.GetType());
        }

        private static bool ClipboardIsInWindowsClipboard()
        {
            return System.Windows.Clipboard.ContainsData(ClipboardFormat);
        }

        public T Paste<T>()
        {
            // Use a local variable to ensure that 'clone' is 
            // not set to null.
            var clone = m_clonedObject;

            if (clone == null)
            {
                return default(T);
            }
            else
            {
                object pastedObject = null;

                m_service.Invoke(() =>
                {
                    pastedObject = clone.Clone();
                });

                // A clone of the wrong type yields default(T) instead of throwing.
                if (pastedObject is T)
                {
                    return (T)pastedObject;
                }
                else
                {
                    return default(T);
                }
            }
        }
    }
}
