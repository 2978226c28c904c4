/*
 * Undo record for setting one named property on several objects at once. Redo writes the same new
 * value to every target, and Undo writes each target's own saved old value back, matched by index.
 * The property is looked up by name on each target's runtime type, so targets of different types
 * work as long as each one has a public property with that name.
 */
using System;
using System.Reflection;
using DALLETRA.MvvmCore.UndoRedo;
using DALLETRA.Common;
using DALLETRA.TransformFramework.Features;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Resources;

namespace DALLETRA.ViewModel.UndoableActions
{
    internal sealed class ChangePropertyValueUndoableAction : UndoableActionBase
    {
        private Object[] m_targets;
        private Object[] m_oldValues;
        private Object m_newValue;
        private String m_propertyName;

        public ChangePropertyValueUndoableAction(Object[] targets, Object[] oldValues, Object newValue, String propertyName)
            :
        base (String.Format(TextResources.UndoableAction_ChangePropertyValue, propertyName))
        {
            // oldValues[i] belongs to targets[i], and arrays of unequal length are rejected so
            // Undo never indexes past either one.
            if (targets.Length != oldValues.Length)
            {
                throw new ArgumentException ("The number of targets and old values must be the same");
            }

            m_targets = targets;
            m_oldValues = oldValues;
            m_newValue = newValue;
            m_propertyName = propertyName;
        }

        public override void Redo()
        {
            foreach (Object target in m_targets)
            {
                PropertyInfo info = GetPropertyInfo (target, m_propertyName);

                SetValue(target, info, m_newValue);
            }
        }

        public override void Undo()
        {
            for (Int32 i = 0; i < m_targets.Length; i++)
            {
                PropertyInfo info = GetPropertyInfo(m_targets[i], m_propertyName);

                SetValue(m_targets[i], info, m_oldValues[i]);
            }
        }

        private static PropertyInfo GetPropertyInfo(Object target, String propertyName)
        {
            // A null target, or one whose type has no public property with this name, gives null,
            // and SetValue then skips it without an error.
            return
            (
                target == null
                    ? (null)
                    : (target.GetType().GetProperty(propertyName))
            );
        }

        private static void SetValue(Object target, PropertyInfo info, Object value)
        {
            if (info != null)
            {
                info.SetValue (target, value, null);
            }
        }
    }
}
