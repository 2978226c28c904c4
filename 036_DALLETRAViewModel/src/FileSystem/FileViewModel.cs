/*
 * Represents a file entry in a file-system tree. Construction and updates pass the path, time and
 * size to the shared base class, while the context menu, image name and empty tooltip are the same
 * for every file.
 */
using DALLETRA.MvvmCore.MenuItemProxies;

using System;

namespace DALLETRA.ViewModel.FileSystem
{
    internal sealed class FileViewModel : FileSystemEntityViewModel
    {
        /// <summary>
        /// The static constructor builds one menu holding only an open-file entry, and every
        /// instance returns it, so changing its collection changes the menu for all files.
        /// </summary>
        static readonly ContextMenuProxy s_contextMenuSource;

        static FileViewModel()
        {
            s_contextMenuSource = new ContextMenuProxy();

            var items = s_contextMenuSource.Collection;

            items.Add(new MenuItemEntry("OpenFileMenuItem"));
        }

        public FileViewModel(string path, DateTime lastModified, long size)
            : base(path, lastModified, size)
        {
        }

        public FileViewModel(string path, DateTime lastModified, long size, DirectoryViewModel parent)
            : base(path, lastModified, size, parent)
        {
        }

        public void Update(DateTime lastModified, long size)
        {
            this.LastModifiedValue = lastModified;

            Update(size);
        }

        public override ContextMenuProxy ContextMenuSource
        {
            get
            {
                return s_contextMenuSource;
            }
        }

        public override string ImageName
        {
            get
            {
                return "LogFile";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return null;
            }
        }
    }
}
