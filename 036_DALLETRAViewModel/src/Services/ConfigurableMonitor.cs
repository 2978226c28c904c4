/*
 * Keeps a list of the configurable items found in the current project and raises
 * ConfigurableStateChanged when that list or an item's status changes. Mediator messages drive it:
 * a project change or an explicit find request rescans the project's feature tree, and a status
 * message raises the event directly. A rescan collects items into a key-based set, diffs it
 * against the list and applies only the differences, so entries whose key survives keep their
 * existing instance. OnDiscarding undoes the registrations made in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.Configuration;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Extensions;

namespace DALLETRA.ViewModel.Services
{
  [ExportService(ServiceType.Both, typeof(IConfigurableMonitor))]
  [PartCreationPolicy(CreationPolicy.Shared)]
  internal sealed class ConfigurableMonitor : Discardable, IConfigurableMonitor
  {
    /// <summary>
    /// Kept so OnDiscarding can unregister the handlers registered by the constructor.
    /// </summary>
    IMediator m_mediator;
    /// <summary>
    /// Queried for the last SetCurrentProject message when a find request carries no project.
    /// </summary>
    IMostRecentMessageCache m_cache;
    /// <summary>
    /// Holds the items found by the last scan. It is only changed through the key-based diff, so it
    /// holds at most one entry per Key.
    /// </summary>
    List<IConfigurable> m_configurableItems = new List<IConfigurable>();


    [ImportingConstructor]
    public ConfigurableMonitor(IMediator mediator, IMostRecentMessageCache cache)
    {
      ArgumentValidator.CheckForNullReference(mediator, "mediator");
      ArgumentValidator.CheckForNullReference(cache, "cache");

      m_mediator = mediator;
      m_cache = cache;

      // Setup message handling.
      mediator.RegisterHandler("SetCurrentProject", new Action<SetCurrentProjectInfo>(this.FindConfigurableComponents));
      // The payload of this message is ignored; the project comes from the message cache instead.
      mediator.RegisterHandler("FindConfigurableComponents", new Action<object>(this.FindConfigurableComponents));
      mediator.RegisterHandler("ConfigurableStatusChanged", new Action<IConfigurable>(this.ConfigurableStatusChanged));
    }

    private void FindConfigurableComponents(SetCurrentProjectInfo info)
    {
      IProject project = SetCurrentProjectInfo.GetProject(info);
      this.FindConfigurableComponents(project);
    }

    private void FindConfigurableComponents(object param)
    {
      IProject project = this.GetCurrentProject();
      this.FindConfigurableComponents(project);
    }

    private IProject GetCurrentProject()
    {
      SetCurrentProjectInfo info;
      bool gotIt = m_cache.GetMostRecentMessage("SetCurrentProject", out info);

      // With no cached SetCurrentProject message this returns null, which makes the scan clear the
      // list.
      if (!gotIt)
        return null;

      return SetCurrentProjectInfo.GetProject(info);
    }

    private void FindConfigurableComponents(IProject project)
    {
      bool fire;

      // With no project everything is dropped. The event fires only if the list had items, so
      // clearing an already empty list stays silent.
      if (project == null)
      {
        // Discard current information.
        fire = m_configurableItems.Any();
        m_configurableItems.Clear();
      }
      else
      {
        var hec = new ConfigurableEqualityComparer();
        HashSet<IConfigurable> hs = new HashSet<IConfigurable>(hec);

        // Avoid spurious password prompts during Configuration querying (for the purpose
        // of AssemblyFeatures and StructureTemplateFeatures).

        IPasswordProvider pp = project.GetPasswordProvider();

        using (new PasswordPromptNegater(pp))
        {
          // The project is walked as a feature group, and configurables anywhere in its tree are
          // added to hs.
          FindConfigurableComponents(project, hs);
        }

        // The snapshot is needed because both Except queries are lazy. Enumerating the array
        // instead of m_configurableItems lets the loop below remove items without invalidating the
        // enumeration, and it keeps the queries stable when Count re-runs them.
        IConfigurable[] array = m_configurableItems.ToArray();
        // Example: the list holds keys {A, B} and the scan finds {B, C}. A is removed, C is added,
        // B keeps its existing instance, and the event fires.
        IEnumerable<IConfigurable> removeCollection = array.Except(hs, hec);
        IEnumerable<IConfigurable> addCollection = hs.Except(array, hec);

        foreach (IConfigurable c in removeCollection)
          m_configurableItems.Remove(c);

        m_configurableItems.AddRange(addCollection);

        // Count re-evaluates both queries against the unchanged array and set, so it sees the same
        // items that were just applied.
        fire = (removeCollection.Count() > 0) || (addCollection.Count() > 0);
      }

      if (fire)
        this.OnConfigurableStateChanged();
    }

    /// <summary>
    /// Walks the tree depth-first. A feature that is both configurable and a group is added and
    /// also descended into. A null group or a null feature list ends that branch.
    /// </summary>
    private void FindConfigurableComponents(IFeatureGroup group, HashSet<IConfigurable> hs)
    {
      var features = group == null ? null : group.GetFeatures();

      if (features == null)
        return;

      foreach (var feature in features)
      {
        IConfigurable configurable = feature as IConfigurable;

        if (configurable != null)
          hs.Add(configurable);

        this.FindConfigurableComponents(feature as IFeatureGroup, hs);
      }
    }

    /// <summary>
    /// Raises the event for any reported item, whether or not it is in the list.
    /// </summary>
    private void ConfigurableStatusChanged(IConfigurable configurable)
    {
      this.OnConfigurableStateChanged();
    }

    public IConfigurable[] ConfigurableItems
    {
      // Returns a copy, so callers cannot alter the monitored list.
      get { return m_configurableItems.ToArray(); }
    }

    /// <summary>
    /// Occurs when the configurable state of the items in the <see cref="ConfigurableItems"/>
    /// property changes.
    /// </summary>
    /// <remarks>
    /// The state of the properties of a given <see cref="IConfigurable"/> item, such as the
    /// <see cref="IConfigurable.IsConfigured"/> property, can change. The following events
    /// are anticipated by this event:
    /// <list type="bullet">
    /// <item><description>The set of <see cref="IConfigurable"/> items itself changes.</description></item>
    /// <item><description>The state of a <see cref="IConfigurable"/> changes its configuration state.</description></item>
    /// </list>
    /// </remarks>
    public event EventHandler ConfigurableStateChanged;

    private void OnConfigurableStateChanged()
    {
      EventHandler eh = this.ConfigurableStateChanged;

      if (eh != null)
        eh(this, EventArgs.Empty);
    }

    public bool HasUnconfiguredItems
    {
      // Reads a snapshot through ConfigurableItems and is false when the list is empty.
      get { return this.ConfigurableItems.Any(c => c.IsConfigured() == false); }
    }

    protected override void OnDiscarding()
    {
      m_mediator.UnregisterHandler("SetCurrentProject", new Action<SetCurrentProjectInfo>(this.FindConfigurableComponents));
      m_mediator.UnregisterHandler("FindConfigurableComponents", new Action<object>(this.FindConfigurableComponents));
      m_mediator.UnregisterHandler("ConfigurableStatusChanged", new Action<IConfigurable>(this.ConfigurableStatusChanged));
    }

    /// <summary>
    /// Items with equal Key (compared with ==) count as the same, so the set and the diff work by
    /// key rather than by instance. Two nulls are equal.
    /// </summary>
    private sealed class ConfigurableEqualityComparer : IEqualityComparer<IConfigurable>
    {
      public bool Equals(IConfigurable x, IConfigurable y)
      {
        if (x == null && y == null)
          return true;

        if (x == null || y == null)
          return false;

        return x.Key == y.Key;
      }

      public int GetHashCode(IConfigurable obj)
      {
        return obj.Key.GetHashCode();
      }
    }
  }
}
