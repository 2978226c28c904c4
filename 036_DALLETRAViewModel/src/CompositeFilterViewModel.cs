using Cinch;
using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.Extensions;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.MvvmCore.MenuItemProxies;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace DALLETRA.ViewModel
{
    public class CompositeFilterViewModel : ViewModelBase, IRenamable
    {    
        #region Static fields and constructor

        private static readonly ContextMenuProxy s_contextMenuSource;
        private static MethodInfo s_replaceCompositeFilterMethod;

        /// <summary>
        /// The method is looked up by name, so renaming ReplaceCompositeFilter or making it public
        /// leaves this null and drag-drop replacement fails at invoke time. The context menu proxy
        /// is shared by every instance.
        /// </summary>
        static CompositeFilterViewModel()
        {
            s_replaceCompositeFilterMethod = typeof(CompositeFilterViewModel).GetMethod("ReplaceCompositeFilter", 
                BindingFlags.Instance | BindingFlags.NonPublic);
            s_contextMenuSource = new ContextMenuProxy();
            var collection = s_contextMenuSource.Collection;
            collection.Add(new MenuItemEntry("RenameMenuItem"));
            collection.Add(new MenuItemEntry("DeleteMenuItem"));
        }

        #endregion

        #region Constructor

        public CompositeFilterViewModel(
            IMediator mediator, 
            ICompositeFilterSource source, 
            IMessageBoxHelper helper, 
            CompositeFilter cf)
        {
            ArgumentValidator.CheckForNullReference(mediator, "mediator");
            ArgumentValidator.CheckForNullReference(source, "source");
            ArgumentValidator.CheckForNullReference(helper, "helper");
            ArgumentValidator.CheckForNullReference(cf, "cf");

            m_mediator = mediator;
            m_source = source;
            m_helper = helper;
            CompositeFilter = cf;

            // The subscription keeps this viewmodel alive as long as the filter lives;
            // OnDiscarding removes it.
            cf.Changed += CompositeFilter_Changed;
            CreateCommands();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// All displayed properties derive from the composite filter, so any change to it must
        /// raise notifications for each of them.
        /// </summary>
        private void CompositeFilter_Changed(object sender, EventArgs e)
        {
            OnPropertyChanged(() => Name);
            OnPropertyChanged(() => Filter);
            OnPropertyChanged(() => FilterDataType);
            OnPropertyChanged(() => FilterDescription);
            OnPropertyChanged(() => NameAndType);
        }

        #endregion

        #region Public properties

        internal CompositeFilter CompositeFilter
        {
            get;
            private set;
        }

        [LocalizedDescription(typeof(TextResources), "LD_CompositeFilterViewModel_Name")]
        public String Name
        {
            get { return CompositeFilter.Name; }
            set
            {
                CompositeFilter.Name = value;
            }
        }

        [Browsable(false)]
        public object Filter
        {
            get { return CompositeFilter.Filter; }
            set
            {
                CompositeFilter.Filter = value;
            }
        }

        [LocalizedDescription(typeof(TextResources), "LD_CompositeFilterViewModel_FilterDataType")]
        public Type FilterDataType
        {
            get { return CompositeFilter.DataType; }
        }

        [LocalizedDescription(typeof(TextResources), "LD_CompositeFilterViewModel_FilterDescription")]
        public String FilterDescription
        {
            get { return CompositeFilter.FilterDescription; }
        }

        [Browsable(false)]
        public String NameAndType
        {
            get { return CompositeFilter.NameAndType; }
        }

        private bool m_isSelected;

        [Browsable(false)]
        public bool IsSelected
        {
            get { return m_isSelected; }
            set
            {
                SetProperty(ref m_isSelected, value, () => IsSelected);
            }
        }

        private bool m_isInRenameMode;

        [Browsable(false)]
        public bool IsInRenameMode
        {
            get { return m_isInRenameMode; }
            set
            {
                SetProperty(ref m_isInRenameMode, value, () => IsInRenameMode);
            }
        }

        #endregion

        #region Collection editing properties and support

        private void CreateCommands()
        {
            DragOverCommand = new SimpleCommand<object, EventToCommandArgs>(DragOverCommandExecuted);
            DropCommand = new SimpleCommand<object, EventToCommandArgs>(DropCommandExecuted);            
        }

        /// <summary>
        /// The command that gets executed when the user drags a filter with another
        /// composite filter laid over the top of this one.  That means that we are
        /// interested in replacing the composite filter in the cache because we can
        /// have updated a filter node in the workspace carrying a composite filter
        /// that the user wants to use again, or the user moved a filter node in the
        /// workspace that was formerly not attached to a composite filter and wants
        /// to save it in the cache for later use.
        /// 
        /// The DragOver command needs to be wired up to
        /// <see cref="UIElement.PreviewDragOver"/>.
        /// </summary>
        [Browsable(false)]
        public ICommand DragOverCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Only a drag carrying a wrapper with a non-null filter node is accepted, as a copy. The
        /// item is selected during the drag so the user can see which cache entry would be
        /// replaced.
        /// </summary>
        private void DragOverCommandExecuted(EventToCommandArgs args)
        {
            DragEventArgs e = args.EventArgs as DragEventArgs;
            FilterNodeViewModelWrapper wrapper = CompositeFilterCacheViewModel.GetWrapper(e.Data);
            object node = (wrapper == null) ? null : wrapper.FilterNode;            
            e.Effects = (node == null) ? DragDropEffects.None : DragDropEffects.Copy;            
            e.Handled = true;

            IsSelected = true;
        }

        /// <summary>
        /// The command that gets executed when the user performs a drag for a filter
        /// onto the composite filter cache.  That means that we are
        /// interested in replacing the composite filter in the cache because we can
        /// have updated a filter node in the workspace carrying a composite filter
        /// that the user wants to use again, or the user moved a filter node in the
        /// workspace that was formerly not attached to a composite filter and wants
        /// to save it in the cache for later use.
        /// 
        /// The Drop command should be wired up to
        /// <see cref="UIElement.Drop"/>.
        /// </summary>
        [Browsable(false)]
        public ICommand DropCommand
        {
            get;
            private set;
        }

        private void DropCommandExecuted(EventToCommandArgs args)
        {
            DragEventArgs e = args.EventArgs as DragEventArgs;
            ReplaceCompositeFilterInCache(e);
            e.Handled = true;
        }

        /// <summary>
        /// The check is repeated on drop because the data may differ from what was seen during
        /// drag-over.
        /// </summary>
        private void ReplaceCompositeFilterInCache(DragEventArgs e)
        {
            var wrapper = CompositeFilterCacheViewModel.GetWrapper(e.Data);
            var node = (wrapper == null) ? null : wrapper.FilterNode;
            if (node == null)
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            e.Effects = DragDropEffects.Copy;            
            ConfirmAndReplaceCompositeFilter(this, node);            
        }

        private void ConfirmAndReplaceCompositeFilter(
            CompositeFilterViewModel existing,
            object filterNode)
        {
            String caption = TextResources.MessageBox_Caption_CompositeFilterCache;
            String message = String.Format(
                TextResources.MessageBox_Text_ReplaceCompositeFilter,
                existing.Name);

            // Runs when the message box answers; only Yes replaces, while No and Cancel leave the
            // cache unchanged.
            Action<MessageBoxResult> resultAction = r =>
            {
                if (r == MessageBoxResult.Yes)
                {
                    // On a Yes result, we do the addition. 
                    Type[] typeArgs = filterNode.GetType().GetBaseGenericArguments(
                        typeof(FilterNodeViewModel<>));

                    // It is safe to assume that typeArgs contains one element
                    // because FilterNodeViewModel is a generic class with one
                    // type argument, and the call to GetBaseGenericArguments did
                    // not throw and exception.

                    MethodInfo method = s_replaceCompositeFilterMethod.MakeGenericMethod(typeArgs);
                    // Reflection is needed because the node is held as object, and the generic
                    // method needs the node's type argument to accept it as FilterNodeViewModel of
                    // T.
                    method.Invoke(this, new object[] { existing, filterNode });
                }
            };

            MessageBoxMediatorMessage mmm = new MessageBoxMediatorMessage(
                caption, message, resultAction);

            m_mediator.NotifyColleagues(
                "MessageBox_Question_YesNoCancel", mmm);
        }

        /// <summary>
        /// The old filter is removed before the new one is added, so the cache briefly lacks an
        /// entry; if the add fails, the old entry stays removed.
        /// </summary>
        private void ReplaceCompositeFilter<T>(
            CompositeFilterViewModel existing,
            FilterNodeViewModel<T> filterNode)
        {
            CompositeFilter cf = existing.CompositeFilter;
            m_source.Remove(cf);

            FilterNodeViewModelHelper.AddCompositeFilter(filterNode, m_source, m_helper);
        }

        public void Rename()
        {
            IsInRenameMode = true;
        }

        [Browsable(false)]
        public ContextMenuProxy ContextMenuSource
        {
            get { return s_contextMenuSource; }
        }

        private IMediator m_mediator;
        private ICompositeFilterSource m_source;
        private IMessageBoxHelper m_helper;

        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Unhooking here stops the composite filter from keeping a discarded viewmodel alive and
        /// notifying it.
        /// </summary>
        protected override void OnDiscarding()
        {
            base.OnDiscarding();
            CompositeFilter.Changed -= CompositeFilter_Changed;            
        }

        #endregion
    }
}
