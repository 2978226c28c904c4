/*
 * Provides last-in, first-out storage for the Store base's add, remove and peek operations, and
 * names the add and remove connectors Push and Pop. Every access to the inner stack takes a lock
 * on the stack object itself. This keeps pushes, pops, peeks, clears and the emptiness checks made
 * inside them from interleaving across threads. For example, pushing a then b makes the next pop
 * return b.
 */
using System;
using System.Linq;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Extensions;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;

namespace DALLETRA.TransformFramework.Features.Collections
{
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true,
        TemplateNameKey = "Template_Stack",
        DescriptionKey = "Description_Stack")]
    public class Stack<T> : Store<T>
    {
        #region Fields

        private System.Collections.Generic.Stack<T> m_stack = new System.Collections.Generic.Stack<T>();

        #endregion


        public Stack()
        {
        }

        public Stack(string name) : base(name)
        {
        }


        protected override string AddPlugDefaultUserName
        {
            get { return "Push"; }
        }

        protected override string RemovePlugDefaultUserName
        {
            get { return "Pop"; }
        }


        /// <summary>
        /// Reports emptiness through the out flag and returns default(T) when empty. Callers must
        /// check the flag rather than the value, because default(T) can also be a stored item.
        /// </summary>
        protected override T PeekAtStore(out bool empty)
        {
            lock (m_stack)
            {
                empty = IsEmpty;
                return !empty ? m_stack.Peek() : default(T);
            }
        }

        protected override void AddToStore(T data)
        {
            lock (m_stack)
                m_stack.Push(data);
        }

        /// <summary>
        /// Reports emptiness both before and after the pop. With one item, wasEmpty is false and
        /// isEmpty is true. With none, both are true and default(T) is returned.
        /// </summary>
        protected override T RemoveFromStore(out bool wasEmpty, out bool isEmpty)
        {
            T result;
            lock (m_stack)
            {
                wasEmpty = IsEmpty;
                result = !wasEmpty ? m_stack.Pop() : default(T);
                isEmpty = IsEmpty;
            }

            return result;
        }

        protected override bool IsEmpty
        {
            get
            {
                // The lock is re-entrant, so calling IsEmpty from inside the other locked methods
                // does not deadlock.
                lock (m_stack)
                    return !m_stack.Any();
            }
        }
        
        
        public override void Reset()
        {
            base.Reset();
            lock (m_stack)
                m_stack.Clear();
        }
    }
}
