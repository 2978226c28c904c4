using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;

using DALLETRA.Events;
using DALLETRA.Filters;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features
{
    /// <summary>
    /// A helper class to create plugs based on determinants and intercepts, and
    /// automatically keeping track of the combined dependencies.
    /// </summary>
    [Serializable]
    public class FeatureInputFacade
    {
        #region Fields
        /// <summary>
        /// Determinants and intercepts are kept in insertion order, which is the order they are
        /// later registered around the base function or receiver. Each list doubles as its own lock
        /// object.
        /// </summary>
        private List<IDeterminant> m_determinants = new List<IDeterminant>();
        private List<IIntercept> m_intercepts = new List<IIntercept>();
        /// <summary>
        /// Maps the innermost intercept chain of each plug to the determinant chain that gates it.
        /// The key is the same object that the outer wrapper later passes to Receive1, Receive2 or
        /// Receive3, so a lookup by that object finds the plug's gate.
        /// </summary>
        private Dictionary<object, CascadingFunction<bool>> m_determinantFunctions = 
            new Dictionary<object, CascadingFunction<bool>>();

        /// <summary>
        /// This field is optional for deserialization, so an instance read from a stream that lacks
        /// it will have null here. RegisterPlug and CullDeterminantFunctions therefore create the
        /// list lazily or skip when it is null, rather than relying on an initializer.
        /// </summary>
        [OptionalField]
        private List<Tuple<WeakReference, object>> m_plugReferences;
        #endregion

        #region Public methods

        #region Determinants

        /// <summary>
        /// Adds the specified determinant.
        /// </summary>
        /// <param name="determinant">The determinant to be added.</param>
        public void AddDeterminant(IDeterminant determinant)
        {
            // The lock keeps the duplicate check and the insertion atomic. Without it, two threads
            // could both pass Contains and add the same determinant twice.
            lock (m_determinants)
            {
                // Null and duplicate determinants are ignored silently, so a determinant wraps a
                // composite at most once.
                if (determinant != null && !m_determinants.Contains(determinant))
                {
                    m_determinants.Add(determinant);
                }
            }
        }

        /// <summary>
        /// Returns all determinants stored in this instance.
        /// </summary>
        /// <returns></returns>
        public IDeterminant[] GetDeterminants()
        {
            lock (m_determinants)
            {
                // A snapshot copy is returned so callers can enumerate it without holding the
                // lock, even while determinants are being added.
                return m_determinants.ToArray();
            }
        }

        /// <summary>
        /// Returns all the determinants not of the specified types from the stored 
        /// determinants.
        /// </summary>
        /// <param name="excludedTypes">The excluded types.</param>
        /// <returns></returns>
        protected IEnumerable<IDeterminant> GetDeterminantsNotOfType(Type[] excludedTypes)
        {
            // A null or empty exclusion list means nothing is excluded, so every determinant is
            // returned.
            if (excludedTypes == null || excludedTypes.Length == 0)
            {
                return GetDeterminants();
            }
            // The type match is exact, so a subclass of an excluded type is still kept. The Where
            // is deferred but runs over a snapshot array, so later additions are not seen.
            return GetDeterminants().Where
            (
                d => !excludedTypes.Contains(d.GetType())
            );
        }

        /// <summary>
        /// Returns all determinants of the specified types from the stored determiinants.
        /// </summary>
        /// <param name="includedTypes">The included types.</param>
        /// <returns></returns>
        protected IEnumerable<IDeterminant> GetDeterminantsOfType(Type[] includedTypes)
        {
            // This differs from the exclusion case on purpose: a null or empty inclusion list
            // yields no determinants. An empty Inclusions therefore produces an ungated plug.
            if (includedTypes == null || includedTypes.Length == 0)
            {
                return new IDeterminant[0];
            }
            // Only exact type matches are kept. A subclass of a listed type is not included.
            return GetDeterminants().Where
            (
                d => includedTypes.Contains(d.GetType())
            );
        }
        #endregion

        #region Intercepts
        /// <summary>
        /// Adds the specified intercept.
        /// </summary>
        /// <param name="intercept">The intercept to be added.</param>
        public void AddIntercept(IIntercept intercept)
        {
            // The lock makes the duplicate check and insertion atomic, as it does for
            // determinants.
            lock (m_intercepts)
            {
                // Null and duplicate intercepts are ignored silently.
                if (intercept != null && !m_intercepts.Contains(intercept))
                {
                    m_intercepts.Add(intercept);
                }
            }
        }

        /// <summary>
        /// Returns all stored intercepts.
        /// </summary>
        /// <returns></returns>
        public IIntercept[] GetIntercepts()
        {
            lock (m_intercepts)
            {
                return m_intercepts.ToArray();
            }
        }

        /// <summary>
        /// Returns the intercepts not of the indicated type.
        /// </summary>
        /// <param name="excludedTypes">The types to be excluded.</param>
        /// <returns></returns>
        protected IEnumerable<IIntercept> GetInterceptsNotOfType(Type[] excludedTypes)
        {
            // A null or empty exclusion list returns all intercepts.
            if (excludedTypes == null || excludedTypes.Length == 0)
            {
                return GetIntercepts();
            }
            return GetIntercepts().Where
            (
                d => !excludedTypes.Contains(d.GetType())
            );
        }

        /// <summary>
        /// Returns the intercepts of the indicated type.
        /// </summary>
        /// <param name="includedTypes">The types to be included.</param>
        /// <returns></returns>
        protected IEnumerable<IIntercept> GetInterceptsOfType(Type[] includedTypes)
        {
            // A null or empty inclusion list yields no intercepts, so the plug calls the receiver
            // directly, apart from the outer gate.
            if (includedTypes == null || includedTypes.Length == 0)
            {
                return new IIntercept[0];
            }
            return GetIntercepts().Where
            (
                d => includedTypes.Contains(d.GetType())
            );
        }
        #endregion

        #region Plug creation from determinants and intercepts
        /// <summary>
        /// Creates the plug for the input consisting of all the intercepts and determinants
        /// stored in this instance.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="receiver">The receiver.</param>
        public IPlug CreatePlug(string name, GenericEventHandler receiver)
        {
            // A default Exclusions is passed, so all stored determinants and intercepts apply,
            // unless that type supplies non-empty type lists of its own.
            return CreatePlug(name, receiver, new Exclusions());
        }

        /// <summary>
        /// Creates the plug for the input consisting of all the intercepts and determinants
        /// stored in this instance.
        /// </summary>
        /// <param name="name">The name, which identifies a plug between 
        /// the pulse generator and  its target.</param>
        /// <param name="receiver">The receiver, which is automatically executed by the 
        /// connection, if the determinant allows it to proceed.</param>
        /// <param name="exclusions">The exclusions, which allow you to exclude a specific
        /// subset of determinants and intercepts for the input determinance and intercept.</param>
        public IPlug CreatePlug(string name, GenericEventHandler receiver, Exclusions exclusions)
        {
            // Passing true selects exclusion semantics, under which null or empty lists keep
            // everything.
            return CreatePlug(name, receiver, exclusions.DeterminantTypes, exclusions.InterceptTypes, true);
        }

        /// <summary>
        /// Creates the plug for the input consisting of all the intercepts and determinants
        /// stored in this instance.
        /// </summary>
        /// <param name="name">The name, which identifies a plug between 
        /// the pulse generator and  its target.</param>
        /// <param name="receiver">The receiver, which is automatically executed by the 
        /// connection, if the determinant allows it to proceed.</param>
        /// <param name="inclusions">The inclusions, which allow you to include a specific
        /// subset of determinants and intercepts for the input determinance and intercept.</param>
        public IPlug CreatePlug(string name, GenericEventHandler receiver, Inclusions inclusions)
        {
            // Passing false selects inclusion semantics, under which null or empty lists keep
            // nothing.
            return CreatePlug(name, receiver, inclusions.DeterminantTypes, inclusions.InterceptTypes, false);
        }

        /// <summary>
        /// Creates the plug for the input consisting of all the intercepts and determinants
        /// stored in this instance.
        /// </summary>
        /// <param name="name">The name, which identifies a plug between 
        /// the pulse generator and  its target.</param>
        /// <param name="receiver">The receiver, which is automatically executed by the 
        /// connection, if the determinant allows it to proceed.</param>
        /// <param name="determinantTypes">The determinant types.</param>
        /// <param name="interceptTypes">The intercept types.</param>
        /// <param name="exclude">if set to <c>true</c> the determinants and intercepts
        /// stored in this class will be excluded  for the input determinance and intercept respectively.</param>
        public IPlug CreatePlug(string name, GenericEventHandler receiver,
            Type[] determinantTypes,
            Type[] interceptTypes, bool exclude)
        {
            return CreatePlug(name, null, receiver, determinantTypes, interceptTypes, exclude);
        }

        /// <summary>
        /// Creates the plug for the input consisting of all the intercepts and determinants
        /// stored in this instance.
        /// </summary>
        /// <param name="name">The name, which identifies a plug between 
        /// the pulse generator and  its target.</param>
        /// <param name="userName">A user-friendly name, which will not be used to identify
        /// a plug.</param>
        /// <param name="receiver">The receiver, which is automatically executed by the 
        /// connection, if the determinant allows it to proceed.</param>
        /// <param name="determinantTypes">The determinant types.</param>
        /// <param name="interceptTypes">The intercept types.</param>
        /// <param name="exclude">if set to <c>true</c> the determinants and intercepts
        /// stored in this class will be excluded  for the input determinance and intercept respectively.</param>
        public IPlug CreatePlug(string name, string userName, GenericEventHandler receiver,
            Type[] determinantTypes,
            Type[] interceptTypes, bool exclude)
        {
            // Three chains are built. The determinant composite gates the call. The intercept
            // composite is handed to the factory. The first nested intercept is the chain inside
            // the outer Receive1 wrapper and serves as the key that links the two.
            CascadingFunction<bool> compositeDeterminant;
            CascadingAction compositeIntercept;
            CascadingAction firstNestedIntercept;
            if (exclude)
            {
                compositeDeterminant = CreateCompositeDeterminantWithExclusions(determinantTypes);
                compositeIntercept = CreateCompositeInterceptWithExclusions(receiver, interceptTypes,
                                                                            out firstNestedIntercept);
            }
            else
            {
                compositeDeterminant = CreateCompositeDeterminantWithInclusions(determinantTypes);
                compositeIntercept = CreateCompositeInterceptWithInclusions(receiver, interceptTypes,
                                                                            out firstNestedIntercept);
            }
            // The determinant must be registered under the inner chain before the plug can fire.
            // Otherwise Receive1 would find no entry and call the chain ungated.
            RegisterDeterminantFunction(firstNestedIntercept, compositeDeterminant);
            // The factory receives the outer wrapper, so every invocation goes through Receive1
            // and the determinant check first.
            IPlug plug = FactoryProvider.GetConnectorFactory().CreatePlug(name, userName, compositeIntercept);
            // Only a weak reference to the plug is kept. Once the plug is collected, its
            // determinant entry can be culled at the next serialization.
            RegisterPlug(plug, firstNestedIntercept);
            return plug;
        }

        /// <summary>
        /// Creates the plug for the input consisting of all the intercepts and determinants
        /// stored in this instance.
        /// </summary>
        /// <param name="name">The name, which identifies a plug between 
        /// the pulse generator and  its target.</param>
        /// <param name="receiver">The receiver, which is automatically executed by the 
        /// connection, if the determinant allows it to proceed.</param>
        /// <param name="index">The index of the plug for the active list of connectors
        /// in the scheduler.</param>
        public IPlug CreatePlug(string name, GenericEventHandler<int> receiver, int index)
        {
            return CreatePlug(name, receiver, index, new Exclusions());
        }

        /// <summary>
        /// Creates the plug for the input consisting of all the intercepts and determinants
        /// stored in this instance.
        /// </summary>
        /// <param name="name">The name, which identifies a plug between 
        /// the pulse generator and  its target.</param>
        /// <param name="receiver">The receiver, which is automatically executed by the 
        /// connection, if the determinant allows it to proceed.</param>
        /// <param name="index">The index of the plug for the active list of connectors
        /// in the scheduler.</param>
        /// <param name="exclusions">The exclusions, which allow you to exclude a specific
        /// subset of determinants and intercepts for the input determinance and intercept.</param>
        public IPlug CreatePlug(string name, GenericEventHandler<int> receiver, int index, Exclusions exclusions)
        {
            return CreatePlug(name, receiver, index, exclusions.DeterminantTypes, exclusions.InterceptTypes, true);
        }

        /// <summary>
        /// Creates the plug for the input consisting of all the intercepts and determinants
        /// stored in this instance.
        /// </summary>
        /// <param name="name">The name, which identifies a plug between 
        /// the pulse generator and  its target.</param>
        /// <param name="receiver">The receiver, which is automatically executed by the 
        /// connection, if the determinant allows it to proceed.</param>
        /// <param name="index">The index of the plug for the active list of connectors
        /// in the scheduler.</param>
        /// <param name="inclusions">The inclusions, which allow you to include a specific
        /// subset of determinants and intercepts for the input determinance and intercept.</param>
        public IPlug CreatePlug(string name, GenericEventHandler<int> receiver,int index, Inclusions inclusions)
        {
            return CreatePlug(name, receiver, index, inclusions.DeterminantTypes, inclusions.InterceptTypes, false);
        }

        /// <summary>
        /// Creates the plug for the input consisting of all the intercepts and determinants
        /// stored in this instance.
        /// </summary>
        /// <param name="name">The name, which identifies a plug between 
        /// the pulse generator and  its target.</param>
        /// <param name="receiver">The receiver, which is automatically executed by the 
        /// connection, if the determinant allows it to proceed.</param>
        /// <param name="index">The index of the plug for the active list of connectors
        /// in the scheduler.</param>
        /// <param name="determinantTypes">The determinant types.</param>
        /// <param name="interceptTypes">The intercept types.</param>
        /// <param name="exclude">if set to <c>true</c> the determinants and intercepts
        /// stored in this class will be excluded  for the input determinance and intercept respectively.</param>
        public IPlug CreatePlug(string name, GenericEventHandler<int> receiver, int index,
            Type[] determinantTypes,
            Type[] interceptTypes, bool exclude)
        {
            return CreatePlug(name, null, receiver, index, determinantTypes, interceptTypes, exclude);
        }

        /// <summary>
        /// Creates the plug for the input consisting of all the intercepts and determinants
        /// stored in this instance.
        /// </summary>
        /// <param name="name">The name, which identifies a plug between 
        /// the pulse generator and  its target.</param>
        /// <param name="userName">A user-friendly name, which will not be used to identify
        /// a plug.</param>
        /// <param name="receiver">The receiver, which is automatically executed by the 
        /// connection, if the determinant allows it to proceed.</param>
        /// <param name="index">The index of the plug for the active list of connectors
        /// in the scheduler.</param>
        /// <param name="determinantTypes">The determinant types.</param>
        /// <param name="interceptTypes">The intercept types.</param>
        /// <param name="exclude">if set to <c>true</c> the determinants and intercepts
        /// stored in this class will be excluded  for the input determinance and intercept respectively.</param>
        public IPlug CreatePlug(string name, string userName, GenericEventHandler<int> receiver, int index,
            Type[] determinantTypes,
            Type[] interceptTypes, bool exclude)
        {
            // This is the same construction as the non-indexed overload, with an int index
            // threaded through to the receiver and the factory.
            CascadingFunction<bool> compositeDeterminant;
            CascadingAction<int> compositeIntercept;
            CascadingAction<int> firstNestedIntercept;
            if (exclude)
            {
                compositeDeterminant = CreateCompositeDeterminantWithExclusions(determinantTypes);
                compositeIntercept = CreateCompositeInterceptWithExclusions(receiver, interceptTypes,
                                                                            out firstNestedIntercept);
            }
            else
            {
                compositeDeterminant = CreateCompositeDeterminantWithInclusions(determinantTypes);
                compositeIntercept = CreateCompositeInterceptWithInclusions(receiver, interceptTypes,
                                                                            out firstNestedIntercept);
            }
            RegisterDeterminantFunction(firstNestedIntercept, compositeDeterminant);
            // The index goes to the factory and, through CascadingAction<int>, on to the receiver.
            // This facade does not interpret it.
            IPlug plug = FactoryProvider.GetConnectorFactory().CreatePlug(name,userName, compositeIntercept, index);
            RegisterPlug(plug, firstNestedIntercept);
            return plug;
        }

        /// <summary>
        /// Creates the plug for the input consisting of all the intercepts and determinants
        /// stored in this instance.
        /// </summary>
        /// <typeparam name="T"> The type of the data. </typeparam>
        /// <param name="name">The name, which identifies a plug between 
        /// the pulse generator and  its target.</param>
        /// <param name="receiver">The receiver, which is automatically executed by the 
        /// connection, if the determinant allows it to proceed.</param>
        public IPlug CreatePlug<T>(string name, GenericEventHandler<T> receiver)
        {
            return CreatePlug(name, receiver, new Exclusions());
        }

        /// <summary>
        /// Creates the plug for the input consisting of all the intercepts and determinants
        /// stored in this instance.
        /// </summary>
        /// <typeparam name="T"> The type of the data. </typeparam>
        /// <param name="name">The name, which identifies a plug between 
        /// the pulse generator and  its target.</param>
        /// <param name="receiver">The receiver, which is automatically executed by the 
        /// connection, if the determinant allows it to proceed.</param>
        /// <param name="exclusions">The exclusions, which allow you to exclude a specific
        /// subset of determinants and intercepts for the input determinance and intercept.</param>
        public IPlug CreatePlug<T>(string name, GenericEventHandler<T> receiver, Exclusions exclusions)
        {
            return CreatePlug(name, receiver, exclusions.DeterminantTypes, exclusions.InterceptTypes, true);
        }

        /// <summary>
        /// Creates the plug for the input consisting of all the intercepts and determinants
        /// stored in this instance.
        /// </summary>
        /// <typeparam name="T"> The type of the data. </typeparam>
        /// <param name="name">The name, which identifies a plug between 
        /// the pulse generator and  its target.</param>
        /// <param name="receiver">The receiver, which is automatically executed by the 
        /// connection, if the determinant allows it to proceed.</param>
        /// <param name="inclusions">The inclusions, which allow you to include a specific
        /// subset of determinants and intercepts for the input determinance and intercept.</param>
        public IPlug CreatePlug<T>(string name, GenericEventHandler<T> receiver, Inclusions inclusions)
        {
            return CreatePlug(name, receiver, inclusions.DeterminantTypes, inclusions.InterceptTypes, false);
        }

        /// <summary>
        /// Creates the plug for the input consisting of all the intercepts and determinants
        /// stored in this instance.
        /// </summary>
        /// <typeparam name="T"> The type of the data. </typeparam>
        /// <param name="name">The name, which identifies a plug between 
        /// the pulse generator and  its target.</param>
        /// <param name="receiver">The receiver, which is automatically executed by the 
        /// connection, if the determinant allows it to proceed.</param>
        /// <param name="determinantTypes">The determinant types.</param>
        /// <param name="interceptTypes">The intercept types.</param>
        /// <param name="exclude">if set to <c>true</c> the determinants and intercepts
        /// stored in this class will be excluded  for the input determinance and intercept respectively.</param>
        public IPlug CreatePlug<T>(string name, GenericEventHandler<T> receiver,
            Type[] determinantTypes,
            Type[] interceptTypes, bool exclude)
        {
            return CreatePlug(name, null, receiver, determinantTypes, interceptTypes, exclude);
        }

        /// <summary>
        /// Creates the plug for the input consisting of all the intercepts and determinants
        /// stored in this instance.
        /// </summary>
        /// <typeparam name="T"> The type of the data. </typeparam>
        /// <param name="name">The name, which identifies a plug between 
        /// the pulse generator and  its target.</param>
        /// <param name="userName">A user-friendly name, which will not be used to identify
        /// a plug.</param>
        /// <param name="receiver">The receiver, which is automatically executed by the 
        /// connection, if the determinant allows it to proceed.</param>
        /// <param name="determinantTypes">The determinant types.</param>
        /// <param name="interceptTypes">The intercept types.</param>
        /// <param name="exclude">if set to <c>true</c> the determinants and intercepts
        /// stored in this class will be excluded  for the input determinance and intercept respectively.</param>
        public IPlug CreatePlug<T>(string name, string userName, GenericEventHandler<T> receiver,
            Type[] determinantTypes,
            Type[] interceptTypes, bool exclude)
        {
            // This is the same construction, typed on T. The determinant is keyed by the inner
            // CascadingAction<T> and checked in Receive2.
            CascadingFunction<bool> compositeDeterminant;
            CascadingAction<T> compositeIntercept;
            CascadingAction<T> firstNestedIntercept;
            if (exclude)
            {
                compositeDeterminant = CreateCompositeDeterminantWithExclusions(determinantTypes);
                compositeIntercept = CreateCompositeInterceptWithExclusions(receiver, interceptTypes,
                                                                            out firstNestedIntercept);
            }
            else
            {
                compositeDeterminant = CreateCompositeDeterminantWithInclusions(determinantTypes);
                compositeIntercept = CreateCompositeInterceptWithInclusions(receiver, interceptTypes,
                                                                            out firstNestedIntercept);
            }
            RegisterDeterminantFunction(firstNestedIntercept, compositeDeterminant);
            IPlug plug = FactoryProvider.GetConnectorFactory().CreatePlug(name,userName, compositeIntercept);
            RegisterPlug(plug, firstNestedIntercept);
            return plug;
        }

        /// <summary>
        /// Creates the plug for the input consisting of all the intercepts and determinants
        /// stored in this instance.
        /// </summary>
        /// <typeparam name="T"> The type of the data. </typeparam>
        /// <param name="name">The name, which identifies a plug between 
        /// the pulse generator and  its target.</param>
        /// <param name="receiver">The receiver, which is automatically executed by the 
        /// connection, if the determinant allows it to proceed.</param>
        /// <param name="index">The index of the plug for the active list of connectors
        /// in the scheduler.</param>
        public IPlug CreatePlug<T>(string name, GenericEventHandler<T,int> receiver, int index)
        {
            return CreatePlug(name, receiver, index, new Exclusions());
        }

        /// <summary>
        /// Creates the plug for the input consisting of all the intercepts and determinants
        /// stored in this instance.
        /// </summary>
        /// <typeparam name="T"> The type of the data. </typeparam>
        /// <param name="name">The name, which identifies a plug between 
        /// the pulse generator and  its target.</param>
        /// <param name="receiver">The receiver, which is automatically executed by the 
        /// connection, if the determinant allows it to proceed.</param>
        /// <param name="index">The index of the plug for the active list of connectors
        /// in the scheduler.</param>
        /// <param name="exclusions">The exclusions, which allow you to exclude a specific
        /// subset of determinants and intercepts for the input determinance and intercept.</param>
        public IPlug CreatePlug<T>(string name, GenericEventHandler<T, int> receiver, int index, Exclusions exclusions)
        {
            return CreatePlug(name, receiver, index, exclusions.DeterminantTypes, exclusions.InterceptTypes, true);
        }

        /// <summary>
        /// Creates the plug for the input consisting of all the intercepts and determinants
        /// stored in this instance.
        /// </summary>
        /// <typeparam name="T"> The type of the data. </typeparam>
        /// <param name="name">The name, which identifies a plug between 
        /// the pulse generator and  its target.</param>
        /// <param name="receiver">The receiver, which is automatically executed by the 
        /// connection, if the determinant allows it to proceed.</param>
        /// <param name="index">The index of the plug for the active list of connectors
        /// in the scheduler.</param>
        /// <param name="inclusions">The inclusions, which allow you to include a specific
        /// subset of determinants and intercepts for the input determinance and intercept.</param>
        public IPlug CreatePlug<T>(string name, GenericEventHandler<T, int> receiver, int index, Inclusions inclusions)
        {
            return CreatePlug(name, receiver, index, inclusions.DeterminantTypes, inclusions.InterceptTypes, false);
        }

        /// <summary>
        /// Creates the plug for the input consisting of all the intercepts and determinants
        /// stored in this instance.
        /// </summary>
        /// <typeparam name="T"> The type of the data. </typeparam>
        /// <param name="name">The name, which identifies a plug between 
        /// the pulse generator and  its target.</param>
        /// <param name="receiver">The receiver, which is automatically executed by the 
        /// connection, if the determinant allows it to proceed.</param>
        /// <param name="index">The index of the plug for the active list of connectors
        /// in the scheduler.</param>
        /// <param name="determinantTypes">The determinant types.</param>
        /// <param name="interceptTypes">The intercept types.</param>
        /// <param name="exclude">if set to <c>true</c> the determinants and intercepts
        /// stored in this class will be excluded  for the input determinance and intercept respectively.</param>
        public IPlug CreatePlug<T>(string name, GenericEventHandler<T,int> receiver,int index,
            Type[] determinantTypes, Type[] interceptTypes, bool exclude)
        {
            return CreatePlug(name, null, receiver, index, determinantTypes, interceptTypes, exclude);
        }

        /// <summary>
        /// Creates the plug for the input consisting of all the intercepts and determinants
        /// stored in this instance.
        /// </summary>
        /// <typeparam name="T"> The type of the data. </typeparam>
        /// <param name="name">The name, which identifies a plug between 
        /// the pulse generator and  its target.</param>
        /// <param name="userName">A user-friendly name, which will not be used to identify
        /// a plug.</param>
        /// <param name="receiver">The receiver, which is automatically executed by the 
        /// connection, if the determinant allows it to proceed.</param>
        /// <param name="index">The index of the plug for the active list of connectors
        /// in the scheduler.</param>
        /// <param name="determinantTypes">The determinant types.</param>
        /// <param name="interceptTypes">The intercept types.</param>
        /// <param name="exclude">if set to <c>true</c> the determinants and intercepts
        /// stored in this class will be excluded  for the input determinance and intercept respectively.</param>
        public IPlug CreatePlug<T>(string name, string userName, GenericEventHandler<T, int> receiver, int index,
            Type[] determinantTypes, Type[] interceptTypes, bool exclude)
        {
            // This is the same construction for data plus an index. The gate check runs in
            // Receive3.
            CascadingFunction<bool> compositeDeterminant;
            CascadingAction<T, int> compositeIntercept;
            CascadingAction<T, int> firstNestedIntercept;
            if (exclude)
            {
                compositeDeterminant = CreateCompositeDeterminantWithExclusions(determinantTypes);
                compositeIntercept = CreateCompositeInterceptWithExclusions(receiver, interceptTypes,
                                                                            out firstNestedIntercept);
            }
            else
            {
                compositeDeterminant = CreateCompositeDeterminantWithInclusions(determinantTypes);
                compositeIntercept = CreateCompositeInterceptWithInclusions(receiver, interceptTypes,
                                                                            out firstNestedIntercept);
            }
            RegisterDeterminantFunction(firstNestedIntercept, compositeDeterminant);
            IPlug plug = FactoryProvider.GetConnectorFactory().CreatePlug(name, userName, compositeIntercept, index);
            RegisterPlug(plug, firstNestedIntercept);
            return plug;
        }
        #endregion
        #endregion

        #region Private methods
        /// <summary>
        /// The composite starts from a function that always returns true. Each determinant wraps
        /// the current composite, so the last registered determinant is outermost. With no
        /// determinants left after exclusion, the plug is always allowed.
        /// </summary>
        private CascadingFunction<bool> CreateCompositeDeterminantWithExclusions(Type[] excludedDeterminantTypes)
        {
            CascadingFunction<bool> d = new CascadingFunction<bool>(() => true);
            foreach (IDeterminant determinant in GetDeterminantsNotOfType(excludedDeterminantTypes))
            {
                d = determinant.Register(d);
            }
            return d;
        }

        /// <summary>
        /// If the inclusion list is null or empty, nothing wraps the base, so the composite returns
        /// true and the plug is never blocked.
        /// </summary>
        private CascadingFunction<bool> CreateCompositeDeterminantWithInclusions(Type[] includedDeterminantTypes)
        {
            CascadingFunction<bool> d = new CascadingFunction<bool>(() => true);
            foreach (IDeterminant determinant in GetDeterminantsOfType(includedDeterminantTypes))
            {
                d = determinant.Register(d);
            }
            return d;
        }

        private CascadingAction CreateCompositeInterceptWithExclusions(
            GenericEventHandler receiver, Type[] excludedInterceptTypes,
            out CascadingAction firstNestedAction)
        {
            return CreateCompositeIntercept(receiver, excludedInterceptTypes, true, out firstNestedAction);
        }

        private CascadingAction CreateCompositeInterceptWithInclusions(
            GenericEventHandler receiver, Type[] includedInterceptTypes,
            out CascadingAction firstNestedAction)
        {
            return CreateCompositeIntercept(receiver, includedInterceptTypes, false, out firstNestedAction);
        }

        /// <summary>
        /// The receiver is wrapped first, then each intercept wraps the previous result. With
        /// intercepts A and B stored in that order, the chain is B(A(receiver)).
        /// </summary>
        private CascadingAction CreateCompositeIntercept(GenericEventHandler receiver,
            Type[] interceptTypes, bool exclude, out CascadingAction firstNestedAction)
        {
            var a = new CascadingAction(receiver);
            var interceptors = exclude ? this.GetInterceptsNotOfType(interceptTypes) :
                this.GetInterceptsOfType(interceptTypes);
            foreach (IIntercept intercept in interceptors)
            {
                a = intercept.Register(a);
            }
            // The chain is captured before the outer wrapper is added. This inner object is the
            // key under which the determinant is stored, and it is what the wrapper passes back to
            // Receive1.
            firstNestedAction = a;
            // The outermost layer is Receive1, bound to the inner chain, so the determinant check
            // runs before any intercept or the receiver.
            a = new CascadingAction(Receive1, a);
            return a;
        }

        private CascadingAction<T> CreateCompositeInterceptWithExclusions<T>(
            GenericEventHandler<T> receiver, Type[] excludedInterceptTypes,
            out CascadingAction<T> firstNestedAction)
        {
            return CreateCompositeIntercept(receiver, excludedInterceptTypes, true, out firstNestedAction);
        }

        private CascadingAction<T> CreateCompositeInterceptWithInclusions<T>(
            GenericEventHandler<T> receiver, Type[] includedInterceptTypes,
            out CascadingAction<T> firstNestedAction)
        {
            return CreateCompositeIntercept(receiver, includedInterceptTypes, false, out firstNestedAction);
        }

        /// <summary>
        /// Generic form of the intercept chain. It follows the same ordering and the same inner-key
        /// rule, with Receive2 as the outer gate.
        /// </summary>
        private CascadingAction<T> CreateCompositeIntercept<T>(GenericEventHandler<T> receiver,
            Type[] interceptTypes, bool exclude,
            out CascadingAction<T> firstNestedAction)
        {
            var a = new CascadingAction<T>(receiver);
            var interceptors = exclude ? this.GetInterceptsNotOfType(interceptTypes) :
                this.GetInterceptsOfType(interceptTypes);
            foreach (IIntercept intercept in interceptors)
            {
                a = intercept.Register(a);
            }
            firstNestedAction = a;
            a = new CascadingAction<T>(Receive2, a);
            return a;
        }
        private CascadingAction<T, int> CreateCompositeInterceptWithExclusions<T>(
            GenericEventHandler<T, int> receiver, Type[] excludedInterceptTypes,
            out CascadingAction<T,int> firstNestedAction)
        {
            return CreateCompositeIntercept(receiver, excludedInterceptTypes, true, out firstNestedAction);
        }

        private CascadingAction<T, int> CreateCompositeInterceptWithInclusions<T>(
            GenericEventHandler<T, int> receiver, Type[] includedInterceptTypes,
            out CascadingAction<T, int> firstNestedAction)
        {
            return CreateCompositeIntercept(receiver, includedInterceptTypes, false, out firstNestedAction);
        }

        /// <summary>
        /// Form of the chain for data plus an index, with Receive3 as the outer gate.
        /// </summary>
        private CascadingAction<T, int> CreateCompositeIntercept<T>(GenericEventHandler<T, int> receiver,
            Type[] interceptTypes, bool exclude,
            out CascadingAction<T, int> firstNestedAction)
        {
            var a = new CascadingAction<T, int>(receiver);
            var interceptors = exclude ? this.GetInterceptsNotOfType(interceptTypes) :
                this.GetInterceptsOfType(interceptTypes);
            foreach (IIntercept intercept in interceptors)
            {
                a = intercept.Register(a);
            }
            firstNestedAction = a;
            a = new CascadingAction<T, int>(Receive3, a);
            return a;
        }

        private void RegisterDeterminantFunction(object key, CascadingFunction<bool> function)
        {
            // The indexer overwrites rather than adds, so registering the same key again replaces
            // the gate instead of throwing.
            lock (m_determinantFunctions)
            {
                m_determinantFunctions[key] = function;
            }
        }

        private void RegisterPlug(IPlug plug, object functionKey)
        {
            // The dictionary's lock also guards the list, which culling rebuilds.
            lock (m_determinantFunctions)
            {
                // This lazy creation covers both a fresh instance and one deserialized without this
                // optional field.
                if (m_plugReferences == null)
                {
                    m_plugReferences = new List<Tuple<WeakReference, object>>();
                }
                // A weak reference keeps this facade from holding the plug alive. The plug's liveness
                // later decides whether its determinant entry is kept.
                var weakReference = new WeakReference(plug);
                var tuple = new Tuple<WeakReference,object>(weakReference,functionKey);
                m_plugReferences.Add(tuple);
            }
        }

        [System.Runtime.Serialization.OnSerializing]
        void OnSerializing(System.Runtime.Serialization.StreamingContext context)
        {
            // Determinant entries whose plugs have been collected are pruned before serialization,
            // so they are not written out.
            CullDeterminantFunctions();
        }



        /// <summary>
        /// This method works on a snapshot of the list. It rebuilds the list from entries whose
        /// plug is still alive, and removes the dictionary entry of each dead one. It holds the
        /// dictionary's lock, which also guards the list.
        /// </summary>
        private void CullDeterminantFunctions()
        {
            lock (m_determinantFunctions)
            {
                if (m_plugReferences == null)
                {
                    return;
                }

                // remove the plugreferences for which the weak reference is not alive anymore.
                Tuple<WeakReference, object>[] copyPlugs = m_plugReferences.ToArray();
                // Clearing the list and re-adding the survivors avoids modifying the list while
                // iterating over it.
                m_plugReferences.Clear();
                for (int i = 0; i < copyPlugs.Length; i++)
                {
                    Tuple<WeakReference, object> copyPlug = copyPlugs[i];
                    if (copyPlug.Item1.IsAlive)
                    {
                        m_plugReferences.Add(copyPlug);
                    }
                    else
                    {
                        // Removing a key that is absent does nothing, so this call cannot throw on a
                        // missing entry.
                        m_determinantFunctions.Remove(copyPlug.Item2);
                    }
                }
            }
        }

        private CascadingFunction<bool> GetDeterminantFunction(object key)
        {
            CascadingFunction<bool> function;
            // TryGetValue leaves the output null when the key is absent, for example after
            // culling.
            lock (m_determinantFunctions)
            {
                m_determinantFunctions.TryGetValue(key, out function);
            }
            return function;
        }

        private void Receive1(CascadingAction action)
        {
            CascadingFunction<bool> determinantFunction = GetDeterminantFunction(action);
            // A missing determinant counts as allowed, so a plug with no registered gate still
            // forwards every call.
            bool isAllowed = determinantFunction == null || determinantFunction.Invoke();
            if (isAllowed)
            {
                action.Invoke();
            }
        }

        private void Receive2<T>(CascadingAction<T> action, T data)
        {
            CascadingFunction<bool> determinantFunction = GetDeterminantFunction(action);
            // Like Receive1, a missing gate allows the call. The data is passed through only when
            // allowed.
            bool isAllowed = determinantFunction == null || determinantFunction.Invoke();
            if (isAllowed)
            {
                action.Invoke(data);
            }
        }
        private void Receive3<T>(CascadingAction<T,int> action, T data,int index)
        {
            CascadingFunction<bool> determinantFunction = GetDeterminantFunction(action);
            // Like Receive1, a missing gate allows the call. Both the data and the index are
            // forwarded only when allowed.
            bool isAllowed = determinantFunction == null || determinantFunction.Invoke();
            if (isAllowed)
            {
                action.Invoke(data,index);
            }
        }
        #endregion
    }
}
