/*
 * Stands in for a thread waiting room whose data lives in a remote feature group. Each query works
 * out the interruptible's hierarchical name relative to that group and forwards the name elements
 * to the group. If no name can be formed, because the interruptible is not a hierarchical
 * component or yields no name, GetData and GetPropertyValues return null and SetData reports
 * failure. For data returned by GetData, the name is replaced with the name the interruptible
 * gives for a null root.
 */
using System;
using DALLETRA.Common;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Server.Services;

namespace DALLETRA.TransformFramework.Features.Specialist
{
    /// <summary>
    ///   A facade for remote thread waiting rooms to enable remote access.
    /// </summary>
    [Serializable]
    internal sealed class RemoteThreadWaitingRoomFacade : ThreadWaitingRoom
    {
        /// <summary>
        ///   Creates a new facade instance.
        /// </summary>
        /// <param name="interruptible">
        ///   The interruptible that this facade is responsible for
        /// </param>
        /// <param name="group">
        ///   The facade group that tasks are delegated to
        /// </param>
        public RemoteThreadWaitingRoomFacade(IInterruptible interruptible, RemoteFeatureGroup group)
            : base(interruptible)
        {
            // A null group is rejected at construction, so the later calls on m_group need no null
            // check.
            ArgumentValidator.CheckForNullReference(group, "group");
            m_group = group;
        }

        /// <summary>
        /// Returns null when no name can be formed; each public member checks this before calling
        /// the group.
        /// </summary>
        private string[] GetInterruptibleHierarchicalNameElements()
        {
            IHierarchicalName hierarchicalName = GetInterruptibleHierarchicalName(m_group);
            if (null != hierarchicalName)
            {
                return hierarchicalName.ToArray();
            }
            return null;
        }

        private IHierarchicalName GetInterruptibleHierarchicalName(object root)
        {
            // An interruptible that is not a hierarchical component has no name, so every call
            // falls back to its null or failure result.
            IHierarchicalComponent hierarchicalComponent = Interruptible as IHierarchicalComponent;
            if (null != hierarchicalComponent)
            {
                return hierarchicalComponent.GetHierarchicalName(root);
            }
            return null;
        }

        /// <inheritdoc/>
        public override ThreadData GetData(int threadId)
        {
            string[] hierarchicalNameElements = GetInterruptibleHierarchicalNameElements();
            ThreadData result;
            if (null == hierarchicalNameElements)
            {
                result = null;
            }
            else
            {
                result = m_group.GetData(hierarchicalNameElements, threadId);
                // The group returns a name computed relative to itself, and that name is
                // overwritten here.
                CorrectThreadDataName(result);
            }

            return result;
        }

        /// <inheritdoc/>
        public override ThreadData[] GetPropertyValues(int threadId, string[] hierarchicalParentPropertyName)
        {
            string[] hierarchicalNameElements = GetInterruptibleHierarchicalNameElements();
            if (null != hierarchicalNameElements)
            {
                return m_group.GetPropertyValues(hierarchicalNameElements, threadId, hierarchicalParentPropertyName);
            }
            return null;
        }

        private void CorrectThreadDataName(ThreadData item)
        {
            if (null == item)
            {
                return;
            }

            // A null root is passed here instead of the group, which gives the name the
            // interruptible reports without a group as root.
            IHierarchicalName hierarchicalName = GetInterruptibleHierarchicalName(null);
            if (null != hierarchicalName)
            {
                string name = hierarchicalName.ToString();
                item.Name = name;
            }
        }

        /// <inheritdoc/>
        public override SetDataResult SetData(int threadId, string[] hierarchicalPropertyName, string data)
        {
            string[] hierarchicalNameElements = GetInterruptibleHierarchicalNameElements();
            if (null != hierarchicalNameElements)
            {
                return m_group.SetData(hierarchicalNameElements, threadId, hierarchicalPropertyName, data);
            }
            // Without a name there is nothing to address, so the result is a failed result rather
            // than null.
            return new SetDataResult() { Succeeded = false };
        }

        /// <summary>
        /// Every query is forwarded to this group, and it is never null.
        /// </summary>
        private RemoteFeatureGroup m_group;
    }
}
