/*
 * Builds up an instance of T by staging member values and applying them to a target on demand. The
 * static constructor reflects T once into a list of writable members, and each member becomes an
 * input plug whose position matches its index. Incoming values are staged per index in MemberValue
 * objects. "Set" supplies the target, and "Finish" applies every staged value to it, clears the
 * stage and the target, and sends the result through "Output". SyncLock guards the target and the
 * creation of the staging array.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

using DALLETRA.Common.Attributes;
using DALLETRA.Extensions;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.DataManipulation
{
    [FeatureAttribute(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_ObjectEditor", DescriptionKey = "Description_ObjectEditor")]
    [FeatureCategory(typeof(TextResources), "Category_DataManipulation")]
    [GenericParameter("T", typeof(TextResources), "GPD_ObjectEditor_T")]
    [FeatureConnectorDescription("Output", typeof(TextResources), "FCD_ObjectEditor_Output")]
    [FeatureConnectorDescription("Set", typeof(TextResources), "FCD_ObjectEditor_Set")]
    [FeatureConnectorDescription("Finish", typeof(TextResources), "FCD_ObjectEditor_Finish")]
    [Serializable]
    public class ObjectEditor<T>
        : MultipleInputTypeTransform
    {
        /// <summary>
        /// s_memberInfos and s_plugInfos are built in the same order, with public writable
        /// non-indexed properties first and then fields. Index i of one therefore names the same
        /// member as index i of the other.
        /// </summary>
        private static readonly MemberInfo[] s_memberInfos;
        private static readonly PlugInfo[] s_plugInfos;
        [NonSerialized]
        private volatile MemberValue[] m_memberValues;
        [NonSerialized]
        private ISocket m_outputSocket;
        [NonSerialized]
        private T m_target;

        static ObjectEditor()
        {
            // Indexers are left out because the compiled setter assigns to the member without any
            // index arguments.
            var rwProperties = typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p => p.HasPublicSetAccessor() && p.GetIndexParameters().Length == 0);
            var rwFields = typeof(T).GetReadWriteFields();
            s_memberInfos = rwProperties.Cast<MemberInfo>().Concat(rwFields).ToArray();
            var propertyPlugInfos = rwProperties.Select(pi => PlugInfo.Create(pi.Name, pi.PropertyType));
            var fieldPlugInfos = rwFields.Select(fi => PlugInfo.Create(fi.Name, fi.FieldType));
            s_plugInfos = propertyPlugInfos.Concat(fieldPlugInfos).ToArray();

            IsValueType = typeof(T).IsValueType;
        }

        private static bool IsValueType { get; set; }

        public ObjectEditor()
        { }

        public ObjectEditor(String name)
            : base(name)
        { }

        #region Implementation of IFeature

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            AddPlug<T>("Set", Set);
            AddPlug("Finish", OutputTarget);
        }

        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();

            AddSocket<T>("Output");
        }

        #endregion

        // Cached value to avoid requesting a socket named "Output" everytime
        protected ISocket OutputSocket
        {
            get
            {
                if (m_outputSocket == null)
                {
                    // Get the out socket explicitly by name. This will avoid anyone else adding new sockets
                    // that will mock up as the out socket.
                    m_outputSocket = GetSocketByName("Output");
                }
                return m_outputSocket;
            }
        }

        protected override PlugInfo[] GetPlugInfos()
        {
            return s_plugInfos;
        }

        protected override void ReceiveInput<TData>(TData data, int index)
        {
            // The plug index is used directly as a position into s_memberInfos and the staging
            // array.
            SetIndexedValue(index, data);
        }

        private MemberValue[] GetMemberValues()
        {
            // Double-checked creation, using the volatile field plus the lock, makes concurrent
            // first inputs share one array instead of each building its own.
            if (m_memberValues == null)
            {
                lock (SyncLock)
                {
                    if (m_memberValues == null)
                    {
                        m_memberValues = new MemberValue[s_plugInfos.Length];
                    }
                }
            }
            return m_memberValues;
        }

        private void SetIndexedValue<TData>(int index, TData value)
        {
            // Get/Create the values
            var values = GetMemberValues();
            var memberValue = values[index];
            // The first value for a member fixes TValue and compiles that member's setter. A later
            // value with a different TData would fail the cast to MemberValue<TData>, so each
            // member's input type must stay the same.
            if (memberValue == null)
            {
                // Create a setter for this type
                MemberInfo mi = s_memberInfos[index];
                memberValue = MemberValue.Create(mi, value);
                values[index] = memberValue;
            }
            else
            {
                var typedValue = (MemberValue<TData>)memberValue;
                typedValue.Value = value;
            }
        }

        private void CheckTarget(T target)
        {
            // For a value-type T this comparison is never true, so only a missing reference-type
            // target is rejected.
            if (target == null)
            {
                base.Throw(TextResources.ErrMsg_TargetObjectNotSet, true);
            }
        }

        protected virtual void Set(T data)
        {
            lock (SyncLock)
            {
                m_target = data;
            }
        }

        protected virtual void OutputTarget()
        {
            T target;
            lock (SyncLock)
            {
                // Applying the values and clearing the target happen inside one lock, so a
                // concurrent Set cannot swap the target between the two steps. Each Finish
                // therefore needs a fresh Set.
                target = m_target;
                if (target != null)
                {
                    SetValues(ref target); // "Lock" this target from being set by another thread while we send it away
                }
                ClearTarget();
            }

            // The check and the send run outside the lock, so downstream handlers do not run while
            // SyncLock is held. For example, a Finish with no prior Set yields default(T), which
            // for a class is null and is reported through Throw.
            CheckTarget(target);
            TriggerSocket(OutputSocket, target);
        }

        private void SetValues(ref T target)
        {
            // Reads the array without creating it; if no member has had input yet, there is
            // nothing to apply.
            MemberValue[] values = m_memberValues;
            if (values == null)
            {
                return;
            }
            // The target is passed by ref so assignments land in the caller's copy even when T is
            // a struct.
            foreach (MemberValue value in values)
            {
                if (value != null)
                {
                    try
                    {
                        // Null values are allowed here
                        value.SetValue(ref target);
                    }
                    catch (Exception ex)
                    {
                        Throw(String.Format(TextResources.ErrMsg_FailedToSetMemberValue, value), ex, true);
                    }
                    // Clearing after applying means each Finish uses only values received since
                    // the previous Finish. Members with no new input keep whatever the target
                    // already held.
                    value.Clear();
                }
            }
        }

        public override void Reset()
        {
            base.Reset();

            lock (SyncLock)
            {
                ClearTarget();
            }
            // Only the staged values are cleared. The MemberValue objects and their compiled
            // setters stay for reuse.
            ClearCachedValues();
        }

        private void ClearCachedValues()
        {
            MemberValue[] memberValues = m_memberValues;
            if (memberValues != null)
            {
                foreach (MemberValue memberValue in memberValues)
                {
                    if (memberValue != null)
                    {
                        memberValue.Clear();
                    }
                }
            }
        }

        private void ClearTarget()
        {
            m_target = default(T);
        }

        #region Nested Classes

        // Non generic version to make life easier
        private abstract class MemberValue
        {
            protected MemberValue()
            { }

            public abstract String Name { get; }

            /// <summary>
            /// Separates "no input since the last Clear" from an input of null or default. SetValue
            /// skips the first case but still assigns the second.
            /// </summary>
            protected bool ValueIsSet { get; set; }

            public abstract void SetValue(ref T target);

            public virtual void Clear()
            {
                ValueIsSet = false;
            }

            public static MemberValue Create<TValue>(MemberInfo mi, TValue value)
            {
                return new MemberValue<TValue>(mi, value);
            }
        }

        private sealed class MemberValue<TValue>
            : MemberValue
        {
            /// <summary>
            /// Takes T by ref so the same delegate can assign into a struct target as well as a
            /// class.
            /// </summary>
            private delegate void ValueSetterAction(ref T target, TValue value);

            private TValue m_value;
            private String m_name;
            private ValueSetterAction m_setAction;

            public MemberValue(MemberInfo info, TValue value)
            {
                Value = value;
                ValueIsSet = true;

                m_name = info.Name;

                // Create lambdas for access of fields or properties.
                Expression member;
                // These are the parameters of the setter (ref T target, TValue value); the body
                // built below is target.Member = value.
                var tp = Expression.Parameter(typeof(T).MakeByRefType());
                var vp = Expression.Parameter(typeof(TValue));

                MemberTypes mtype = info.MemberType;
                switch (mtype)
                {
                    case MemberTypes.Field:
                        member = Expression.Field(tp, (FieldInfo)info);
                        break;
                    case MemberTypes.Property:
                        member = Expression.Property(tp, (PropertyInfo)info);
                        break;
                    default:
                        // Only fields and properties can reach here, matching what the static
                        // constructor collects.
                        throw new InvalidOperationException();
                }

                // Compiled once per member and reused for every later value of that member.
                m_setAction = Expression.Lambda<ValueSetterAction>(Expression.Assign(member, vp), new[] { tp, vp }).Compile();
            }

            public TValue Value
            {
                get { return m_value; }
                set
                {
                    m_value = value;
                    // Every assignment, including null, marks the value as set.
                    ValueIsSet = true;
                }
            }

            public override void Clear()
            {
                base.Clear();
                m_value = default(TValue);
            }

            public override String Name
            {
                get { return m_name; }
            }

            public override void SetValue(ref T target)
            {
                if (ValueIsSet)
                {
                    m_setAction.Invoke(ref target, Value);
                }
            }

            #region Overrides of Object

            public override String ToString()
            {
                // Used in the failed-set error message, producing text such as "Age = 42".
                return String.Format("{0} = {1}", Name, Value);
            }

            #endregion
        }

        #endregion
    }
}
