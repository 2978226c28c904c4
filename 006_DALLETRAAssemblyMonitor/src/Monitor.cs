using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Threading;

using DALLETRA.Events;

namespace DALLETRA.AssemblyMonitor
{
  /// <summary>
  /// Notifies registered callbacks of every exported type of each loaded assembly, both those
  /// present at registration and those loaded later, unless the assembly carries
  /// MonitorIgnoreAttribute.
  /// </summary>
  public static class Monitor
  {
    /// <summary>
    /// This is a static class
    /// </summary>
    static Monitor()
    {
      // Check first if we have the needed permissions
      if (GetDomainSecurityPermission())
      {
        // Subscribe to assembly load event to track changes. Mono raises it under its loader lock when
        // a type lookup (GetExportedTypes) loads an assembly. Its EventArgs base is set up here, as the
        // advising threads would otherwise run that class constructor meanwhile, which needs the lock;
        // and it is handled on a pool thread, as the subscriber locks taken there would deadlock with
        // Register holding them and needing that lock.
        RuntimeHelpers.RunClassConstructor(typeof(EventArgs).TypeHandle);
        AppDomain.CurrentDomain.AssemblyLoad += (s, e) => ThreadPool.QueueUserWorkItem(_ => CurrentDomain_AssemblyLoad(s, e));
      }
    }

    #region Registration

    /// <summary>
    /// Regsiters a callback method to be notified when a loaded assembly has 
    /// been completele initialized and ready to be used.
    /// </summary>
    /// <param name="callback">Callback in (object sender, EventArgs&lt;Type&gt; args) format</param>
    public static void Register(GenericEventHandler<object, EventArgs<Type>> callback)
    {
      // Create wrapper for event handler so that the event handler method can be garbage collected. Once
      // a type monitor gets garbage collected it will detach from event and cull itself from monitor.
      var subscriber = new LoadedAssemblySubscriber(callback, s => Cull(s));

      // Add subscriber to list so that it can safely be advised of assemblies
      lock (s_subscribers)
      {
        // The subscriber is added before the existing assemblies are walked, so an assembly loaded
        // meanwhile is still delivered; the per-subscriber set keeps an assembly from being
        // delivered twice.
        s_subscribers.Add(subscriber);
      }

      // Existing assemblies are not checked for MonitorIgnoreAttribute here, so ignored assemblies
      // already loaded at registration are still delivered.
      foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
      {
        // Advise subscriber of existing assemblies
        subscriber.Advise(assembly);
      }
    }

    /// <summary>
    /// Called by a subscriber whose handler has been collected; it runs on the caller's thread, so
    /// the lock guards against concurrent Register and Deregister.
    /// </summary>
    private static void Cull(LoadedAssemblySubscriber s)
    {
      lock (s_subscribers)
      {
        s_subscribers.Remove(s);
      }
    }

    /// <summary>
    /// Deregisters a callback method.
    /// </summary>
    /// <param name="callback">Callback in the format of (delegate(object sender, EventArgs&lt;Type&gt; args))</param>
    public static void Deregister(GenericEventHandler<object, EventArgs<Type>> callback)
    {
      // Only the first subscriber wrapping a delegate equal to the callback is removed; a callback
      // registered twice needs two calls. An unknown callback is a no-op.
      lock (s_subscribers)
      {
        // Get a snapshot of subscribers delegates
        var subscribers = s_subscribers.Select(s => s.Handler).ToList();

        // Get the subscriber being removed
        int index = subscribers.IndexOf(callback);

        // Indexes match because the snapshot and the list have the same order under the same lock.
        if (index < 0)
          return;

        // Now remove the subscriber
        s_subscribers.RemoveAt(index);
      }
    }

    #endregion

    #region Event Handlers

    private static void CurrentDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args)
    {
      // Get assembly being loaded
      Assembly assembly = args.LoadedAssembly;
      // The check is repeated on every load event, before any subscriber is touched.
      bool ignoreMonitor = assembly.GetCustomAttributes(typeof(MonitorIgnoreAttribute), false).Any();

      // Except those assembies marked to ignore
      if (ignoreMonitor)
        return;

      // Advising outside the lock lets Cull, which takes the same lock, be called from Advise.
      LoadedAssemblySubscriber[] snapshot;

      lock (s_subscribers)
      {
        // Just get a snapshot of pending subscribers
        snapshot = s_subscribers.ToArray();
      }

      // Advise callbacks of new loaded assembly so
      // they can parse its type list...
      foreach (LoadedAssemblySubscriber obj in snapshot)
      {
        obj.Advise(assembly);
      }
    }

    #endregion

    #region Security Permissions

    /// <summary>
    /// Monitoring load events needs ControlAppDomain; without it, nothing is subscribed and only
    /// existing assemblies reach callbacks at registration.
    /// </summary>
    private static bool GetDomainSecurityPermission()
    {
      // Determine if code is running with permissions needed to monitor app domain activity...
      SecurityPermission perm = new SecurityPermission(SecurityPermissionFlag.ControlAppDomain);

      try
      {
        // Demand that caller has needed permissions
        perm.Demand();
        s_permissionGranted = true;
      }
      catch
      {
        // This will happen if caller does not havve required permissions
        s_permissionGranted = false;
      }

      return s_permissionGranted;
    }

    /// <summary>
    /// Set once by the static constructor; false means later loads are never reported.
    /// </summary>
    public static bool AppDomainSecurityPermissionGranted
    {
      get { return s_permissionGranted; }
    }

    #endregion

    // Static Fields
    static bool s_permissionGranted;
    static readonly List<LoadedAssemblySubscriber> s_subscribers = new List<LoadedAssemblySubscriber>();
}
}
