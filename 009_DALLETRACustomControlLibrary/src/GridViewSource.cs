using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DALLETRA.CustomControlLibrary
{
    /// <summary>
    /// Defines the source members required to set the contents of the GridView control
    /// </summary>
    /// <typeparam name="T">The type of the items in <code>ItemsSource</code></typeparam>
    [ Serializable]
    public abstract class GridViewSource<T>
    {
        /// <summary>
        /// Sets out the GridViewColumns to be used in the grid view used to display the items
        /// </summary>
        public abstract GridViewColumn[] GridViewColumns { get; }

        /// <summary>
        /// The items that will be used to populate the grid view
        /// </summary>
        public virtual IEnumerable<T> ItemsSource { get; set; }

        /// <summary>
        /// Sets out the ToolBar items, regardless of the selected item
        /// </summary>
        public abstract object[] ToolBarItems { get; }

        /// <summary>
        /// The action to take when the GridView is 'actioned'. 
        /// </summary>
        /// <param name="item">The selected value in the grid view</param>
        public abstract void Action(T item);

        /// <summary>
        /// The action to take when an element carrying a Tag is clicked within the grid view. 
        /// </summary>
        /// <param name="item">The selected value in the grid view</param>
        /// <param name="innerItem">The Tag of the clicked element</param>
        public virtual void SelectInnerItem(T item, object innerItem)
        {
        }

    }   
}
