/*
 * Represents a directory in the file-system view model tree, built on the shared file-system
 * entity base. It offers no context menu, shows its full path as a tooltip, and picks its icon
 * from its expanded state. Its children are shown through a collection view sorted by
 * LastModifiedValue, newest first.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using DALLETRA.MvvmCore.MenuItemProxies;

namespace DALLETRA.ViewModel.FileSystem
{
    internal sealed class DirectoryViewModel : FileSystemEntityViewModel
    {
        public DirectoryViewModel(string path)
            : base(path)
        {
        }

        public DirectoryViewModel(string path, DirectoryViewModel parent)
            : base(path, parent)
        {
        }

        public override ContextMenuProxy ContextMenuSource
        {
            get
            {
                return null;
            }
        }

        public override string ImageName
        {
            get
            {
                return IsExpanded ? "OpenFolder" : "ClosedFolder";
            }
        }

        public override string ToolTipText
        {
            get
            {
                return FullPath;
            }
        }

        public override bool IsExpanded
        {
            get
            {
                return base.IsExpanded;
            }
            set
            {
                base.IsExpanded = value;
                // ImageName is computed from IsExpanded and has no setter of its own, so without
                // this notification bound views would keep showing the old folder icon.
                OnPropertyChanged(() => ImageName);
            }
        }

        protected override ICollectionView CreateCollectionView(ICollection<FileSystemEntityViewModel> collection)
        {
            var collectionViewSource = new CollectionViewSource { Source = collection };

            collectionViewSource.SortDescriptions.Add(
                new SortDescription("LastModifiedValue", ListSortDirection.Descending));

            return collectionViewSource.View;
        }
    }
}
