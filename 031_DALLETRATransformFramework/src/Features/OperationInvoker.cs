/*
 * Keeps a list of named operations, each with argument descriptors, and lets the user select one.
 * Selecting an operation builds a typed input plug for each argument by closing a generic factory
 * over the argument's runtime type. It then swaps connectors through ApiChangeController, so plugs
 * shared by the old and new operation stay in place. Values that arrive on those plugs are kept
 * per plug index under SyncLock. The Invoke plug copies them, in argument order, into
 * ParameterSetting snapshots for the abstract Invoke. Refresh adds or replaces operations from
 * GetLatestOperations, and deserialisation rebuilds only the selected operation and its plugs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using DALLETRA.Common.Attributes;
using DALLETRA.Extensions;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features
{
  [FeatureConnectorDescription("Invoke", typeof(TextResources), "FCD_OperationInvoker_Invoke")]
  [Serializable]
  public abstract class OperationInvoker : ConnectorHost, IActiveFeature
  {
    /// <summary>
    /// The plug data type is only known at run time, so CreateIndexedPlug closes this generic
    /// method over each argument's Type.
    /// </summary>
    private static readonly MethodInfo s_createPlugInfoMethod
      = typeof(OperationInvoker).GetMethod("CreateDynamicPlug", BindingFlags.Instance | BindingFlags.NonPublic);
    [NonSerialized] private bool m_isRunning;
    private bool m_retainParameterValues;

    /// <summary>
    /// A list of name and argument pairs, searched linearly by name. RegisterOperation deregisters
    /// a name before adding it again, so names stay unique.
    /// </summary>
    [NonSerialized] private List<KeyValuePair<string, ArgInfo[]>> m_opParams;
    /// <summary>
    /// Plug indexes of the selected operation in argument order, so settings[i] in Invoke matches
    /// argument i.
    /// </summary>
    [NonSerialized] private int[] m_plugParamValueIndexes;
    private string m_selectedOperation;
    [OptionalField] private ArgInfo[] m_selectedOpArgInfos; // Arguments for the selected operation, if any.
    /// <summary>
    /// This is serialised, unlike the plug cache, so deserialisation can map each argument back to
    /// its existing plug by name.
    /// </summary>
    private IndexedPlug[] m_indexedPlugs;
    /// <summary>
    /// Caches one plug per ArgInfo, compared by Name and Type. Reselecting an operation with equal
    /// arguments therefore reuses the same plug instead of creating a new one.
    /// </summary>
    [NonSerialized] private Dictionary<ArgInfo, IndexedPlug> m_dynamicPlugs;
    /// <summary>
    /// Serialised counter, so plugs created after deserialisation never reuse an earlier index.
    /// </summary>
    private int m_plugIndex;
    /// <summary>
    /// Plug index to current value. Invoke, ReceiveInput and IsRunning access it under SyncLock.
    /// </summary>
    [NonSerialized] private Dictionary<int, ParameterSettingWrapper> m_parameterValues;

    protected abstract void Invoke(string operationName, ParameterSetting[] settings);

    protected OperationInvoker() { }
    protected OperationInvoker(string name) : base(name) { }

    /// <summary>
    /// OnInstanceDeserialization and the plug lookups dereference these collections, so they must
    /// be non-null first.
    /// </summary>
    protected override void InitialiseNonSerialisedState()
    {
      base.InitialiseNonSerialisedState();
      m_dynamicPlugs = new Dictionary<ArgInfo, IndexedPlug>();
      m_parameterValues = new Dictionary<int, ParameterSettingWrapper>();
      m_opParams = new List<KeyValuePair<string, ArgInfo[]>>();
    }

    protected override void OnInstanceDeserialization(StreamingContext context)
    {
      base.OnInstanceDeserialization(context);

      // Only the selected operation is put back into the list here. Other operations are not
      // restored.
      if (m_selectedOperation != null)
      {
        if (m_opParams.Any())
        {
          // The instance is being deserialised from an earlier version. 
          // Set the PlugSpecifications based on the selected operation.
          m_selectedOpArgInfos = GetArgsForSelectedOperation();
          m_opParams.Clear();
        }

        if (m_selectedOpArgInfos != null)
        {
          m_opParams.Add(new KeyValuePair<string, ArgInfo[]>(m_selectedOperation, m_selectedOpArgInfos));
        }
      }

      // This uses the serialised m_indexedPlugs, so it does not depend on the plug cache being
      // filled yet.
      UpdatePlugParamValueIndexes();

      // Populate the dynamic plugs.
      if (m_selectedOpArgInfos != null)
      {
        // Pre-filling the cache makes GetIndexedPlug return the deserialised plugs rather than
        // create duplicates. First throws if no plug carries the argument's name.
        foreach (var ai in m_selectedOpArgInfos)
          m_dynamicPlugs[ai] = m_indexedPlugs.First(ip => ip.Name == ai.Name);
      }

      // This runs after the cache is filled, so the lookups reuse existing plug indexes.
      CreateDefaultParameterValues();
    }

    protected override void AddDefaultPlugs()
    {
      base.AddDefaultPlugs();
      // Data arriving on this plug triggers the parameterless Invoke, which gathers the current
      // argument values.
      AddPlug(InvokePlugReadOnlyName, InvokePlugUserName, Invoke);
    }

    private static string InvokePlugReadOnlyName
    {
      get { return "Invoke"; }
    }

    protected virtual string InvokePlugUserName
    {
      get { return InvokePlugReadOnlyName; }
    }

    public void PrepareForExecution()
    {
      // no-op
    }

    [Browsable(false)]
    public bool IsRunning
    {
      // Setting true rebuilds every parameter value to its type default, discarding inputs
      // received earlier.
      get { lock (SyncLock) return m_isRunning; }
      set
      {
        lock (SyncLock)
        {
          m_isRunning = value;
          if (m_isRunning)
            CreateDefaultParameterValues();
        }
      }
    }

    /// <summary>
    /// Builds a fresh wrapper per plug index. For arguments (int a, string b) on plugs 3 and 4, the
    /// result is {3: Value 0, 4: Value null}, both with SetByClient false. With no selection the
    /// dictionary is left empty.
    /// </summary>
    private void CreateDefaultParameterValues()
    {
      m_parameterValues.Clear();
      var infos = GetArgsForSelectedOperation();
      var plugs = GetIndexedPlugs(infos);
      var indexes = plugs.Select(p => p.Index).ToArray();
      for (var i = 0; i < indexes.Length; i++)
      {
        var index = indexes[i];
        // GetIndexedPlugs keeps argument order, so infos[i] and indexes[i] describe the same
        // argument.
        var arg = infos[i];
        m_parameterValues[index] = ParameterSettingWrapper.Create(arg.Type);
      }
    }

    /// <summary>
    /// Resets values in place, keeping the same wrappers and keys.
    /// </summary>
    private void ClearParameterValues()
    {
      foreach (var pv in m_parameterValues.Values)
        pv.Clear();
    }

    public virtual void Refresh(RefreshStrategy strategy)
    {
      Refresh(strategy, null);
    }

    public virtual void Refresh(RefreshStrategy strategy, Func<bool> cancel)
    {
      // Cancellation is checked only once, after the operations are fetched and before anything is
      // changed.
      var latestOperations = GetLatestOperations();

      if (cancel != null && cancel())
        return;

      // Preserve only adds names not yet registered. Existing operations keep their arguments,
      // none are removed, and a null result changes nothing.
      if (strategy == RefreshStrategy.Preserve)
      {
        if (latestOperations != null)
        {
          foreach (var op in latestOperations)
            RegisterOperation(op.Item1, op.Item2, true);
        }
      }
      else
        RegisterReplacementOperations(latestOperations);

      // Re-registration may replace the selected operation's argument array, so the cached copy is
      // read again.
      m_selectedOpArgInfos = GetArgsForSelectedOperation();
    }

    /// <summary>
    /// Null means that with Preserve nothing changes, while with any other strategy every operation
    /// is cleared.
    /// </summary>
    protected virtual Tuple<string, ArgInfo[]>[] GetLatestOperations()
    {
      return null;
    }

    protected virtual void Invoke()
    {
      var operationName = SelectedOperation;

      if (operationName == null)
        Throw(NoSelectedOperationErrorText, true);

      // Sized from the selected operation's plugs, so the array is empty when no operation is
      // selected.
      var settings = new ParameterSetting[m_plugParamValueIndexes.Length];

      // The values are copied under the lock so inputs arriving during the copy cannot mix old and
      // new values.
      lock (SyncLock)
      {
        for (var i = 0; i < m_plugParamValueIndexes.Length; i++)
          settings[i] = m_parameterValues[m_plugParamValueIndexes[i]].CreateSetting();

        // When cleared, the next call sees type defaults with SetByClient false unless new input
        // arrives.
        if (!RetainParameterValues)
          ClearParameterValues();
      }

      // Called outside the lock, so the derived operation never holds SyncLock.
      Invoke(operationName, settings);
    }

    protected virtual string NoSelectedOperationErrorText
    {
      get { return TextResources.ErrMsg_NoOperationSelected; }
    }

    [LocalizedDescription(typeof(TextResources), "LD_OperationInvoker_RetainParameterValues")]
    [DefaultValue(false)]
    [LocalizedCategory(typeof(TextResources), "Category_Behaviour")]
    public bool RetainParameterValues
    {
      get { return m_retainParameterValues; }
      set { m_retainParameterValues = value; }
    }

    protected void RegisterOperation(string operationName, ArgInfo[] infos)
    {
      RegisterOperation(operationName, infos, false);
    }

    /// <summary>
    /// Same name with SequenceEqual arguments, or preserve, leaves the entry alone. Otherwise the
    /// old entry is removed and the new one added. If it was selected, it is selected again so its
    /// plugs are rebuilt. For example, selected "Add" with (x) re-registered as (x, y): selection
    /// moves away, the entry is replaced, and "Add" is reselected with two plugs.
    /// </summary>
    private void RegisterOperation(string operationName, ArgInfo[] infos, bool preserve)
    {
      KeyValuePair<string, ArgInfo[]> op;
      var reselect = false;

      if (TryGetOperation(operationName, out op))
      {
        if (preserve || (op.Value != null && op.Value.SequenceEqual(infos)))
          return;

        reselect = DeregisterOperation(operationName);
      }

      m_opParams.Add(new KeyValuePair<string, ArgInfo[]>(operationName, infos));

      if (reselect)
        SelectedOperation = operationName;
    }

    /// <summary>
    /// The selection is moved before the entry is removed, because the SelectedOperation setter
    /// looks up the outgoing operation's arguments to know which plugs to remove. Returns whether
    /// the operation was selected.
    /// </summary>
    protected bool DeregisterOperation(string operationName)
    {
      var deselect = (SelectedOperation == operationName);

      if (deselect)
        SelectFirstOperationWhoseNameIsNot(operationName);

      var kvp = GetKeyValuePair(operationName);
      m_opParams.Remove(kvp);

      return deselect;
    }

    private void RegisterReplacementOperations(Tuple<string, ArgInfo[]>[] operations)
    {
      if (operations == null)
      {
        Clear();
        return;
      }

      var registered = GetRegisteredOperationNames();
      var latest = operations.Select(op => op.Item1);
      // Names that are registered but absent from the latest list are deregistered first.
      // Re-registering then keeps entries whose arguments are unchanged.
      var oldies = registered.Except(latest);

      foreach (var operationName in oldies)
        DeregisterOperation(operationName);

      foreach (var op in operations)
        RegisterOperation(op.Item1, op.Item2, false);
    }

    private void SelectFirstOperationWhoseNameIsNot(string operationNameToIgnore)
    {
      // Picks the first other name in sorted order. If none exists it picks null, which the setter
      // accepts as deselection.
      SelectedOperation = GetRegisteredOperationNames().FirstOrDefault(s => s != operationNameToIgnore);
    }

    protected virtual void Clear()
    {
      // Deselecting first removes the current plugs while their arguments are still registered.
      SelectedOperation = null;
      m_opParams.Clear();
    }

    private bool TryGetOperation(string operationName, out KeyValuePair<string, ArgInfo[]> op)
    {
      op = GetKeyValuePair(operationName);
      // FirstOrDefault yields a pair with a null Key when no entry matches, so comparing the Key
      // tells a hit from a miss.
      return op.Key == operationName;
    }

    private KeyValuePair<string, ArgInfo[]> GetKeyValuePair(string operationName)
    {
      return m_opParams.FirstOrDefault(k => k.Key == operationName);
    }

    protected internal string[] GetRegisteredOperationNames()
    {
      // Sorted with the default string comparer, independent of registration order.
      return m_opParams.Select(kvp => kvp.Key).OrderBy(s => s).ToArray();
    }

    [LocalizedDescription(typeof(TextResources), "LD_OperationInvoker_SelectedOperation")]
    [LocalizedCategory(typeof(TextResources), "Category_Behaviour")]
    [TypeConverter(typeof(OperationNameConverter))]
    public virtual string SelectedOperation
    {
      get { return m_selectedOperation; }
      set
      {
        // Unchanged or unregistered names are ignored without error, and null deselects.
        if (value == m_selectedOperation || !OperationIsRegistered(value))
          return;

        var opName = value;
        var oldInfos = GetArgInfos(m_selectedOperation);
        var newInfos = GetArgInfos(opName);
        // Renames the new arguments through GetUniqueConnectorNames, passing the outgoing names.
        // The renames write into the registered argument array itself.
        ModifyNames(oldInfos, newInfos);
        
        m_indexedPlugs = GetIndexedPlugs(newInfos);
        var newPlugs = m_indexedPlugs.Select(p => p.Plug).ToArray();

        var oldPlugs = GetIndexedPlugs(oldInfos).Select(p => p.Plug).ToArray();
        // Set differences keep plugs common to both operations connected. For old (a) on P1 and
        // new (a, b) with equal ArgInfo a, only b's new plug is added and nothing is removed.
        var toAdd = newPlugs.Except(oldPlugs).ToArray();
        var toRemove = oldPlugs.Except(newPlugs).ToArray();
        var removedPlugNames = toRemove.Select(p => p.Name).ToArray();
        
        // The plug names as they will be after the change, handed to GetChangingSockets.
        var plugNames = GetPlugs().Select(p => p.Name).Except(removedPlugNames).Concat(toAdd.Select(p => p.Name)).ToArray();
        ISocket[] toRemoveSockets, toAddSockets;
        GetChangingSockets(m_selectedOperation, opName, plugNames, out toRemoveSockets, out toAddSockets);
        var changeController = new ApiChangeController(this);
        changeController.ChangeApi(toRemove, toRemoveSockets, toAdd, toAddSockets, true);

        // Selection state is updated only after ChangeApi, so the API change reads the old state.
        m_selectedOperation = opName;
        m_selectedOpArgInfos = newInfos;
        UpdatePlugParamValueIndexes();
        CreateDefaultParameterValues();
      }
    }

    private void ModifyNames(ArgInfo[] oldInfos, ArgInfo[] newInfos)
    {
      if (newInfos == null || !newInfos.Any()) return;
      var oldNames = oldInfos == null ? null : oldInfos.Select(i => i.Name).ToArray();
      var newNames = newInfos.Select(i => i.Name).ToArray();
      newNames = GetUniqueConnectorNames(newNames, null, oldNames);
      for (var i = 0; i < newNames.Length; i++)
        newInfos[i].Name = newNames[i];
    }

    /// <summary>
    /// Returns sockets that need to be removed and added to implement the connector API change
    /// caused by switching <paramref name="oldSelectedOp"/> with <paramref name="newSelectedOp"/>.
    /// </summary>
    protected virtual void GetChangingSockets(string oldSelectedOp, string newSelectedOp, string[] plugNames,
                                              out ISocket[] toRemove, out ISocket[] toAdd)
    {
      // By default no sockets change.
      toRemove = toAdd = null;
    }

    private bool OperationIsRegistered(string name)
    {
      // Null counts as registered so the setter can deselect.
      return name == null || GetKeyValuePair(name).Key != null;
    }

    private void UpdatePlugParamValueIndexes()
    {
      m_plugParamValueIndexes = SelectedOperation == null
                                  ? new int[0]
                                  : m_indexedPlugs.Select(p => p.Index).ToArray();
    }

    private ArgInfo[] GetArgInfos(string name)
    {
      // Null for a null name, and also for an unregistered one, because the default pair has a
      // null Value.
      return name == null ? null : GetKeyValuePair(name).Value;
    }

    protected ArgInfo[] GetArgsForSelectedOperation()
    {
      return GetArgInfos(SelectedOperation);
    }

    private IndexedPlug[] GetIndexedPlugs(ArgInfo[] infos)
    {
      IndexedPlug[] plugs;
      if(infos == null)
        plugs = new IndexedPlug[0];
      else
      {
        plugs = new IndexedPlug[infos.Length];
        for (var i = 0; i < infos.Length; i++)
          plugs[i] = GetIndexedPlug(infos[i]);
      }
      return plugs;
    }

    private IndexedPlug GetIndexedPlug(ArgInfo info)
    {
      IndexedPlug plugInfo;

      if (!m_dynamicPlugs.TryGetValue(info, out plugInfo))
      {
        plugInfo = CreateIndexedPlug(info);
        m_dynamicPlugs[info] = plugInfo;
      }

      return plugInfo;
    }

    private IndexedPlug CreateIndexedPlug(ArgInfo info)
    {
      var method = s_createPlugInfoMethod.MakeGenericMethod(info.Type);
      // Post-increment, so each plug of this instance gets a distinct index.
      var index = m_plugIndex++;
      var plug = (IPlug)method.Invoke(this, new object[] { info.Name, index });
      return new IndexedPlug
      {
        Name = info.Name,
        Plug = plug,
        Index = index
      };
    }

    private IPlug CreateDynamicPlug<TData>(string name, int index)
    {
      // Binds the plug to ReceiveInput with its index, so its data lands in that index's slot.
      return this.CreatePlug<TData>(name, ReceiveInput, index);
    }

    protected void ReceiveInput<TData>(TData data, int index)
    {
      ParameterSettingWrapper setting;
      // The lookup is locked because CreateDefaultParameterValues may replace the dictionary
      // contents. The value is written under the same lock.
      lock (SyncLock)
      {
        // The dictionary indexer throws KeyNotFoundException when this index has no wrapper for
        // the current selection.
        setting = m_parameterValues[index];
        setting.Value = data;
        setting.SetByClient = true;
      }
    }

    /// <summary>
    /// An immutable snapshot of one argument value, compared by value and flag.
    /// </summary>
    [Serializable]
    protected struct ParameterSetting
    {
      public ParameterSetting(object value, bool setByClient) : this()
      {
        Value = value;
        SetByClient = setByClient;
      }

      public object Value { get; private set; }
      public bool SetByClient { get; private set; }

      public override int GetHashCode()
      {
        return HashCodeHelper.GetHashCode(Value, SetByClient);
      }

      public override bool Equals(object obj)
      {
        if (obj is ParameterSetting)
        {
          var otherPt = (ParameterSetting)obj;
          return Equals(Value, otherPt.Value) && SetByClient == otherPt.SetByClient;
        }
        return false;
      }
    }

    [Serializable]
    protected abstract class ParameterSettingWrapper
    {
      public object Value;
      public bool SetByClient;

      public abstract void Clear();

      protected ParameterSettingWrapper() { }

      public ParameterSetting CreateSetting()
      {
        return new ParameterSetting(Value, SetByClient);
      }

      /// <summary>
      /// Closing over the runtime type lets Clear restore default(T), for example 0 for int rather
      /// than null.
      /// </summary>
      public static ParameterSettingWrapper Create(Type type)
      {
        var genericType = typeof(ParameterSettingWrapper<>).MakeGenericType(type);
        return (ParameterSettingWrapper)Activator.CreateInstance(genericType);
      }
    }

    [Serializable]
    private sealed class ParameterSettingWrapper<T> : ParameterSettingWrapper
    {
      public ParameterSettingWrapper()
      {
        // A new wrapper starts at default(T) with SetByClient false.
        Clear();
      }

      public override void Clear()
      {
        Value = default(T);
        SetByClient = false;
      }
    }

    [Serializable]
    protected struct ParameterSettingGroup
    {
      private ParameterSetting[] m_settings;
      public ParameterSettingGroup(ParameterSetting[] settings)
      {
        m_settings = settings;
      }

      public ParameterSetting[] Settings
      {
        // Returns a copy, so callers cannot change the group's stored array.
        get { return m_settings == null ? null : m_settings.ToArray(); }
        private set { m_settings = value; }
      }

      public override int GetHashCode()
      {
        if (m_settings == null)
          return 0;
        return HashCodeHelper.GetHashCode(m_settings.Cast<object>().ToArray());
      }

      public override bool Equals(object obj)
      {
        if (obj is ParameterSettingGroup)
        {
          var otherPsg = (ParameterSettingGroup)obj;
          // Two null groups are equal. Otherwise the settings are compared element by element in
          // order.
          if (Settings == null && otherPsg.Settings == null)
            return true;
          if (Settings == null || otherPsg.Settings == null)
            return false;
          return Settings.SequenceEqual(otherPsg.Settings);
        }
        return false;
      }
    }

    [Serializable]
    protected struct ArgInfo
    {
      public string Name;
      public Type Type;
    }

    [Serializable]
    private struct IndexedPlug
    {
      public string Name;
      public IPlug Plug;
      public int Index;
    }
  }
}
