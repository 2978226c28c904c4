/*
 * Lets non-generic code add, edit, clear and query a filter on an object that implements
 * ILimitable<T> for a T known only at run time. Create finds T through IsLimitable, closes the
 * private generic factory over it by reflection, and returns a LimitableObject<T> whose members
 * forward to an IFilterEditor.
 */
namespace DALLETRA.ViewModel.Reference
{
    using System;
    using DALLETRA.Filters.Extensions;
    using DALLETRA.Filters;
    using DALLETRA.ViewModel.Services.Contracts;
    using System.Reflection;

    public abstract class LimitableObject
    {
        /// <summary>
        /// Looked up once by name. If CreateGenericInstance were renamed, this would be null and
        /// every Create call would throw.
        /// </summary>
        private static MethodInfo s_createGenericInstanceMethod = typeof(LimitableObject).GetMethod("CreateGenericInstance", BindingFlags.Static | BindingFlags.NonPublic);

        internal LimitableObject()
        {

        }

        public static LimitableObject Create(object limitable, IFilterEditor editor)
        {
            Type type;

            // Objects that aren't limitable yield null, so callers must check the result. A null
            // limitable throws here on GetType.
            if (!limitable.GetType().IsLimitable(out type))
            {
                return null;
            }

            var methodInfo = s_createGenericInstanceMethod.MakeGenericMethod(type);

            // Any exception thrown inside the invoked method reaches the caller wrapped in a
            // TargetInvocationException.
            return (LimitableObject)methodInfo.Invoke(null, new object[] { limitable, editor });
        }

        private static LimitableObject<T> CreateGenericInstance<T>(ILimitable<T> limitable, IFilterEditor editor)
        {
            return new LimitableObject<T>(limitable, editor);
        }

        public abstract void AddFilter();
        public abstract void EditFilter();
        public abstract void ClearFilter();
        public abstract bool HasFilter { get; }
    }

    internal sealed class LimitableObject<T> : LimitableObject
    {
        private ILimitable<T> m_limitable;
        private IFilterEditor m_editor;

        internal LimitableObject(ILimitable<T> limitable, IFilterEditor editor)
        {
            m_limitable = limitable;
            m_editor = editor;
        }

        public override void AddFilter()
        {
            m_editor.AddFilter<T>(m_limitable);
        }

        public override void EditFilter()
        {
            m_editor.EditFilter<T>(m_limitable);
        }

        public override void ClearFilter()
        {
            m_editor.ClearFilter<T>(m_limitable);
        }

        public override bool HasFilter
        {
            get
            {
                return m_limitable.Filter != null;
            }
        }
    }
}
