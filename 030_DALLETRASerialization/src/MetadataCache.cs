using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace DALLETRA.Serialization
{
    /// <summary>
    /// The state of one stream being written or read: the string and type tables, the ids of the
    /// objects met so far, the objects recreated so far, and the reflection the fields need.
    /// </summary>
    internal sealed class MetadataCache
    {
        public MetadataCache(StreamingContext context, ISurrogateSelector surrogateSelector, SerializationBinder binder)
        {
            m_context = context;
            m_surrogateSelector = surrogateSelector;
            m_binder = binder;
            // Load replaces this with the width recorded in the stream.
            EncodingUsesLargePointerSize = IntPtr.Size == 8;
        }

        /// <summary>
        /// Gets whether pointers in the stream are 8 bytes wide (else 4).
        /// </summary>
        public bool EncodingUsesLargePointerSize { get; private set; }

        #region Writing

        public RegisteredObjectInfo Register(object obj, bool registerType)
        {
            bool firstTime;
            // Ids follow reference identity: the same object always gets the same id, and
            // firstTime is false after its first call. A TypeId of -1 marks a type left
            // unregistered.
            var info = new RegisteredObjectInfo
            {
                ObjectId = (int)m_objectIds.GetId(obj, out firstTime),
                Type = obj.GetType(),
                TypeId = -1
            };
            info.IsNew = firstTime;

            if (registerType)
                info.TypeId = Register(info.Type);

            return info;
        }

        public int Register(Type type)
        {
            int id;
            if (!m_typeIds.TryGetValue(type, out id))
            {
                // Ids are dense and equal the index in m_types, e.g. the first type is 0 and the
                // next is 1. Save writes the names in this order.
                m_typeIds[type] = id = m_types.Count;
                m_types.Add(type);
            }
            return id;
        }

        public int Register(string s)
        {
            return m_strings.Register(s);
        }

        public void Encode(object value, Stream stream)
        {
            FieldFactory.GetField(value).WriteObject(value, stream, m_context, this);
        }

        /// <summary>
        /// Writes the pointer size, the string table and the type table; called once the
        /// objects are encoded, as encoding fills the tables.
        /// </summary>
        public void Save(Stream stream)
        {
            // Each type takes two string ids: type id 3 uses entry 6 for the assembly and entry 7
            // for the type name.
            var typeNameIds = new int[m_types.Count * 2];

            for (int i = 0; i < m_types.Count; i++)
            {
                string assemblyName = null, typeName = null;

                // The binder may leave either name null; the real name is used then.
                if (m_binder != null)
                    m_binder.BindToName(m_types[i], out assemblyName, out typeName);

                // Registering the names adds strings to the table, so this must finish before the
                // table is written below.
                typeNameIds[2 * i] = Register(assemblyName ?? m_types[i].Assembly.FullName);
                typeNameIds[2 * i + 1] = Register(typeName ?? m_types[i].FullName);
            }

            // Load reads these back in the same order.
            stream.Write(EncodingUsesLargePointerSize);
            m_strings.Save(stream);
            stream.Write(m_types.Count);

            foreach (var id in typeNameIds)
                stream.Write(id);
        }

        public void InvokeOnSerializingCallbacks(object obj)
        {
            InvokeCallbacks(obj, typeof(OnSerializingAttribute));
        }

        public void InvokeOnSerializedCallbacks(object obj)
        {
            InvokeCallbacks(obj, typeof(OnSerializedAttribute));
        }

        public IEnumerable<IGrouping<Type, FieldInfo>> GetSerializableFieldsGroupedByType(Type type)
        {
            return GetSerializableFields(type).GroupBy(f => f.DeclaringType);
        }

        #endregion

        #region Reading

        public void Load(Stream stream)
        {
            EncodingUsesLargePointerSize = stream.ReadBool();
            m_strings.Load(stream);

            int typeCount = stream.ReadInt32();
            m_typeNames = new string[typeCount * 2];

            for (int i = 0; i < m_typeNames.Length; i++)
                m_typeNames[i] = m_strings.GetString(stream.ReadInt32());

            // Types are resolved only when GetType first asks for them.
            m_loadedTypes = new Type[typeCount];
        }

        public object Decode(Stream stream)
        {
            return FieldFactory.GetField(stream.ReadFieldCode()).Read(stream, m_context, this);
        }

        public string GetString(int id)
        {
            return m_strings.GetString(id);
        }

        /// <summary>
        /// Resolves a type of the type table: through the binder if there is one, else by name in
        /// the assembly of that simple name, whatever its version, so that streams read on
        /// other runtimes and builds.
        /// </summary>
        public Type GetType(int id)
        {
            var type = m_loadedTypes[id];
            if (type == null)
            {
                string assemblyName = m_typeNames[2 * id], typeName = m_typeNames[2 * id + 1];

                if (m_binder != null)
                    type = m_binder.BindToType(assemblyName, typeName);

                // throwOnError is false, so a missing type yields null and the message below names
                // both parts.
                if (type == null)
                    type = Type.GetType(typeName + ", " + assemblyName, ResolveAssembly, null, false);

                if (type == null)
                {
                    throw new SerializationException(string.Format(
                        "Unable to find type '{0}' in assembly '{1}'.", typeName, assemblyName));
                }

                m_loadedTypes[id] = type;
            }
            return type;
        }

        private static Assembly ResolveAssembly(AssemblyName name)
        {
            // The first loaded assembly with that simple name wins, even if several versions are
            // loaded.
            var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name.Name);
            if (loaded != null)
                return loaded;

            try
            {
                return Assembly.Load(name.Name);
            }
            catch (IOException)
            {
                // Load failures derived from IOException end as null here; other failures
                // propagate.
                return null;
            }
        }

        public void InvokeOnDeserializingCallbacks(object obj)
        {
            InvokeCallbacks(obj, typeof(OnDeserializingAttribute));
        }

        public void StoreRecreatedObject(int objectId, object obj)
        {
            m_recreatedObjects[objectId] = obj;
            // Recreation order is kept because the callbacks later run in it.
            m_recreationOrder.Add(obj);

            List<PendingObjectTicket> tickets;
            if (m_pendingTickets.TryGetValue(objectId, out tickets))
            {
                // Removed before the tickets run, so an unresolved id is exactly one that is still
                // in the map.
                m_pendingTickets.Remove(objectId);
                foreach (var ticket in tickets)
                    ticket.Invoke(obj);
            }
        }

        /// <summary>
        /// Returns the recreated object of the id, or a ticket that receives it once it is stored.
        /// </summary>
        public object GetRecreatedObject(int objectId)
        {
            object obj;
            if (m_recreatedObjects.TryGetValue(objectId, out obj))
                return obj;

            List<PendingObjectTicket> tickets;
            if (!m_pendingTickets.TryGetValue(objectId, out tickets))
                m_pendingTickets[objectId] = tickets = new List<PendingObjectTicket>();

            // Each read of an id not yet stored gets its own ticket; all of them are served when
            // the object is stored.
            var ticket = new PendingObjectTicket();
            tickets.Add(ticket);
            return ticket;
        }

        /// <summary>
        /// Raises the [OnDeserialized] callbacks and then <see cref="IDeserializationCallback"/>
        /// of every recreated object, once the whole graph is read.
        /// </summary>
        public void RaiseDeserializationEvents()
        {
            // A ticket still waiting means an id was read but its object was never stored.
            if (m_pendingTickets.Count > 0)
                throw new SerializationException("The stream refers to objects it does not hold.");

            foreach (var obj in m_recreationOrder)
                InvokeCallbacks(obj, typeof(OnDeserializedAttribute));

            // Every [OnDeserialized] method has run before any OnDeserialization call, and that
            // call gets a null sender.
            foreach (var callback in m_recreationOrder.OfType<IDeserializationCallback>())
                callback.OnDeserialization(null);
        }

        public ConstructorInfo GetDeserializationConstructor(Type type)
        {
            // A type without this constructor yields null, and the null is cached too.
            return s_constructors.GetOrAdd(type, t => t.GetConstructor(
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new[] { typeof(SerializationInfo), typeof(StreamingContext) }, null));
        }

        public int GetMandatoryFieldCount(Type type)
        {
            return s_mandatoryFieldCounts.GetOrAdd(type, t => GetSerializableFields(t)
                .Count(f => !Attribute.IsDefined(f, typeof(OptionalFieldAttribute))));
        }

        #endregion

        public ISerializationSurrogate GetSurrogate(Type type)
        {
            return GetSurrogate(type, out _);
        }

        public ISerializationSurrogate GetSurrogate(Type type, out ISurrogateSelector selector)
        {
            selector = null;
            return m_surrogateSelector == null
                ? null
                : m_surrogateSelector.GetSurrogate(type, m_context, out selector);
        }

        private static FieldInfo[] GetSerializableFields(Type type)
        {
            return s_serializableFields.GetOrAdd(type, t =>
            {
                // If this throws, nothing is cached, so the check throws again on every call for
                // that type.
                FieldFactory.CheckIsSerializable(t);
                return FormatterServices.GetSerializableMembers(t).Cast<FieldInfo>().ToArray();
            });
        }

        private void InvokeCallbacks(object obj, Type attributeType)
        {
            var methods = s_callbacks.GetOrAdd(Tuple.Create(obj.GetType(), attributeType), key =>
            {
                var hierarchy = new List<Type>();
                // Base types come first, so a base class's callbacks run before the derived
                // class's. DeclaredOnly lists each method only once.
                for (var t = key.Item1; t != null; t = t.BaseType)
                    hierarchy.Insert(0, t);

                return hierarchy
                    .SelectMany(t => t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(m => Attribute.IsDefined(m, key.Item2))
                    .ToArray();
            });

            // Callbacks must take exactly one StreamingContext parameter.
            foreach (var method in methods)
                method.Invoke(obj, new object[] { m_context });
        }

        private readonly StreamingContext m_context;
        private readonly ISurrogateSelector m_surrogateSelector;
        private readonly SerializationBinder m_binder;
        private readonly StringCache m_strings = new StringCache();

        private readonly ObjectIDGenerator m_objectIds = new ObjectIDGenerator();
        private readonly Dictionary<Type, int> m_typeIds = new Dictionary<Type, int>();
        private readonly List<Type> m_types = new List<Type>();

        private string[] m_typeNames;
        private Type[] m_loadedTypes;
        private readonly Dictionary<int, object> m_recreatedObjects = new Dictionary<int, object>();
        private readonly List<object> m_recreationOrder = new List<object>();
        private readonly Dictionary<int, List<PendingObjectTicket>> m_pendingTickets = new Dictionary<int, List<PendingObjectTicket>>();

        /// <summary>
        /// These are static and concurrent because every cache on every thread shares them; they
        /// are keyed by type alone.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> s_serializableFields = new ConcurrentDictionary<Type, FieldInfo[]>();
        private static readonly ConcurrentDictionary<Type, int> s_mandatoryFieldCounts = new ConcurrentDictionary<Type, int>();
        private static readonly ConcurrentDictionary<Type, ConstructorInfo> s_constructors = new ConcurrentDictionary<Type, ConstructorInfo>();
        private static readonly ConcurrentDictionary<Tuple<Type, Type>, MethodInfo[]> s_callbacks = new ConcurrentDictionary<Tuple<Type, Type>, MethodInfo[]>();
    }
}
