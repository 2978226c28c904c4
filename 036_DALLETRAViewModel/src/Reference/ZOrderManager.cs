using System.Collections.Generic;
using System.Linq;
using DALLETRA.ViewModel.Visuals;

namespace DALLETRA.ViewModel.Reference
{
    /// <summary>
    /// Restacks the framework visuals of one canvas. Higher z-orders draw on top; the selected
    /// items keep their order among themselves. Each change goes through the ZOrder setter, which
    /// records it for undo.
    /// </summary>
    internal sealed class ZOrderManager
    {
        private ICollection<VisualViewModel> m_visualViewModels;

        public ZOrderManager(ICollection<VisualViewModel> visualViewModels)
        {
            m_visualViewModels = visualViewModels;
        }

        /// <summary>
        /// The highest z-order among the canvas's framework visuals other than the one given, or
        /// zero when there are none.
        /// </summary>
        public int GetTopZOrder(VisualViewModel except)
        {
            var others = m_visualViewModels.OfType<FrameworkVisualViewModel>().Where(vm => vm != except).ToArray();
            return others.Length == 0 ? 0 : others.Max(vm => vm.ZOrder);
        }

        /// <summary>
        /// Puts the selected items above every other item.
        /// </summary>
        public void BringToFront(FrameworkVisualViewModel[] selectedItems)
        {
            int top = m_visualViewModels.OfType<FrameworkVisualViewModel>().Except(selectedItems)
                .Select(vm => vm.ZOrder).DefaultIfEmpty(0).Max();
            foreach (var vm in selectedItems.OrderBy(vm => vm.ZOrder))
            {
                vm.ZOrder = ++top;
            }
        }

        /// <summary>
        /// Puts the selected items below every other item.
        /// </summary>
        public void SendToBack(FrameworkVisualViewModel[] selectedItems, VisualViewModel[] allItems)
        {
            int bottom = allItems.OfType<FrameworkVisualViewModel>().Except(selectedItems)
                .Select(vm => vm.ZOrder).DefaultIfEmpty(0).Min();
            foreach (var vm in selectedItems.OrderByDescending(vm => vm.ZOrder))
            {
                vm.ZOrder = --bottom;
            }
        }

        /// <summary>
        /// Moves the selected items one place up the stack, past the next unselected item above.
        /// </summary>
        public void BringForward(FrameworkVisualViewModel[] selectedItems, VisualViewModel[] allItems)
        {
            var stack = Restack(allItems, selectedItems, true);
            Apply(stack);
        }

        /// <summary>
        /// Moves the selected items one place down the stack, past the next unselected item below.
        /// </summary>
        public void SendBackward(FrameworkVisualViewModel[] selectedItems, VisualViewModel[] allItems)
        {
            var stack = Restack(allItems, selectedItems, false);
            Apply(stack);
        }

        /// <summary>
        /// Returns the visuals bottom to top with each selected item swapped past its neighbour in
        /// the direction asked.
        /// </summary>
        private static List<FrameworkVisualViewModel> Restack(VisualViewModel[] allItems, FrameworkVisualViewModel[] selectedItems, bool up)
        {
            var stack = allItems.OfType<FrameworkVisualViewModel>().OrderBy(vm => vm.ZOrder).ToList();
            var selected = new HashSet<FrameworkVisualViewModel>(selectedItems);
            if (up)
            {
                for (int i = stack.Count - 2; i >= 0; i--)
                {
                    if (selected.Contains(stack[i]) && !selected.Contains(stack[i + 1]))
                    {
                        Swap(stack, i, i + 1);
                    }
                }
            }
            else
            {
                for (int i = 1; i < stack.Count; i++)
                {
                    if (selected.Contains(stack[i]) && !selected.Contains(stack[i - 1]))
                    {
                        Swap(stack, i, i - 1);
                    }
                }
            }
            return stack;
        }

        private static void Swap(List<FrameworkVisualViewModel> stack, int a, int b)
        {
            var tmp = stack[a];
            stack[a] = stack[b];
            stack[b] = tmp;
        }

        /// <summary>
        /// Hands the existing z-orders, lowest first, to the restacked items from the bottom up,
        /// so that only the items that swapped places change; equal z-orders are then raised just
        /// enough to keep the new order.
        /// </summary>
        private static void Apply(List<FrameworkVisualViewModel> stack)
        {
            int[] values = stack.Select(vm => vm.ZOrder).OrderBy(z => z).ToArray();
            int previous = int.MinValue;
            for (int i = 0; i < stack.Count; i++)
            {
                int value = values[i] <= previous ? previous + 1 : values[i];
                stack[i].ZOrder = value;
                previous = value;
            }
        }
    }
}
