/*
 * Base for services that build a collection of items from types as assemblies load. Registration
 * is lazy: the first access to Items, Add, Remove or Clear loads the assembly source and
 * subscribes a callback with the assembly monitor. After that, each loaded type is passed to the
 * subclass's AddItems. All changes to the collection are routed to the dispatcher captured in the
 * constructor.
 */
using System.Collections.Generic;
using System.Threading;
using DALLETRA.AssemblyMonitor;
using DALLETRA.Common;
using DALLETRA.Events;
using DALLETRA.MvvmCore;
using DALLETRA.ViewModel.Contracts;
using System;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
    internal abstract class TypeSource<T> : Discardable, DALLETRA.ViewModel.Services.Contracts.ITypeSource<T>
    {
        private Dispatcher m_dispatcher;
        private readonly object m_lockObj = new object();
        private ICollection<T> m_source;
        private volatile bool m_registeredWithAssemblyMonitor;
        // The monitor holds its callbacks weakly; this keeps the registered one alive with the source.
        private GenericEventHandler<object, EventArgs<Type>> m_typeLoaded;

        protected TypeSource(IAssemblySource assemblySource)
        {
            ArgumentValidator.CheckForNullReference(assemblySource, "assemblySource");

            AssemblySource = assemblySource;
            // The dispatcher of the constructing thread owns the collection, and later changes
            // made from other threads are sent to it.
            m_dispatcher = Dispatcher.CurrentDispatcher;
            m_source = CreateCollection();
        }

        protected IAssemblySource AssemblySource
        {
            get;
            private set;
        }

        protected virtual ICollection<T> CreateCollection()
        {
            // Returns an observable collection by default. Subclasses may override this, and it
            // runs from the base constructor before their own constructor bodies.
            return new ObservableCollection<T>();
        }

        protected ICollection<T> ItemsSource
        {
            get
            {
                return m_source;
            }
        }

        protected abstract void AddItems(Type type);

        public ICollection<T> Items
        {

            get
            {
                return GetSource();
            }
        }

        public void Add(T item)
        {
            ICollection<T> source = GetSource();
            this.PerformOnDispatcherThread(() => source.Add(item));
        }

        public void Remove(T item)
        {
            ICollection<T> source = GetSource();
            this.PerformOnDispatcherThread(() => source.Remove(item));
        }

        public void Clear()
        {
            ICollection<T> source = GetSource();
            this.PerformOnDispatcherThread(() => source.Clear());
        }


        protected void PerformOnDispatcherThread(Action action)
        {
            Dispatcher dispatcher = m_dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
                return;
            }

            // Invoke is synchronous, so a caller on another thread blocks until the action has run
            // at Background priority.
            dispatcher.Invoke(DispatcherPriority.Background, action);
        }

        private ICollection<T> GetSource()
        {
            RegisterWithAssemblyMonitorIfNecessary();
            return m_source;
        }

        protected void RegisterWithAssemblyMonitorIfNecessary()
        {

            // Double-checked: the volatile flag skips the lock once registration has happened, and
            // the second test inside the lock stops two threads from both registering.
            if (m_registeredWithAssemblyMonitor == false)
            {
                bool lockAcquired = false;
                try
                {
                    System.Threading.Monitor.Enter(m_lockObj, ref lockAcquired);
                    if (m_registeredWithAssemblyMonitor == false)
                    {
                        // The flag is set before Load and Register, so a reentrant access on the
                        // same thread during loading returns without registering again. A Load
                        // that throws leaves the flag set and is not retried.
                        m_registeredWithAssemblyMonitor = true;
                        this.AssemblySource.Load();
                        DALLETRA.AssemblyMonitor.Monitor.Register(m_typeLoaded = AssemblyMonitor_TypeLoaded);
                    }
                }
                finally
                {
                    if (lockAcquired)
                    {
                        System.Threading.Monitor.Exit(m_lockObj);
                    }
                }
            }
        }

        private void AssemblyMonitor_TypeLoaded(object sender, EventArgs<Type> args)
        {
            // Runs on the thread that raises the event, and Add routes the resulting changes to
            // the dispatcher.
            this.AddItems(args.Data);
        }

        protected override void OnDiscarding()
        {
            DALLETRA.AssemblyMonitor.Monitor.Deregister(AssemblyMonitor_TypeLoaded);
        }
    }
}
