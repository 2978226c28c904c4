/*
 * Mirrors interrupt control onto a RemoteFeatureGroup. Each override first does the local
 * InterruptManager action, then sends the same request to the group. A request aimed at one
 * interruptible is forwarded only if it is an IHierarchicalComponent, and it is identified by its
 * hierarchical name relative to the group, turned into an array. When the group rejects setting or
 * clearing a behaviour, the request is retried on the facade found through the group's parent
 * feature. It keeps moving outward until some group accepts it or no facade is found.
 */
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Server;
using System.Linq;
using System.Runtime.Serialization;
using System;
using DALLETRA.Common;

namespace DALLETRA.TransformFramework.Features.Specialist
{
    [Serializable]
    internal class RemoteInterruptManagerFacade : InterruptManager
    {
        private RemoteFeatureGroup m_group;

        public RemoteInterruptManagerFacade(RemoteFeatureGroup group)
        {
            // The group is required, because every forwarding call below uses it.
            ArgumentValidator.CheckForNullReference(group, "group");
            m_group = group;
        }

        public override void Pause()
        {
            base.Pause();
            m_group.Pause();
        }

        public override void Step()
        {
            base.Step();
            m_group.Step();
        }

        public override void Step(IInterruptible interruptible)
        {
            base.Step(interruptible);
            // An interruptible that is not an IHierarchicalComponent gets only the local step.
            var hierarchicalInterruptible = interruptible as IHierarchicalComponent;
            if (hierarchicalInterruptible != null)
            {
                var hierarchicalName = hierarchicalInterruptible.GetHierarchicalName(m_group).ToArray();
                m_group.Step(hierarchicalName);
            }
        }

        public override void Step(IInterruptible interruptible, int threadId)
        {
            base.Step(interruptible, threadId);
            var hierarchicalInterruptible = interruptible as IHierarchicalComponent;
            if (hierarchicalInterruptible != null)
            {
                var hierarchicalName = hierarchicalInterruptible.GetHierarchicalName(m_group).ToArray();
                m_group.Step(hierarchicalName, threadId);
            }
        }

        public override void Resume()
        {
            base.Resume();
            m_group.Resume();
        }

        public override void Resume(IInterruptible interruptible)
        {
            base.Resume(interruptible);
            var hierarchicalInterruptible = interruptible as IHierarchicalComponent;
            if (hierarchicalInterruptible != null)
            {
                var hierarchicalName = hierarchicalInterruptible.GetHierarchicalName(m_group).ToArray();
                m_group.Resume(hierarchicalName);
            }
        }

        public override void Resume(IInterruptible interruptible, int threadId)
        {
            base.Resume(interruptible, threadId);
            var hierarchicalInterruptible = interruptible as IHierarchicalComponent;
            if (hierarchicalInterruptible != null)
            {
                var hierarchicalName = hierarchicalInterruptible.GetHierarchicalName(m_group).ToArray();
                m_group.Resume(hierarchicalName, threadId);
            }
        }

        public override void SetBehaviour(IInterruptible interruptible, IInterruptBehaviour behaviour)
        {
            // Passing null for the serialized form lets the protected overload serialize the
            // behaviour itself when needed.
            SetBehaviour(interruptible, behaviour, null);
        }

        protected void SetBehaviour(IInterruptible interruptible, IInterruptBehaviour behaviour,
            byte[] serialisedBehaviour)
        {
            base.SetBehaviour(interruptible, behaviour);
            var hierarchicalInterruptible = interruptible as IHierarchicalComponent;
            if (hierarchicalInterruptible != null)
            {
                var hierarchicalName = hierarchicalInterruptible.GetHierarchicalName(m_group);
                var chain = hierarchicalName.ToArray();
                var success = false;
                // A null behaviour clears the interrupt instead of setting one.
                if (behaviour == null)
                {
                    success = m_group.ClearInterrupt(chain);
                }
                else
                {
                    // The behaviour is serialized with a Remoting streaming context at most once.
                    // The same bytes are passed outward on retries, so outer facades do not
                    // serialize it again.
                    serialisedBehaviour = serialisedBehaviour ??
                        SerializationUtil.SerializeToBytes(behaviour, new StreamingContext(StreamingContextStates.Remoting));
                    success = m_group.SetInterrupt(chain, serialisedBehaviour);
                }
                // A false result from the group starts the outward retry. The recursion stops when
                // GetOuterRemoteInterruptManagerFacade returns null.
                if (!success)
                {
                    var outerManagerFacade = GetOuterRemoteInterruptManagerFacade();
                    if (outerManagerFacade != null)
                    {
                        outerManagerFacade.SetBehaviour(interruptible, behaviour, serialisedBehaviour);
                    }
                }
            }
        }

        protected RemoteInterruptManagerFacade GetOuterRemoteInterruptManagerFacade()
        {
            // The lookup starts at the group's parent feature rather than at the group. The result
            // is null if no facilitator is found or if its manager is not a
            // RemoteInterruptManagerFacade.
            var interruptFacilitator = Feature.FindInFeatureHierarchy<IInterruptFacilitator>((IFeature)((Feature)m_group).Parent);
            if (interruptFacilitator != null)
            {
                return interruptFacilitator.InterruptManager as RemoteInterruptManagerFacade;
            }
            return null;
        }
    }
}
