/*
 * Wraps any class T marked with FeatureAdaptableAttribute as a feature, discovering its inputs and
 * outputs by reflection from FeatureInputAttribute and FeatureOutputAttribute. Attributed fields,
 * properties and methods become plugs, and compiled expression delegates write into or call the
 * adapted object. Attributed events become sockets, and generated handlers forward their arguments
 * to those sockets. Instantiate must run before IsRunning is set, because it fills the output
 * metadata and adapter table that WireUpOutputs and InvokeDataSocketAdapter read. Setting
 * IsRunning true subscribes the handlers, and setting it false or disposing removes them.
 */
namespace DALLETRA.TransformFramework.Features.Specialist
{
    using DALLETRA.Events;
    using DALLETRA.Extensions;
    using DALLETRA.Resources;
    using DALLETRA.TransformFramework.Attributes;
    using DALLETRA.TransformFramework.Connections;
    using DALLETRA.TransformFramework.Server;
    using DALLETRA.TypeBrowser;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Reflection.Emit;
    using System.Runtime.Serialization;
    using System.Threading;

    /// <summary>
    /// Adapts an existing type into a feature
    /// </summary>
    [AdaptedFeatureGenericParameterConstraints]
    [GenericParameter("T", typeof(TextResources), "GPD_AdaptedFeature_T")]
    [FeatureCategory(typeof(TextResources), "Category_Specialist")]
    [Feature(ResourceType = typeof(TextResources),
                    UserFacing = true,
                    TemplateNameKey = "Template_AdaptedFeature",
                    DescriptionKey = "Description_AdaptedFeature")]
    [Serializable]
    public class AdaptedFeature<T> : ConnectorHost, IActiveFeature
                                              where T : class, new()
    {
        /// <summary>
        /// Resolved once per closed type T in the static constructor and emitted as call targets by
        /// the AddMethodIL overloads; the signal version is the non-generic TriggerSocket(string)
        /// overload of ConnectorHost.
        /// </summary>
        private static MethodInfo s_triggerSignalSocketByName = null;
        /// <summary>
        /// Open generic TriggerSocket overload whose first parameter is a string; WireUpOutputs
        /// closes it over the event parameter type for direct data outputs.
        /// </summary>
        private static MethodInfo s_triggerDataSocketByName = null;

        /// <summary>
        /// Runs once for each closed AdaptedFeature&lt;T&gt;, so every T gets its own counters,
        /// template name and cached methods; an exception from either check surfaces as a
        /// TypeInitializationException on first use of that closed type.
        /// </summary>
        static AdaptedFeature()
        {
            s_featureIndex = 0;
            s_nextKey = 0;

            s_adaptedFeatureType = typeof(T);

            CheckForFeatureAdaptableAttribute(s_adaptedFeatureType);
            CheckForDefaultConstructor(s_adaptedFeatureType);

            // The signal and data trigger overloads share this name, so they are told apart below
            // by whether the method is generic.
            string methodName = "TriggerSocket";

            // Exact signature lookup for the non-generic overload that takes only the socket name.
            s_triggerSignalSocketByName = typeof(ConnectorHost).GetMethod(methodName,
                                                                          BindingFlags.Instance |
                                                                          BindingFlags.NonPublic,
                                                                          null,
                                                                          new Type[] { typeof(string) },
                                                                          null);

            // Look for a triggerDataSocket that takes a string name
            MethodInfo[] mInfos = typeof(ConnectorHost).GetMethods(BindingFlags.Instance |
                                                                   BindingFlags.NonPublic);
            // GetMethod by name alone would be ambiguous between overloads, so the non-public
            // instance methods are scanned and the first generic one whose first parameter is a
            // string wins.
            foreach (MethodInfo mInfo in mInfos)
            {
                if (mInfo.Name == methodName &&
                    mInfo.IsGenericMethod &&
                    mInfo.GetParameters()[0].ParameterType == typeof(string))
                {
                    s_triggerDataSocketByName = mInfo;
                    break;
                }
            }
        }

        /// <summary>
        /// Stores the template name carried by the attribute, which GetDefaultName later uses as
        /// the name prefix.
        /// </summary>
        private static void CheckForFeatureAdaptableAttribute(Type type)
        {
            string templateName;
            if (AdaptedFeatureGenericParameterConstraintsAttribute.HasFeatureAdaptableAttribute(type, out templateName))
            {
                s_templateName = templateName;
            }
            else
            {
                throw new InvalidOperationException(string.Format("Type '{0}' is not adorned with the FeatureAdaptableAttribute",
                                                                  type.AssemblyQualifiedName));
            }
        }

        /// <summary>
        /// A parameterless constructor is needed because InitialiseNonSerialisedState creates the
        /// adapted object with new T().
        /// </summary>
        private static void CheckForDefaultConstructor(Type type)
        {
            if (!type.HasDefaultConstructor())
            {
                throw new InvalidOperationException(string.Format("Type '{0}' does not have a default constructor.",
                                                                   type.AssemblyQualifiedName));
            }
        }


        public AdaptedFeature() 
        {
        }

        private AdaptedFeature(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Builds names such as "Template1", "Template2" from the template name and a per-T
        /// counter, incremented under SyncLock so concurrent features of the same T never get the
        /// same number.
        /// </summary>
        protected override string GetDefaultName()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(SyncLock, ref lockTaken);

                return string.Format("{0}{1}", s_templateName, ++s_featureIndex);
            }
            finally
            {
                if (lockTaken)
                { 
                    Monitor.Exit(SyncLock); 
                }
            }
        }

        /// <summary>
        /// Order matters: IdentifyOutputs fills m_socketAdapters through
        /// CreateIndirectDataSocketAdapter, so AddSocketAdapterSockets has to run after it or
        /// indirect sockets would never be registered.
        /// </summary>
        protected override void Instantiate()
        {
            base.Instantiate();

            IdentifyInputs();
            IdentifyOutputs();
            AddSocketAdapterSockets();
        }

        /// <summary>
        /// m_adaptedObject is not serialised, so after deserialisation a fresh default T is
        /// created; none of the adapted object's earlier state survives.
        /// </summary>
        protected override void InitialiseNonSerialisedState()
        {
            base.InitialiseNonSerialisedState();

            // Plug adapters read AdaptedObject through the host on every call, so replacing the
            // instance here redirects all inputs to it.
            AdaptedObject = new T();
        }

        [Browsable(false)]
        public T AdaptedObject
        { 
            get {return m_adaptedObject;}
            private set {m_adaptedObject = value;}
        }

        /// <summary>
        /// Each adapter's socket is held as object and cast to ISocket by the foreach; only
        /// indirect (member-extracting) outputs live in this table.
        /// </summary>
        private void AddSocketAdapterSockets()
        {
            foreach (ISocket socket in from v in m_socketAdapters.Values select v.Socket)
            { 
                AddSocket(socket); 
            }
        }

        /// <summary>
        /// Scans public instance and static members of T, including inherited ones, for
        /// FeatureInputAttribute.
        /// </summary>
        private void IdentifyInputs()
        {
            MemberInfo[] mInfos = typeof(T).GetMembers(BindingFlags.Instance |
                                                        BindingFlags.Static |
                                                        BindingFlags.Public |
                                                        BindingFlags.FlattenHierarchy);

            // Only the first attribute declared directly on each member counts; ordering by Index
            // and then ConnectorName keeps the plug order stable regardless of reflection order.
            var query = from m in mInfos 
                        let a =  m.GetCustomAttributes<FeatureInputAttribute>(false).FirstOrDefault()
                        where a != null 
                        orderby a.Index, a.ConnectorName 
                        select new {Info = m, Attribute = a};

            foreach (var pair in query)
            {
                // PlugAdapter.Create registers the plug on this host as a side effect, so its
                // return value is not needed.
                PlugAdapter.Create(pair.Attribute.ConnectorName, this, pair.Info);
            }
        }

        /// <summary>
        /// Turns each event of T carrying FeatureOutputAttribute into a socket and records
        /// OutputHandlerMetadata so WireUpOutputs can later build a matching handler.
        /// </summary>
        private void IdentifyOutputs()
        {
            int i;
            string socketName;
            string memberName;
            
            Type[] parameterTypes;
            Type returnType;
            
            OutputHandlerMetadata metadata;
            
            Type adapterType = typeof(AdaptedFeature<T>);
            EventInfo[] eInfos = typeof(T).GetEvents(BindingFlags.Instance |
                                                            BindingFlags.Static |
                                                            BindingFlags.Public |
                                                            BindingFlags.FlattenHierarchy);
            
            // Same ordering rule as the inputs, so sockets are added in Index then ConnectorName
            // order.
            var query = from e in eInfos
                        let a = e.GetCustomAttributes<FeatureOutputAttribute>(false).FirstOrDefault()
                        where a != null
                        orderby a.Index, a.ConnectorName
                        select new { Info = e, Attribute = a };

            foreach (var pair in query)
            {
                FeatureOutputAttribute foa = pair.Attribute;
                EventInfo eInfo = pair.Info;
                Type eventHandlerType = eInfo.EventHandlerType;

                // Handlers are generated to match the event's delegate exactly, so a non-void
                // delegate is rejected because the emitted IL returns nothing.
                GetDelegateParameterTypes(eventHandlerType, out parameterTypes, out returnType);

                if (returnType != typeof(void))
                {
                    throw new ApplicationException("The delegate has a return type, which is not allowed");
                }

                // The generated handler is a static-style method whose first argument is bound to
                // this feature by CreateDelegate, so the feature type is prepended; for an (object
                // sender, EventArgs e) event the list becomes {AdaptedFeature<T>, object,
                // EventArgs}.
                var parameterList = new Type[parameterTypes.Length + 1];
                parameterList[0] = adapterType;
                parameterTypes.CopyTo(parameterList, 1);

                metadata = new OutputHandlerMetadata() {Info = eInfo, Attribute = foa, ParameterTypes = parameterList};

                // DelegateParameterIndex is one-based over the delegate's own parameters, so index
                // 2 on (sender, e) selects parameterTypes[1], and in the shifted list it also
                // equals the IL argument number of e.
                byte pNum = foa.DelegateParameterIndex;
                socketName = foa.ConnectorName;
                // Index zero means the event only signals, and its arguments are ignored.
                if (pNum == 0)
                {   
                    // Zero is used to represent a signal 
                    AddSocket(socketName);
                }
                else if (pNum <= parameterTypes.Length)
                { 
                    memberName = foa.MemberName;
                    var paramType = parameterTypes[pNum - 1];

                    // An empty member name sends the whole parameter value; otherwise the named
                    // member is read from it, e.g. a property Count of type int on the parameter
                    // yields an IndirectDataSocket over the parameter type and int.
                    if (memberName.Length == 0)
                    { 
                        // No member name is used to direct present the data directly to the socket
                        AddDataSocket(socketName, paramType);
                    }
                    else
                    { 
                        // Where a member is identified, an adapter socket is used to extract the data from the member
                        // and present that to the indicated socket
                        i = CreateIndirectDataSocketAdapter(socketName, paramType, memberName);
                        // The adapter key is kept so the emitted handler can find this adapter at
                        // run time; for other outputs Key stays 0, which is never issued since
                        // keys start at 1.
                        metadata.Key = i;
                    }
                }
                else
                {
                    throw new ApplicationException("The parameter index defined by the FeatureOutputAttribute is greater than the number of parameters defined by the related delegate");
                }
                    
                // OutputHandlerMetadata is a struct, so it is added only after Key has been set on
                // this local copy.
                m_outputMetadata.Add(metadata);
            }
        }

        /// <summary>
        /// Runs each time IsRunning turns true; m_eventDelegates is replaced, so only the handlers
        /// subscribed in this pass are tracked for removal.
        /// </summary>
        private void WireUpOutputs()
        {
            Type adapterType = typeof(AdaptedFeature<T>);

            MethodInfo invokeDataSocketAdapterMethod = adapterType.GetMethod("InvokeDataSocketAdapter",
                                                                              BindingFlags.Instance |
                                                                              BindingFlags.NonPublic);

            m_eventDelegates = new List<EventInfoDelegate>();
            DynamicMethod dynMethod;
            ILGenerator ilGen;
            FeatureOutputAttribute foa;
            byte paramIndex;
            EventInfo eInfo;
            string socketName;
            Type paramType;
            
            // Each DynamicMethod is owned by the feature type and skips visibility checks, which
            // lets the emitted IL call the non-public TriggerSocket overloads and
            // InvokeDataSocketAdapter.
            foreach (OutputHandlerMetadata metadata in m_outputMetadata)
            {
                // Generate dynamic method
                dynMethod = new DynamicMethod("", null, metadata.ParameterTypes, adapterType, true);
                ilGen = dynMethod.GetILGenerator();

                foa = metadata.Attribute;
                socketName = foa.ConnectorName;
                paramIndex = foa.DelegateParameterIndex;
                eInfo = metadata.Info;
                Type delegateType = eInfo.EventHandlerType;

                if (paramIndex == 0)
                {
                    AddMethodIL(ilGen, socketName);
                }
                else
                {
                    string memberName = foa.MemberName;
                    // ParameterTypes already has the feature type at index 0, so the one-based
                    // attribute index reads the event parameter type directly.
                    paramType = metadata.ParameterTypes[paramIndex];
                    if (string.IsNullOrWhiteSpace(memberName))
                    {
                        // Closes the generic TriggerSocket(string, TData) over the event parameter
                        // type so the argument is passed without boxing.
                        var s_mInfo = s_triggerDataSocketByName.MakeGenericMethod(new Type[] { paramType });
                        AddMethodIL(ilGen, socketName, paramIndex, s_mInfo);
                    }
                    else
                    {
                        // Indirect outputs go through InvokeDataSocketAdapter, which uses the
                        // stored key to find the socket that extracts the member value.
                        MethodInfo mInfo = invokeDataSocketAdapterMethod.MakeGenericMethod(new Type[] { paramType });
                        AddMethodIL(ilGen, metadata.Key, paramIndex, mInfo);
                    }
                }

                // Finish IL and create delegate
                var handlerDelegate = dynMethod.CreateDelegate(delegateType, this);

                // Subscribes through the event's add accessor on the current adapted object, so a
                // later replacement of AdaptedObject is not subscribed until the feature is
                // rewired.
                eInfo.GetAddMethod().Invoke(AdaptedObject, new object[] { handlerDelegate });

                // Retain the delegates so that they can be detached if the feature is stopped
                m_eventDelegates.Add(new EventInfoDelegate() { EventInfo = eInfo, Delegate = handlerDelegate });
            }
        }

        /// <summary>
        /// Drops signal triggers while the feature is not running.
        /// </summary>
        protected override void TriggerSocket(ISocket socket)
        {
            if (IsRunning)
            {
                base.TriggerSocket(socket);
            }
        }

        /// <summary>
        /// Drops data triggers while the feature is not running.
        /// </summary>
        protected override void TriggerSocket<TData>(ISocket socket, TData data)
        {
            if (IsRunning)
            {
                base.TriggerSocket(socket, data);
            }
        }

        /// <summary>
        /// Builds a DataSocket closed over the event parameter type, passing the socket name to its
        /// constructor.
        /// </summary>
        private void AddDataSocket(string socketName, Type paramType)
        {
            Type dataSocketType = typeof(DataSocket<>).MakeGenericType(new Type[] { paramType });

            Socket socket = (Socket)Activator.CreateInstance(dataSocketType, socketName);
            AddSocket(socket);
        }

        /// <summary>
        /// Returns the key of the new adapter; the data type is the type of the named member, not
        /// of the event parameter itself.
        /// </summary>
        private int CreateIndirectDataSocketAdapter(string socketName, Type paramType, string memberName)
        {
            var mInfo = GetTypeMember(paramType, memberName);
            ValidateMethodInfo(mInfo as MethodInfo);

            Type dataType = GetReturnType(mInfo);
            return AddIndirectDataSocketAdapter(paramType, dataType, socketName, mInfo);
        }

        /// <summary>
        /// Receives null for fields and properties, which are left unchecked; a method must return
        /// a value and take no arguments so it can act as a getter.
        /// </summary>
        private static void ValidateMethodInfo(MethodInfo mInfo)
        {
            if (mInfo != null)
            {
                if (mInfo.ReturnType == typeof(void))
                {
                    throw new ApplicationException("Methods with a void return type cannot be used to obtain parameter data");
                }

                var pInfo = mInfo.GetParameters();
                if (pInfo.Length > 0)
                {
                    throw new ApplicationException("Only methods taking no arguments can be used to obtain parameter data");
                }
            }
        }

        /// <summary>
        /// Stack before the call: this, socket name; the signal trigger looks the socket up by
        /// name.
        /// </summary>
        private static void AddMethodIL(ILGenerator ilGen, string socketName)
        {
            ilGen.Emit(OpCodes.Ldarg_0);
            ilGen.Emit(OpCodes.Ldstr, socketName);
            ilGen.Emit(OpCodes.Call, s_triggerSignalSocketByName);
            ilGen.Emit(OpCodes.Ret);
        }

        /// <summary>
        /// Stack before the call: this, socket name, the chosen event argument, matching
        /// TriggerSocket&lt;TData&gt;(string, TData).
        /// </summary>
        private static void AddMethodIL(ILGenerator ilGen, string socketName, int paramIndex, MethodInfo genericMethodInfo)
        {
            ilGen.Emit(OpCodes.Ldarg_0);
            ilGen.Emit(OpCodes.Ldstr, socketName);
            ilGen.Emit(OpCodes.Ldarg_S, paramIndex);
            ilGen.Emit(OpCodes.Call, genericMethodInfo);
            ilGen.Emit(OpCodes.Ret);
        }

        /// <summary>
        /// Stack before the call: this, adapter key, the chosen event argument, matching
        /// InvokeDataSocketAdapter&lt;TParam&gt;(int, TParam).
        /// </summary>
        private static void AddMethodIL(ILGenerator ilGen, int key, int paramIndex, MethodInfo methodInfo)
        {
            ilGen.Emit(OpCodes.Ldarg_0);
            ilGen.Emit(OpCodes.Ldc_I4, key);
            ilGen.Emit(OpCodes.Ldarg_S, paramIndex);
            ilGen.Emit(OpCodes.Call, methodInfo);
            ilGen.Emit(OpCodes.Ret);
        }

        /// <summary>
        /// Yields the type of value the member provides: the field type, the method's return type
        /// or the property type.
        /// </summary>
        private static Type GetReturnType(MemberInfo mInfo)
        {
            switch (mInfo.MemberType)
            {
                case MemberTypes.Field: return (mInfo as FieldInfo).FieldType;
                case MemberTypes.Method: return (mInfo as MethodInfo).ReturnType;
                case MemberTypes.Property: return (mInfo as PropertyInfo).PropertyType;
                default:
                    throw new ApplicationException(string.Format("A member type of {0} cannot be used to retrieve data from a delegate parameter",
                                                                  mInfo.MemberType));
            }
        }

        /// <summary>
        /// Requires exactly one public instance field, method or property with that name; a missing
        /// member or an overloaded method name throws.
        /// </summary>
        private static MemberInfo GetTypeMember(Type hostType, string memberName)
        {
            var mInfos = hostType.GetMember(memberName,
                                             MemberTypes.Field | MemberTypes.Method | MemberTypes.Property,
                                             BindingFlags.Public | BindingFlags.Instance);
            if (mInfos.Length != 1)
            {
                throw new ApplicationException("Unique member not found");
            }

            return mInfos[0];
        }

        /// <summary>
        /// Reads the delegate's shape from its Invoke method.
        /// </summary>
        private static void GetDelegateParameterTypes(Type delegateType,  out Type[] parameterTypes, out Type returnType)
        {
            MethodInfo mInfo = delegateType.GetMethod("Invoke");
            
            // Only types deriving directly from MulticastDelegate are accepted, which covers every
            // delegate type declared in C#.
            if (mInfo == null || delegateType.BaseType != typeof(MulticastDelegate))
            {
                throw new ApplicationException(string.Format("'{0}' is not a delegate", delegateType.FullName));
            }

            returnType = mInfo.ReturnType;
            var parameterInfo = mInfo.GetParameters();

            parameterTypes = new Type[parameterInfo.Length];
            for (int i = 0; i < parameterInfo.Length; i++)
            {
                parameterTypes[i] = parameterInfo[i].ParameterType;
            }
        }

        /// <summary>
        /// Creates an IndirectDataSocket over the parameter and data types, constructed with the
        /// socket name and the member to read.
        /// </summary>
        private int AddIndirectDataSocketAdapter(Type paramType, Type dataType, string socketName, MemberInfo dataMember)
        {
            Type genType = typeof(IndirectDataSocket<,>);
            Type constructedType = genType.MakeGenericType(new Type[] { paramType, dataType });

            var socket = Activator.CreateInstance(constructedType, socketName, dataMember);
            var data = new IndirectDataSocketData(socket);
            
            // Keys come from a counter shared by all features of this T, so the first key is 1 and
            // keys are unique across instances even though each instance has its own table.
            int key = Interlocked.Increment(ref s_nextKey);
            m_socketAdapters.Add(key, data);

            return key;
        }

        /// <summary>
        /// Entry point for generated handlers of indirect outputs; TParam must equal the socket's
        /// first generic argument or the cast of SendAction fails.
        /// </summary>
        private void InvokeDataSocketAdapter<TParam>(int key, TParam data)
        {
            var indirectData = m_socketAdapters[key];
            // SendAction was compiled as Action<object, TParam> by CreateSendAction2, so this cast
            // restores its typed form.
            Action<object, TParam> action = (Action<object, TParam>)indirectData.SendAction;
            action(indirectData.Socket, data);
        }

        public void PrepareForExecution()
        {
            // No resources to be used that need to be managed
        }

        /// <summary>
        /// The setter acts only on a real change, so setting true twice does not subscribe the
        /// handlers twice.
        /// </summary>
        [Browsable(false)]
        public virtual bool IsRunning
        {
            get
            {
                return m_isRunning;
            }
            set
            {
                if (m_isRunning != value)
                {
                    m_isRunning = value;

                    if (value)
                    {
                        WireUpOutputs();
                    }
                    else
                    {
                        UnwireOutputs(AdaptedObject);
                    }
                }
            }
        }

        /// <summary>
        /// Removes each recorded handler through the event's remove accessor; the object is passed
        /// in so Dispose can use the instance captured before it is cleared.
        /// </summary>
        private void UnwireOutputs(T adaptedObject)
        {
            if (m_eventDelegates != null)
            {
                m_eventDelegates.ForEach(eid => eid.EventInfo
                                                   .GetRemoveMethod()
                                                   .Invoke(adaptedObject, new object[] { eid.Delegate }));
            }
        }

        /// <summary>
        /// Handlers are detached before the adapted object is disposed, and the reference is
        /// cleared last.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                var adaptedObject = AdaptedObject;
                UnwireOutputs(adaptedObject);

                // A using block over a null reference does nothing, so a T that is not IDisposable
                // is skipped without a type check.
                using (adaptedObject as IDisposable)
                { 
                    // Do nothing here - this is simply to allow consistent implementation where the object may or maynot be
                    // disposable
                }

                AdaptedObject = null;
            }
        }

        /// <summary>
        /// Suppresses finalisation after managed cleanup has run.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    
        /// <summary>
        /// Per-T counter behind default names, shared by all instances and guarded by SyncLock in
        /// GetDefaultName.
        /// </summary>
        private static int s_featureIndex;
        [NonSerialized]
        private T m_adaptedObject;
        [NonSerialized]
        private List<EventInfoDelegate> m_eventDelegates;

        /// <summary>
        /// Indirect output adapters keyed by the numbers written into the generated IL; this table
        /// is serialised, while each adapter rebuilds its send delegate on deserialisation.
        /// </summary>
        private Dictionary<int, IndirectDataSocketData> m_socketAdapters = new Dictionary<int,IndirectDataSocketData>();
        private List<OutputHandlerMetadata> m_outputMetadata = new List<OutputHandlerMetadata>();
        private static Type s_adaptedFeatureType;
        private static string s_templateName;
        /// <summary>
        /// Source of adapter keys, advanced with Interlocked.Increment.
        /// </summary>
        private static int s_nextKey = 0;
        [NonSerialized]
        private bool m_isRunning = false;

        /// <summary>
        /// Base of the input adapters; each keeps its host rather than the adapted object so every
        /// call reaches the host's current instance.
        /// </summary>
        [Serializable]
        abstract class PlugAdapter
        {
            protected PlugAdapter(AdaptedFeature<T> host)
            {
                m_host = host;
            }
            public T AdaptedObject
            {
                get { return m_host.AdaptedObject; }
            }
            AdaptedFeature<T> m_host;
            /// <summary>
            /// Chooses the adapter by member kind: a writable field becomes a data plug, a method
            /// with no parameters a signal plug, a method with one parameter a data plug of that
            /// type, and a property a data plug through its public setter.
            /// </summary>
            internal static PlugAdapter Create(string plugName, AdaptedFeature<T> host, MemberInfo memberInfo)
            {
                MethodInfo info;
                switch (memberInfo.MemberType)
                {
                    case MemberTypes.Field:
                        FieldInfo fInfo = memberInfo as FieldInfo;
                        // Readonly fields are refused because the compiled assignment would write
                        // to them.
                        if (fInfo.IsInitOnly)
                            throw new ApplicationException("The field is read-only.");
                        return CreateFieldInfoDataPlugAdapter(plugName, host, fInfo);

                    case MemberTypes.Method:
                        info = memberInfo as MethodInfo;
                        // Two or more parameters fall out of the switch to the exception below.
                        switch (info.GetParameters().Length)
                        {
                            case 0: return new SignalPlugAdapter(plugName, host, info);
                            case 1: return CreateMethodInfoDataPlugAdapter(plugName, host, info);
                        }
                        throw new ApplicationException("A method with more than one parameter cannot be used to receive inputs.");

                    case MemberTypes.Property:
                        PropertyInfo pInfo = (memberInfo as PropertyInfo);
                        info = pInfo.GetSetMethod();
                        if (info == null)
                            throw new ApplicationException("The property does not have a public set accessor.");
                        return CreateMethodInfoDataPlugAdapter(plugName, host, info);

                    default:
                        throw new ApplicationException(string.Format("A member type of {0} cannot be used to receive inputs.",
                                                                     memberInfo.MemberType));
                }
            }
            /// <summary>
            /// Nested types of a generic class carry the outer T as their first generic parameter,
            /// so the open type is closed over both the adapted type and the field type.
            /// </summary>
            private static PlugAdapter CreateFieldInfoDataPlugAdapter(string plugName,
                                                                          AdaptedFeature<T> host,
                                                                          FieldInfo info)
            {
                Type tParam = typeof(FieldInfoDataPlugAdapter<>);
                // s_adaptedFeatureType is typeof(T), so the constructed adapter shares this
                // feature's T.
                var tParamMake = tParam.MakeGenericType(new Type[] { s_adaptedFeatureType, info.FieldType });

                return (PlugAdapter)Activator.CreateInstance(tParamMake, plugName, host, info);
            }
            private static PlugAdapter CreateMethodInfoDataPlugAdapter(string plugName,
                                                                       AdaptedFeature<T> host,
                                                                       MethodInfo info)
            {
                Type tParam = typeof(MethodInfoDataPlugAdapter<>);
                Type pType = info.GetParameters()[0].ParameterType;
                var tParamMake = tParam.MakeGenericType(new Type[] { s_adaptedFeatureType, pType });
                return (PlugAdapter)Activator.CreateInstance(tParamMake, plugName, host, info);
            }
        }
        /// <summary>
        /// Calls a parameterless method of the adapted object each time its plug receives a signal.
        /// </summary>
        [Serializable]
        sealed class SignalPlugAdapter : PlugAdapter
        {
            public SignalPlugAdapter(string plugName,
                AdaptedFeature<T> host,
                MethodInfo methodInfo)
                : base(host)
            {
                host.AddPlug(plugName, this.Receive);
                m_methodInfo = methodInfo;
                CreateAction();
            }
            [OnDeserialized]
            void OnDeserialized(StreamingContext context)
            {
                CreateAction();
            }
            /// <summary>
            /// Compiles target =&gt; target.Method() once; the delegate is not serialised, so
            /// OnDeserialized rebuilds it from the stored MethodInfo.
            /// </summary>
            void CreateAction()
            {
                ParameterExpression target = Expression.Parameter(typeof(T));
                m_action = Expression.Lambda<Action<T>>(
                        Expression.Call(
                            target,
                            m_methodInfo
                            ), target).Compile();
            }
            /// <summary>
            /// Resolves AdaptedObject at call time, so the call reaches whichever instance the host
            /// holds now.
            /// </summary>
            void Receive()
            {
                m_action(AdaptedObject);
            }
            MethodInfo m_methodInfo;
            [NonSerialized]
            Action<T> m_action;
        }
        /// <summary>
        /// Registers a typed plug of U whose handler is the subclass's Receive, in the base
        /// constructor before the subclass sets its own fields.
        /// </summary>
        [Serializable]
        abstract class DataPlugAdapter<U> : PlugAdapter
        {
            protected abstract void Receive(U data);

            protected DataPlugAdapter(string plugName, AdaptedFeature<T> host)
                : base(host)
            {
                host.AddPlug<U>(plugName, this.Receive);
            }
        }
        /// <summary>
        /// Assigns received data to a field of the adapted object.
        /// </summary>
        [Serializable]
        sealed class FieldInfoDataPlugAdapter<U> : DataPlugAdapter<U>
        {
            public FieldInfoDataPlugAdapter(string plugName,
                AdaptedFeature<T> host,
                FieldInfo fieldInfo)
                : base(plugName, host)
            {
                m_fieldInfo = fieldInfo;
                CreateAction();
            }
            [OnDeserialized]
            void OnDeserialized(StreamingContext context)
            {
                CreateAction();
            }
            /// <summary>
            /// Compiles (target, value) =&gt; target.Field = value, rebuilt after deserialisation
            /// because the delegate is not serialised.
            /// </summary>
            void CreateAction()
            {
                ParameterExpression target = Expression.Parameter(typeof(T));
                ParameterExpression value = Expression.Parameter(typeof(U));
                MemberExpression fld = Expression.Field(target, m_fieldInfo);
                m_action = Expression.Lambda<Action<T, U>>(
                    Expression.Assign(fld, value),
                    target, value).Compile();
            }
            FieldInfo m_fieldInfo;
            [NonSerialized]
            Action<T, U> m_action;
            protected override void Receive(U data)
            {
                m_action(AdaptedObject, data);
            }
        }
        /// <summary>
        /// Passes received data to a one-parameter method of the adapted object, which is also how
        /// property setters are reached.
        /// </summary>
        [Serializable]
        sealed class MethodInfoDataPlugAdapter<U> : DataPlugAdapter<U>
        {
            public MethodInfoDataPlugAdapter(string plugName,
                AdaptedFeature<T> host,
                MethodInfo methodInfo)
                : base(plugName, host)
            {
                m_methodInfo = methodInfo;
                CreateAction();
            }
            [OnDeserialized]
            void OnDeserialized(StreamingContext context)
            {
                CreateAction();
            }
            /// <summary>
            /// Compiles (target, value) =&gt; target.Method(value); the setter's MethodInfo is used
            /// the same way for properties.
            /// </summary>
            void CreateAction()
            {
                ParameterExpression target = Expression.Parameter(typeof(T));
                ParameterExpression value = Expression.Parameter(typeof(U));
                m_action = Expression.Lambda<Action<T, U>>(
                        Expression.Call(
                            target,
                            m_methodInfo, value
                            ), target, value).Compile();
            }
            MethodInfo m_methodInfo;
            [NonSerialized]
            Action<T, U> m_action;
            protected override void Receive(U data)
            {
                m_action(AdaptedObject, data);
            }
        }

        /// <summary>
        /// Everything WireUpOutputs needs for one event: the event, its attribute, the handler's
        /// parameter list with the feature type first, and the adapter key for indirect outputs.
        /// </summary>
        [Serializable]
        private struct OutputHandlerMetadata
        {
            public EventInfo Info {get; set;}
            public FeatureOutputAttribute Attribute {get; set;}
            public Type[] ParameterTypes {get; set;}
            public int Key { get; set; }
        }

        /// <summary>
        /// Holds an IndirectDataSocket as object along with a compiled delegate that sends one
        /// value through it, so callers need no compile-time knowledge of its generic types.
        /// </summary>
        [Serializable]
        private sealed class IndirectDataSocketData 
        {
            public IndirectDataSocketData(object socket)
            {
                Socket = socket;
                CreateSendAction1();
            }

            private object m_socket;

            public object Socket
            {
                get { return m_socket; }
                private set { m_socket = value; }
            }

            [NonSerialized]
            private object m_sendAction;
            public object SendAction
            {
                get { return m_sendAction; }
                private set { m_sendAction = value; }
            }

            [OnDeserialized]
            private void OnDeserialized(StreamingContext context)
            {
                CreateSendAction1();
            }

            // Creates an action to simply extract the Type parameter
            private void CreateSendAction1()
            {
                // The socket's first generic argument is the event parameter type, which becomes
                // the TParam of the send delegate.
                var socketType = this.Socket.GetType();
                var targetType = socketType.GetGenericArguments().First();

                var method = typeof(IndirectDataSocketData).GetMethod("CreateSendAction2",
                                                                       BindingFlags.NonPublic | BindingFlags.Instance);

                // Invoking the generic method through reflection turns the runtime types into type
                // arguments so a strongly typed lambda can be compiled.
                var getParameters = method.MakeGenericMethod(new Type[] { socketType, targetType });
                getParameters.Invoke(this, null);
                
            }
            
            // Once the type parameters are known the SendAction can be created
            private void CreateSendAction2<TSocket, TParam>()
            {
                var socketType = typeof(TSocket);
                var dataType = typeof(TParam);

                // DeclaredOnly means ExtractAndSend has to be declared on the constructed socket
                // type itself.
                var pMethodInfo = socketType.GetMethod("ExtractAndSend", BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.Public);

                var objectSocket = Expression.Parameter(typeof(object));
                
                var data = Expression.Variable(socketType);
                var methodInfo = Expression.Parameter(dataType);
                
                // Casts the object-typed socket argument into a block variable of the exact socket
                // type before calling ExtractAndSend on it.
                var assign = Expression.Assign(data, Expression.Convert(objectSocket, socketType));
                var elem = Expression.Call(data, pMethodInfo, methodInfo);
                
                var paramList = new ParameterExpression[] { data };
                var block = Expression.Block(paramList, assign, elem);

                // The result is (object socket, TParam value) =>
                // ((TSocket)socket).ExtractAndSend(value), the form InvokeDataSocketAdapter casts
                // back to.
                SendAction = Expression.Lambda<Action<object, TParam>>(block, objectSocket, methodInfo).Compile();
            }
        }
        
        /// <summary>
        /// Pairs a subscribed event with its handler so UnwireOutputs can remove exactly that
        /// delegate.
        /// </summary>
        [Serializable]
        private struct EventInfoDelegate
        {
            public Delegate Delegate;
            public EventInfo EventInfo;
        }
    }
}
