/*
 * Window menu item whose child list mirrors the recently active documents. The first child is
 * always a fixed close-all-documents entry. When the source has any documents, a separator
 * follows, then one entry per document in the order Fetch returns them. The list is rebuilt in the
 * constructor and on each RecentActiveDocumentsChanged event, and OnDiscarding removes the handler
 * so the source stops calling back into this item.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.MvvmCore.MenuItemProxies;
    using DALLETRA.Common;
    using DALLETRA.Resources;
    using System.Linq;
    using DALLETRA.ViewModel.Services.Contracts;

    [ExportViewModel("DALLETRA.ViewModel.WindowMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class WindowMenuItemViewModel : MenuItemViewModelBase
    {
        /// <summary>
        /// Mutable backing list; index 0 holds the close-all entry, which survives every rebuild.
        /// </summary>
        private List<MenuItemProxy> m_children;

        [ImportingConstructor]
        public WindowMenuItemViewModel(IMediator mediator, IRecentActiveDocumentsSource source) : base(mediator)
        {
            ArgumentValidator.CheckForNullReference(source, "source");
            Source = source;
            Header = TextResources.MenuItem_Window_Name;
            // The list is built before subscribing, so Children is filled even if no change event
            // ever fires.
            UpdateChildren();
            source.RecentActiveDocumentsChanged += Source_RecentActiveDocumentsChanged;
        }

        private void Source_RecentActiveDocumentsChanged(object sender, EventArgs e)
        {
            UpdateChildren();
        }

        /// <summary>
        /// Updates the child menu items whenever the recent active documents are updated.
        /// </summary>
        private void UpdateChildren()
        {
            // Created on the first call only, so the close-all entry is added once and then
            // reused.
            if (m_children == null)
            {
                m_children = new List<MenuItemProxy>();
                m_children.Add(new MenuItemEntry("CloseAllDocumentsMenuItem"));
            }

            // Drops everything after index 0. Example: with 2 documents the list holds 4 items
            // (entry, separator, 2 documents), so this removes 3 and leaves 1. On the first call
            // Count is 1, so it removes 0.
            m_children.RemoveRange(1, m_children.Count - 1);

            WorkspaceViewModelBase[] documents = Source.Fetch();

            // With no documents, no separator is added and the menu shows only the close-all
            // entry.
            if (documents.Length > 0)
            {
                m_children.Add(new MenuItemSeparator());

                foreach (var document in documents)
                {
                    m_children.Add(new ActiveDocumentMenuItemEntry("RecentActiveDocumentMenuItem", document));
                }
            }

            // Raised on every rebuild so that bindings read Children again.
            OnPropertyChanged(() => Children);
        }

        private IRecentActiveDocumentsSource Source { get; set; }

        public MenuItemProxy[] Children
        {
            get
            {
                // ToArray returns a new array on each read, so callers can't alter the internal
                // list.
                return m_children.ToArray();
            }
        }

        protected override void ExecuteCommand(object parameter)
        {

        }

        protected override void OnDiscarding()
        {
            base.OnDiscarding();
            Source.RecentActiveDocumentsChanged -= Source_RecentActiveDocumentsChanged;
        }
    }
}
