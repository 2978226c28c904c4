/*
 * A tree node for a filter group that accepts drag-and-drop of filter templates, and of composite
 * filters whose filter data type is exactly T. During drag-over it only reports the allowed
 * effect. On drop it either builds a new filter from the template's type through
 * FilterBuilderViewModel.CreateFilter, which yields null when type selection is cancelled, or
 * clones the composite's filter by serialization. It then adds the filter to the underlying group
 * and creates a selected node view-model for it, with this node as parent and the same mediator
 * and type selector. The display name comes from a FilterAttribute or the type's friendly name,
 * and UpdateName runs after the filter's properties or the children change.
 */
namespace DALLETRA.ViewModel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;
    using Cinch;
    using DALLETRA.Common;
    using DALLETRA.Extensions;
    using DALLETRA.Filters;
    using DALLETRA.Filters.Extensions;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Serialization;
    using DALLETRA.ViewModel.Reference;
    using DALLETRA.ViewModel.Services.Contracts;

    /// <summary>This type supports the FilterBuilder infrastructure and is not intended to be used directly from your code.</summary>
    public class FilterGroupNodeViewModel<T> : FilterNodeViewModel<T>
    {
        /// <summary>
        /// Kept so that node view-models and filters created for dropped items receive the same
        /// services as this node.
        /// </summary>
        private IMediator m_mediator;
        private ITypeSelector m_typeSelector;

        internal FilterGroupNodeViewModel(IFilterGroup<T> filterGroup, FilterGroupNodeViewModel<T> parent, IMediator mediator, ITypeSelector typeSelector)
            : base(filterGroup, parent)
        {
            // Both services are validated before any state is set, so a node is never built with a
            // missing mediator or type selector.
            ArgumentValidator.CheckForNullReference(mediator, "mediator");
            ArgumentValidator.CheckForNullReference(typeSelector, "typeSelector");

            m_mediator = mediator;
            m_typeSelector = typeSelector;

            SetDisplayName(filterGroup);
            CreateCommands();
        }

        private void SetDisplayName(IFilter<T> filter)
        {
            Type filterType = filter.GetType();
            // Inherited attributes are included; when several are found the first one supplies the
            // name, and with none the friendly name of the filter's runtime type is used.
            var attrs = filterType.GetCustomAttributes<FilterAttribute>(true);
            if (attrs.Length > 0)
            {
                DisplayName = attrs[0].DisplayName;
            }
            else
            {
                DisplayName = filterType.GetUserFriendlyName();
            }
        }

        /// <summary>Gets the DisplayName property.</summary>
        public string DisplayName { get; private set; }

        /// <summary>Updates the name after a property of the filter changes.</summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event data.</param>
        protected override void Filter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The base handler runs first so the name is recomputed only after the base class has
            // processed the property change.
            base.Filter_PropertyChanged(sender, e);
            UpdateName();
        }

        private void CreateCommands()
        {
            DragOverFilterGroupNodeCommand = new SimpleCommand<object, EventToCommandArgs>(this.DragOverFilterGroupNodeCommandExecuted);
            DropFilterGroupNodeCommand = new SimpleCommand<object, EventToCommandArgs>(this.DropFilterGroupNodeCommandExecuted);
        }

        /// <summary>Gets the DragOverFilterGroupNode command.</summary>
        public ICommand DragOverFilterGroupNodeCommand { get; private set; }

        private void DragOverFilterGroupNodeCommandExecuted(EventToCommandArgs args)
        {
            // IDataObject.GetData returns null when the drag data holds no object in the requested
            // format, which is what the null checks below rely on.
            var arg = args.EventArgs as DragEventArgs;
            object filterTemplateVM = arg.Data.GetData(typeof(FilterTemplateViewModel));
            var compositeFitlerVM = arg.Data.GetData(typeof(CompositeFilterViewModel)) as CompositeFilterViewModel;

            // && binds tighter than ||, so a template is accepted for any type, while a composite
            // is accepted only when its filter's data type is T; e.g. a composite over
            // IFilter<string> dragged onto a FilterGroupNodeViewModel<int> gets
            // DragDropEffects.None.
            if (filterTemplateVM != null || compositeFitlerVM != null && IsCompliantFilter(compositeFitlerVM.Filter))
            {
                arg.Effects = DragDropEffects.Copy;
            }
            else
            {
                arg.Effects = DragDropEffects.None;
            }

            // Marking the routed drag event handled stops it from also being processed by handlers
            // further up the element tree.
            arg.Handled = true;
        }

        /// <summary>Gets the DropFilterGroupNode command.</summary>
        public ICommand DropFilterGroupNodeCommand { get; private set; }

        private void DropFilterGroupNodeCommandExecuted(EventToCommandArgs args)
        {
            var arg = args.EventArgs as DragEventArgs;

            // try/finally ensures Handled is set even when creating, cloning or adding the filter
            // throws.
            try
            {
                object filterTemplateVM = arg.Data.GetData(typeof(FilterTemplateViewModel));
                var compositeFitlerVM = arg.Data.GetData(typeof(CompositeFilterViewModel)) as CompositeFilterViewModel;

                // The template format is checked first, so if the drag data carries both formats
                // the template wins and the composite is ignored.
                if (filterTemplateVM != null)
                {
                    var filterTemplate = (FilterTemplateViewModel)filterTemplateVM;
                    IFilter<T> filter = CreateFilter(filterTemplate.Type);
                    // No filter is created when its type selection is cancelled.
                    if (filter == null)
                    {
                        arg.Effects = DragDropEffects.None;
                    }
                    else
                    {
                        AddFilter(filter);
                        arg.Effects = DragDropEffects.Copy;
                    }
                }
                else if (compositeFitlerVM != null && IsCompliantFilter(compositeFitlerVM.Filter))
                {
                    var filter = (IFilter<T>)compositeFitlerVM.Filter;
                    bool fail;
                    // The group receives its own serialized copy rather than the instance held by
                    // the composite; when cloning fails, fail is true and nothing is added.
                    filter = SerializationUtil.Clone<IFilter<T>>(filter, out fail);
                    if (fail)
                    {
                        arg.Effects = DragDropEffects.None;
                    }
                    else
                    {
                        AddFilter(filter);
                        arg.Effects = DragDropEffects.Copy;
                    }
                }
                else
                {
                    arg.Effects = DragDropEffects.None;
                }
            }
            finally
            {
                arg.Handled = true; // Marked handled regardless of whether or not fail occurred
            }
        }

        /// <summary>
        /// The constructor received an IFilterGroup&lt;T&gt;, so this cast relies on Filter still
        /// being that group. The model is updated first, then the node view-model is created with
        /// this node as parent and selected.
        /// </summary>
        internal void AddFilter(IFilter<T> filter)
        {
            (Filter as IFilterGroup<T>).Add(filter);
            var vm = FilterBuilderViewModel.CreateFilterNodeViewModel<T>(filter, this, m_mediator, m_typeSelector);
            vm.IsSelected = true;
        }

        private IFilter<T> CreateFilter(Type filterType)
        {
            return (IFilter<T>)FilterBuilderViewModel.CreateFilter(filterType, typeof(T), m_mediator, m_typeSelector);
        }

        /// <summary>Updates the name after the children change.</summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event data.</param>
        protected override void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // As with property changes, the name is refreshed only after the base class has
            // handled the collection change.
            base.OnChildrenChanged(sender, e);
            UpdateName();
        }

        /// <summary>Moves the specified node to the new index.</summary>
        /// <param name="node">The node to move.</param>
        /// <param name="index">The new index.</param>
        public void RepositionAt(FilterNodeViewModel<T> node, int index)
        {
            // Reordering needs an IList; a Children collection of any other kind makes this method
            // throw InvalidOperationException.
            var list = Children as IList<FilterNodeViewModel<T>>;
            if (list == null)
            {
                string msg = string.Format("The underlying Children collection does not support this operation");
                throw new InvalidOperationException(msg);
            }

            // If node is not a child, Remove returns false and nothing changes. The index applies
            // to the list after removal: children [A,B,C] with A moved to 2 become [B,C] and then
            // [B,C,A].
            if (list.Remove(node))
            {
                list.Insert(index, node);
            }
        }

        private bool IsCompliantFilter(object filter)
        {
            Type filterDataType;
            return IsCompliantFilter(filter, out filterDataType);
        }

        private bool IsCompliantFilter(object filter, out Type filterDataType)
        {
            // Only an exact match with T counts; a filter over a derived or assignable type is not
            // compliant.
            return filter.GetType().IsFilter(out filterDataType) && filterDataType == typeof(T);
        }
    }
}
