using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

using DALLETRA.Events;

namespace DALLETRA.AssemblyMonitor
{
  /// <summary>
  /// Holds one callback weakly and remembers which assemblies it was already given.
  /// </summary>
  internal sealed class LoadedAssemblySubscriber
  {
    // Weak link to callback method intended to prevent unintentional memory leaks
    WeakReference m_wr;

    // Keeps each handler alive for as long as any of its targets lives
    static readonly ConditionalWeakTable<object, List<Delegate>> s_handlersByTarget = new ConditionalWeakTable<object, List<Delegate>>();

    // Handler whose methods are all static, held strongly as it has no target to follow
    Delegate m_staticHandler;

    // Callback to "cull" this subscriber once it's target is freed
    Action<LoadedAssemblySubscriber> m_cullableCallback;

    // Keeps track of assemblies inspected
    HashSet<Assembly> m_knownAssemblies = new HashSet<Assembly>();

    public LoadedAssemblySubscriber(GenericEventHandler<object, EventArgs<Type>> handler, Action<LoadedAssemblySubscriber> cullableCallback)
    {
      // The delegate is held weakly but kept alive for as long as its target lives.
      m_wr = new WeakReference(handler);
      m_staticHandler = KeepAliveWithTargets(handler) ? null : handler;
      m_cullableCallback = cullableCallback;
    }

    static bool KeepAliveWithTargets(Delegate handler)
    {
      bool hasTarget = false;
      if (handler != null)
      {
        foreach (Delegate part in handler.GetInvocationList())
        {
          if (part.Target != null)
          {
            List<Delegate> kept = s_handlersByTarget.GetOrCreateValue(part.Target);
            lock (kept)
            {
              kept.Add(handler);
            }
            hasTarget = true;
          }
        }
      }
      return hasTarget;
    }

    public GenericEventHandler<object, EventArgs<Type>> Handler
    {
      get
      {
        return m_wr.Target as GenericEventHandler<object, EventArgs<Type>>;
      }
    }

    public void Advise(Assembly assembly)
    {
      var handler = Handler;

      // A collected handler removes this subscriber, but only when an assembly is next advised.
      if (handler == null)
      {
        var cullableCallback = m_cullableCallback;
        // If target is finalized, cull subscriber out of list
        if (cullableCallback != null)
        {
          cullableCallback(this);
        }
      }
      else
      {
        // Else pass type list to target
        bool notProcessing;

        lock (m_knownAssemblies)
        {
          // Only assemblies not yet seen by this subscriber are processed
          notProcessing = m_knownAssemblies.Add(assembly);
        }

        // Fire off type loader for new assemblies
        if (notProcessing)
        {
          // Each new assembly gets its own background thread, so types arrive asynchronously,
          // possibly in parallel across assemblies, and do not hold up the loading thread.
          Thread thread = new Thread(AdviseTypes) { IsBackground = true };

          // The strong handler reference is passed on, keeping it alive until this thread has
          // delivered every type.
          var state = new Tuple<GenericEventHandler<object, EventArgs<Type>>, Assembly>(
              handler, assembly
              );

          thread.Start(state);
        }
      }
    }

    /// <summary>
    /// Used as the sender of every notification.
    /// </summary>
    static Type s_type = typeof(LoadedAssemblySubscriber);

    static void AdviseTypes(object state)
    {
      var tuple = (Tuple<GenericEventHandler<object, EventArgs<Type>>, Assembly>)state;
      GenericEventHandler<object, EventArgs<Type>> handler = tuple.Item1;
      Assembly assembly = tuple.Item2;

      Type[] types = GetExportedTypes(assembly);     // Get all types of assembly

      // Loop through types in assemblies
      foreach (Type type in types)
      {
        // Create event args 
        EventArgs<Type> args = new EventArgs<Type>(type);

        // Fire a new notification of a discovered type
        EventHelper.UnsafeFire(handler, s_type, args);
      }
    }

    static Type[] GetExportedTypes(Assembly assembly)
    {
      Type[] types;

      if (assembly.IsDynamic)
      {
        // Exported types of dynamic assemblies are not reported, so ignore
        types = new Type[0];
      }
      else
      {
        // An assembly that throws while listing its types is reported as having no types.
        try
        {
          types = assembly.GetExportedTypes();
        }
        catch
        {
          // Some assemblies contain broken type references; the failed
          // type load is just eaten:
          types = new Type[0];
        }
      }

      return types;
    }
  }
}
